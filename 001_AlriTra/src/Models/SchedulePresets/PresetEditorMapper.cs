/*
 * Moves one day's schedule between the editable DayScheduleItem and SchedulePresetDayDTO.
 * ToDayItem builds a row and hands it to Fill, which clamps the two limits and replaces the screen
 * and game window lists. ToDayDto goes the other way, writing each window list and also a single
 * legacy TimeRange per quota. ToWindows and ToRanges convert window lists in each direction and
 * are shared by both paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlriTra.Core.Services.DTO.V2.SchedulePresets;

namespace AlriTra.Models.SchedulePresets;

/// <summary>
/// Converts day editor rows to/from the shared v2 DTO shape.
/// </summary>
public static class PresetEditorMapper
{
    public const string SingleDayLabel = "This day";

    /// <summary>
    /// Monday-first order, the same as DayAbbreviations, so one index gives a matching name and
    /// abbreviation.
    /// </summary>
    public static readonly string[] DayNames =
    {
        "Monday",
        "Tuesday",
        "Wednesday",
        "Thursday",
        "Friday",
        "Saturday",
        "Sunday"
    };

    public static readonly string[] DayAbbreviations =
    {
        "Mon",
        "Tue",
        "Wed",
        "Thu",
        "Fri",
        "Sat",
        "Sun"
    };

    public static DayScheduleItem ToDayItem(
        string dayName,
        string dayAbbreviation,
        SchedulePresetDayDTO? definition,
        int index,
        int totalCount)
    {
        var item = new DayScheduleItem
        {
            DayName = dayName,
            DayAbbreviation = dayAbbreviation,
            Index = index,
            TotalCount = totalCount
        };

        Fill(item, definition);
        return item;
    }

    public static void Fill(DayScheduleItem item, SchedulePresetDayDTO? definition)
    {
        // A null definition is read as an empty one, so missing quotas give limits of 0.
        definition ??= new SchedulePresetDayDTO();

        // A missing quota reads as 0, and limits are clamped to 0..1440 minutes, so 2000 becomes
        // 1440 and -5 becomes 0.
        item.ScreenTimeLimitMinutes = Math.Clamp(definition.ScreenTime?.TimeLimitMinutes ?? 0, 0, 1440);
        item.GameTimeLimitMinutes = Math.Clamp(definition.Game?.TimeLimitMinutes ?? 0, 0, 1440);
        // The flag is false for the screen list and true for the game list.
        item.ReplaceWindows(false, ToWindows(definition.ResolveScreenTimeWindows()));
        item.ReplaceWindows(true, ToWindows(definition.ResolveGameWindows()));
    }

    public static SchedulePresetDayDTO ToDayDto(DayScheduleItem item)
    {
        var screenWindows = ToRanges(item.ScreenWindows);
        var gameWindows = ToRanges(item.GameWindows);
        // Both the window arrays and a single TimeRange per quota are written (see LegacyRange).
        return new SchedulePresetDayDTO
        {
            ScreenTime = new TimeQuotaV2DTO
            {
                TimeLimitMinutes = item.ScreenTimeLimitMinutes,
                TimeRange = LegacyRange(screenWindows)
            },
            Game = new TimeQuotaV2DTO
            {
                TimeLimitMinutes = item.GameTimeLimitMinutes,
                TimeRange = LegacyRange(gameWindows)
            },
            ScreenTimeWindows = screenWindows,
            GameWindows = gameWindows
        };
    }

    public static IReadOnlyList<AllowedHourWindow> ToWindows(IEnumerable<TimeRangeV2DTO> ranges)
    {
        var result = new List<AllowedHourWindow>();
        // A null sequence reads as empty, and null entries are skipped.
        foreach (var range in ranges ?? Array.Empty<TimeRangeV2DTO>())
        {
            if (range == null)
            {
                continue;
            }

            var start = AllowedHourWindow.TryParse(range.Start);
            var end = AllowedHourWindow.TryParse(range.End);
            // A range drops out if either side fails to parse, or if it runs from 0 to 1439 or
            // later, so a whole-day range adds no window.
            if (start == null || end == null || (start == 0 && end >= 1439))
            {
                continue;
            }

            result.Add(new AllowedHourWindow(start.Value, end.Value));
        }

        return result;
    }

    public static TimeRangeV2DTO[] ToRanges(IEnumerable<AllowedHourWindow> windows)
        => windows.Select(window => new TimeRangeV2DTO { Start = window.StartText, End = window.EndText }).ToArray();

    /// <summary>
    /// Carries only the first window, so ranges 08:00–10:00 and 16:00–18:00 give 08:00–10:00. With
    /// no windows it writes the whole day, 00:00 to 23:59.
    /// </summary>
    private static TimeRangeV2DTO LegacyRange(TimeRangeV2DTO[] windows)
        => windows.Length == 0
            ? new TimeRangeV2DTO { Start = "00:00", End = "23:59" }
            : new TimeRangeV2DTO { Start = windows[0].Start, End = windows[0].End };
}
