using System.Globalization;
using AlriTra.Core.Models.Family;

namespace AlriTra.Helpers;

/// <summary>
/// Renders the Child Overview day hero: the shared numbers plus the strip's two optional read-outs
/// (the weekday-aware off-limits start and the gaming-cap mark). Kept UI-free so it is unit-testable.
/// </summary>
/// <remarks>
/// "Game time" means shared gaming activity only; everything else stays under Screen time, so this
/// never looks at per-app game time.
/// </remarks>
public static class ChildOverviewHeroFormatter
{
    // Ranges ending at or after this are treated as the synthesized "never expires" end of day
    // rather than a lock time.
    private static readonly TimeOnly NoScheduleEnd = new(23, 59);

    /// <summary>
    /// Formats a span as one compact string so the hero's limit phrase reads naturally: "of
    /// 2h 34m", "of 5h", "of 45m". Nonnegative whole minutes, hour-free when there are none.
    /// </summary>
    public static string Compact(TimeSpan duration)
    {
        // Floors to whole minutes and clamps negatives to zero: 154.9 minutes gives "2h 34m", -5
        // minutes gives "0m".
        var totalMinutes = (int)Math.Max(0, Math.Floor(duration.TotalMinutes));
        var hours = totalMinutes / 60;
        var minutes = totalMinutes % 60;
        if (hours > 0 && minutes > 0)
        {
            return $"{hours}h {minutes}m";
        }

        return hours > 0 ? $"{hours}h" : $"{minutes}m";
    }

    /// <summary>
    /// Duration for the strip's legend row — "25m", "2h 05m". Same pieces as <see cref="Compact"/>,
    /// but once there are hours the minutes are always shown zero-padded so the text
    /// holds a steady width while gaming time ticks up.
    /// </summary>
    public static string LegendDuration(TimeSpan duration)
    {
        var totalMinutes = (int)Math.Max(0, Math.Floor(duration.TotalMinutes));
        var hours = totalMinutes / 60;
        var minutes = totalMinutes % 60;
        // Minutes are zero-padded only once hours appear: 125 minutes gives "2h 05m", 25 gives
        // "25m".
        return hours > 0 ? $"{hours}h {minutes:00}m" : $"{minutes}m";
    }

    /// <summary>
    /// What gaming has left — the smaller of the remaining screen time and the remaining game time,
    /// each floored at zero.
    /// </summary>
    public static TimeSpan GamingRemaining(
        TimeSpan screenLimit, TimeSpan screenUsed, TimeSpan gameLimit, TimeSpan gameUsed)
    {
        var screenRemaining = Max(TimeSpan.Zero, screenLimit - screenUsed);
        var gameRemaining = Max(TimeSpan.Zero, gameLimit - gameUsed);
        // Gaming is bounded by both budgets: screen 2h limit with 1h30m used and game 1h limit
        // with 10m used leaves 30m.
        return gameRemaining < screenRemaining ? gameRemaining : screenRemaining;
    }

    /// <summary>
    /// The "of X, Y of that can be gaming" caption under the hero's headline. Empty when there is no
    /// screen limit to report; the "· Y of that" clause is dropped when there is no positive game limit.
    /// </summary>
    public static string LimitCaption(TimeSpan screenLimit, TimeSpan gameLimit, TimeSpan gamingRemaining)
    {
        // A zero or negative screen limit means nothing to report, so the caption is empty rather
        // than "of 0m".
        if (screenLimit <= TimeSpan.Zero)
        {
            return string.Empty;
        }

        var caption = "of " + Compact(screenLimit);
        if (gameLimit > TimeSpan.Zero)
        {
            caption += " · " + Compact(gamingRemaining) + " of that can be gaming";
        }

        return caption;
    }

    /// <summary>
    /// The strip's bar-width values in minutes. Clamped so the three segments always partition the
    /// screen limit. The cap line uses only a positive game limit stricter than screen.
    /// </summary>
    public static DayRailValues RailValues(
        TimeSpan screenLimit, TimeSpan screenUsed, TimeSpan gameLimit, TimeSpan gameUsed)
    {
        // Negative limits are treated as zero, which yields an all-zero rail with no cap line.
        var total = Math.Max(0, screenLimit.TotalMinutes);
        if (total <= 0)
        {
            return new DayRailValues(0, 0, 0, null);
        }

        // Screen use is clamped to the limit and gaming to screen use, so gaming + other + left
        // always equals total.
        var usedOfScreen = Math.Clamp(screenUsed.TotalMinutes, 0, total);
        var gamingUsed = Math.Clamp(gameUsed.TotalMinutes, 0, usedOfScreen);

        return new DayRailValues(
            GamingUsedMinutes: gamingUsed,
            OtherUsedMinutes: usedOfScreen - gamingUsed,
            LeftMinutes: total - usedOfScreen,
            GamingCapFraction: gameLimit is { Ticks: > 0 } && gameLimit < screenLimit
                ? gameLimit.TotalMinutes / total
                : null);
    }

    /// <summary>
    /// The strip's "Computer locks at HH:mm" text — the day's real end of off-limits time.
    /// Nothing when the range has no natural cutoff: empty, or one that ends at or past the
    /// synthesized "never expires" end.
    /// </summary>
    public static string? LockText(TimeRange? range)
    {
        if (range == null || string.IsNullOrWhiteSpace(range.End))
        {
            return null;
        }

        // Assumes EndTime parses the non-blank End text; it is only reached after the blank check.
        var end = range.EndTime;
        // An end at 23:59 or later is the synthesized end of day, not a real lock time, so no text
        // is shown.
        if (end >= NoScheduleEnd)
        {
            return null;
        }

        return "Computer locks at " + end.ToString("HH:mm", CultureInfo.InvariantCulture);
    }

    public static string ScheduleKindText(DayOfWeek day) =>
        day is DayOfWeek.Saturday or DayOfWeek.Sunday
            ? "Weekend schedule"
            : "Weekday schedule";

    /// <summary>
    /// The strip's gaming-cap legend: "Line marks your 1h 30m gaming cap". Empty when there is no
    /// strictly-binding game limit to mark (nonpositive, or not stricter than screen);
    /// hour-free caps read the same way ("your 45m gaming cap").
    /// </summary>
    public static string GamingCapText(TimeSpan gameLimit, TimeSpan screenLimit)
    {
        // Same rule as the rail's cap line, so the legend and the line appear together.
        if (gameLimit <= TimeSpan.Zero || gameLimit >= screenLimit)
        {
            return string.Empty;
        }

        return "Line marks your " + Compact(gameLimit) + " gaming cap";
    }

    private static TimeSpan Max(TimeSpan a, TimeSpan b) => a > b ? a : b;
}

/// <summary>
/// The strip's bar-width values in minutes (gaming used, other used, left) and the optional
/// stricter-game-limit cap line as a fraction of the screen limit.
/// </summary>
public readonly record struct DayRailValues(
    double GamingUsedMinutes,
    double OtherUsedMinutes,
    double LeftMinutes,
    double? GamingCapFraction);
