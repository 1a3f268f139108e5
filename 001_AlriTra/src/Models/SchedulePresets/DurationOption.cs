using System;
using System.Collections.Generic;
using System.Linq;

namespace AlriTra.Models.SchedulePresets;

/// <summary>
/// A daily time limit, presented in minutes (matching the stored <c>TimeLimitMinutes</c>) but
/// rendered human in the editor's daily-limit pickers — <c>30 m</c>, <c>90 m</c>, <c>1 h</c>,
/// <c>1 h 30 m</c>, <c>2 h</c> — instead of a raw-minutes list.
/// </summary>
public sealed class DurationOption : IEquatable<DurationOption>
{
    public DurationOption(int minutes)
    {
        // Clamps to 0–1440, one full day; a negative input turns into the "No limit" option.
        Minutes = Math.Clamp(minutes, 0, 1440);
    }

    public int Minutes { get; }

    public bool IsNoLimit => Minutes <= 0;

    /// <summary>Human label for the option — delegated to
    /// <see cref="DailyLimitOption.FormatDuration"/>, the existing human-duration helper,
    /// so the labeling rule isn't duplicated; "No limit" is the one thing it doesn't own.</summary>
    public string DisplayText => IsNoLimit ? "No limit" : DailyLimitOption.FormatDuration(Minutes);

    /// <summary>
    /// The daily-limit picker's options: a coarse curated ladder (every 30 minutes through a full
    /// day) plus "No limit" plus the day's CURRENT limit when it's an arbitrary value off that
    /// ladder. The server stores <c>TimeLimitMinutes</c> as an exact integer, so a migrated or
    /// hand-set day can hold e.g. 93 — surfacing it here means it never silently gets re-stamped
    /// to the nearest grid stop by an accidental reselect.
    /// </summary>
    public static List<DurationOption> BuildOptions(int currentMinutes)
    {
        // The sorted set keeps the list ascending and drops duplicates, so a current value already
        // on the 30-minute ladder is not listed twice.
        var set = new SortedSet<int>(BaseMinutes) { 0 };

        // Zero or negative values are skipped because "No limit" is already in the set as 0.
        if (currentMinutes > 0)
        {
            // Example: 93 adds a stop between 90 and 120; 2000 is clamped to 1440, which is
            // already on the ladder.
            set.Add(Math.Clamp(currentMinutes, 0, 1440));
        }

        return set.Select(m => new DurationOption(m)).ToList();
    }

    private static int[] BuildBaseMinutes()
    {
        var minutes = new List<int> { 0 };
        // Builds 0 followed by 30, 60 … 1440, which is 49 stops.
        for (int m = 30; m <= 1440; m += 30)
        {
            minutes.Add(m);
        }

        return [.. minutes];
    }

    /// <summary>
    /// Equality goes by minutes alone, so a picker can match the current value against a freshly
    /// built option.
    /// </summary>
    public bool Equals(DurationOption? other) => other is not null && other.Minutes == Minutes;

    public override bool Equals(object? obj) => Equals(obj as DurationOption);

    public override int GetHashCode() => Minutes;

    /// <summary>
    /// Declared after the other members but still set before any use: BuildOptions reaches it only
    /// through a call, which triggers static initialization first.
    /// </summary>
    private static readonly int[] BaseMinutes = BuildBaseMinutes();
}
