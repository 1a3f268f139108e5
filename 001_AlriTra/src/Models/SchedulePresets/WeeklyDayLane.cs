/*
 * Builds the read-only preview of one weekly slot. FromSlot decides where the day's settings come
 * from: a linked daily preset looked up by id, a placeholder when that preset cannot be found, or
 * the slot's inline definition. Build then formats both limits and converts both window lists. The
 * lane only exposes these values, and derives IsUnrestricted and ToolTipText from them.
 */
using System;
using System.Collections.Generic;
using AlriTra.Core.Services.DTO.V2.SchedulePresets;
using AlriTra.Helpers;

namespace AlriTra.Models.SchedulePresets;

/// <summary>
/// Resolved summary of one day in a weekly schedule for the strip preview.
/// </summary>
public sealed class WeeklyDayLane
{
    private WeeklyDayLane(
        string dayName,
        string dayAbbreviation,
        bool isCustom,
        string sourceLabel,
        string screenLimitText,
        string gameLimitText,
        IReadOnlyList<AllowedHourWindow> screenWindows,
        IReadOnlyList<AllowedHourWindow> gameWindows,
        bool isSourceMissing = false)
    {
        DayName = dayName;
        DayAbbreviation = dayAbbreviation;
        IsCustom = isCustom;
        SourceLabel = sourceLabel;
        ScreenLimitText = screenLimitText;
        GameLimitText = gameLimitText;
        ScreenWindows = screenWindows;
        GameWindows = gameWindows;
        IsSourceMissing = isSourceMissing;
    }

    public string DayName { get; }

    public string DayAbbreviation { get; }

    public bool IsCustom { get; }

    public string SourceLabel { get; }

    public string ScreenLimitText { get; }

    public string GameLimitText { get; }

    public IReadOnlyList<AllowedHourWindow> ScreenWindows { get; }

    public IReadOnlyList<AllowedHourWindow> GameWindows { get; }

    public bool IsSourceMissing { get; }

    /// <summary>
    /// Missing-source lanes are excluded because their empty window lists are only placeholders.
    /// </summary>
    public bool IsUnrestricted => !IsSourceMissing && ScreenWindows.Count == 0 && GameWindows.Count == 0;

    public string ToolTipText
    {
        get
        {
            // For a missing preset this gives "Monday — — screen · — gaming · Deleted preset". The
            // source label is appended only for lanes that are not custom.
            var text = $"{DayName} — {ScreenLimitText} screen · {GameLimitText} gaming";
            if (IsUnrestricted)
            {
                text += " · unrestricted clock";
            }

            if (!IsCustom)
            {
                text += " · " + SourceLabel;
            }

            return text;
        }
    }

    public static WeeklyDayLane FromSlot(
        WeeklySchedulePresetSlotDTO slot,
        IReadOnlyDictionary<string, DailySchedulePresetDTO> dailyById)
    {
        var dayName = FormatDayName(slot.Day);
        var dayAbbrev = slot.Day?.Trim() ?? string.Empty;
        // The abbreviation is the first three characters of the trimmed day with its case kept, so
        // " MONDAY" gives "MON". Shorter input is used whole.
        var dayAbbreviation = dayAbbrev.Length >= 3 ? dayAbbrev[..3] : dayAbbrev;
        if (slot.Source == WeeklySchedulePresetSlotSource.DailyPreset)
        {
            // A null id, or an id absent from the dictionary, falls through to the placeholder
            // lane.
            if (slot.DailyPresetId != null && dailyById.TryGetValue(slot.DailyPresetId, out var daily))
            {
                return Build(
                    dayName,
                    dayAbbreviation,
                    false,
                    daily.Name,
                    daily.Definition ?? new());
            }

            // Placeholder for a link whose preset cannot be found: dashes for both limits, no
            // windows, and IsSourceMissing set.
            return new WeeklyDayLane(
                dayName,
                dayAbbreviation,
                false,
                "Deleted preset",
                "—",
                "—",
                Array.Empty<AllowedHourWindow>(),
                Array.Empty<AllowedHourWindow>(),
                isSourceMissing: true);
        }

        // Any source other than DailyPreset is shown as custom, using the inline definition or an
        // empty one.
        return Build(dayName, dayAbbreviation, true, "Custom", slot.InlineDefinition ?? new());
    }

    private static WeeklyDayLane Build(
        string dayName,
        string dayAbbrev,
        bool isCustom,
        string sourceLabel,
        SchedulePresetDayDTO def)
    {
        return new WeeklyDayLane(
            dayName,
            dayAbbrev,
            isCustom,
            sourceLabel,
            SchedulePresetFormatHelper.FormatLimit(def.ScreenTime.TimeLimitMinutes),
            SchedulePresetFormatHelper.FormatLimit(def.Game.TimeLimitMinutes),
            DailyPresetCard.ToWindows(def.ResolveScreenTimeWindows()),
            DailyPresetCard.ToWindows(def.ResolveGameWindows()));
    }

    private static string FormatDayName(string? day)
    {
        if (string.IsNullOrWhiteSpace(day))
        {
            return string.Empty;
        }

        var trimmed = day.Trim();
        // Capitalises the first letter and lower-cases the rest, so "tUESDAY" becomes "Tuesday"
        // and "m" becomes "M".
        return char.ToUpperInvariant(trimmed[0]) + trimmed[1..].ToLowerInvariant();
    }
}
