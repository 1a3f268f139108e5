/*
 * Static helpers interpret a window's day name and its start and end times against a policy clock.
 * They decide whether an instant lies inside a window, find an occurrence start within a reminder
 * horizon, and build a replacement window list. A window whose start is later than its end spans
 * midnight and belongs to the day it starts.
 */
using AlriTra.Core.Helpers.Time;
using AlriTra.Core.Services.DTO.V2.Settings;

namespace AlriTra.Core.Services;

public static class ScheduledInterruptionWindowMatcher
{
    public static bool IsInsideWindow(ScheduledTimeWindowDTO window, IPolicyClock clock, DateTime nowUtc)
    {
        if (!TryParseTime(window.Start, out var startTime) ||
            !TryParseTime(window.End, out var endTime))
            return false;

        // Equal start and end never match, so they do not mean a whole day.
        if (startTime == endTime)
            return false;

        var localTime = clock.GetTimeOfDay(nowUtc);
        var localDay = clock.GetDay(nowUtc);
        var previousDay = localDay.AddDays(-1);

        // In a same-day window both bounds are inclusive, and the current local weekday must
        // match.
        if (startTime < endTime)
            return DayMatches(window.Day, clock.GetDayOfWeek(nowUtc)) &&
                   localTime >= startTime &&
                   localTime <= endTime;

        if (DayMatches(window.Day, clock.GetDayOfWeek(nowUtc)) && localTime >= startTime)
            return true;

        // After midnight, an overnight window matches when the previous local day matches:
        // "Friday" 22:00-02:00 matches Saturday 01:30.
        return DayMatches(window.Day, previousDay.DayOfWeek) && localTime <= endTime;
    }

    public static bool DayMatches(string day, DayOfWeek dayOfWeek) =>
        string.Equals(day, "Everyday", StringComparison.OrdinalIgnoreCase) ||
        string.Equals(day, dayOfWeek.ToString(), StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Strict 24-hour "HH:mm" is tried first, then the culture-dependent general parse.
    /// </summary>
    public static bool TryParseTime(string value, out TimeOnly time) =>
        TimeOnly.TryParseExact(value, "HH:mm", out time) ||
        TimeOnly.TryParse(value, out time);

    public static DateTime? NextOccurrenceStartUtc(
        ScheduledTimeWindowDTO window,
        IPolicyClock clock,
        DateTime nowUtc,
        int reminderMinutes)
    {
        if (!TryParseTime(window.Start, out var startTime))
            return null;

        var cutoffUtc = nowUtc.AddMinutes(reminderMinutes);
        var localDay = clock.GetDay(nowUtc);
        // Days 0 through daysToSearch are searched inclusively. For example, 90 minutes gives 1
        // (today and tomorrow), 3000 minutes gives 3, and the count is capped at 7.
        var daysToSearch = Math.Clamp((int)Math.Ceiling(reminderMinutes / (24d * 60d)), 1, 7);
        for (var offset = 0; offset <= daysToSearch; offset++)
        {
            var day = localDay.AddDays(offset);
            if (!DayMatches(window.Day, day.DayOfWeek))
                continue;

            // Earliest asks the clock for the first instant when the local start time is
            // ambiguous.
            var occurrenceStart = clock.GetUtcInstant(day, startTime, AmbiguousTimeResolution.Earliest);
            if (occurrenceStart > nowUtc && occurrenceStart <= cutoffUtc)
                return occurrenceStart;
        }

        return null;
    }

    /// <summary>
    /// The result holds only the one new window, with start and end passed through Normalize.
    /// </summary>
    public static List<ScheduledTimeWindowDTO> BuildUpdatedWindows(
        IReadOnlyList<ScheduledTimeWindowDTO> existingWindows,
        string day,
        string start,
        string end) =>
        [
            new ScheduledTimeWindowDTO
            {
                Day = day,
                Start = Services.DTO.V2.Settings.TimeOnlyStringJsonConverter.Normalize(start),
                End = Services.DTO.V2.Settings.TimeOnlyStringJsonConverter.Normalize(end)
            }
        ];
}
