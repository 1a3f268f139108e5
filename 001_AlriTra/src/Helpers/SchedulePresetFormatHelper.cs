/*
 * Formats schedule preset values for display, either as a minute limit or as a start–end time
 * window.
 */
namespace AlriTra.Helpers;

public static class SchedulePresetFormatHelper
{
    public static string FormatLimit(int minutes)
    {
        // Zero or negative minutes read as "No limit".
        return minutes > 0 ? DayScheduleHelper.FormatMinutesAsHours(minutes) : "No limit";
    }

    public static string FormatWindow(string start, string end)
    {
        return IsAllDay(start, end) ? "All day" : $"{start} – {end}";
    }

    /// <summary>
    /// A blank bound or a midnight-to-end-of-day span counts as all day.
    /// </summary>
    public static bool IsAllDay(string start, string end)
        => string.IsNullOrWhiteSpace(start) || string.IsNullOrWhiteSpace(end) || (start == "00:00" && (end == "23:59" || end == "24:00"));
}
