/*
 * Turns remaining time into hour-first countdown text. FormatFromUsage subtracts usage from the
 * limit, and both it and a raw minute count end up in FormatFromMinutes.
 */
namespace AlriTra.Helpers;

/// Hour-first countdown copy for repeated child reminders.
/// Examples: "15 min remaining", "1h 25 min remaining", "2h remaining".
public static class RemainingTimeFormatter
{
    public static string FormatFromUsage(TimeSpan timeLimit, TimeSpan timeUsed)
    {
        var remaining = timeLimit - timeUsed;
        return FormatFromMinutes(remaining.TotalMinutes);
    }

    public static string FormatFromMinutes(double remainingMinutes)
    {
        // When the usage meets or passes the limit, the remaining time is zero or negative and
        // reads "0 min remaining".
        if (remainingMinutes <= 0)
            return "0 min remaining";

        // Both parts are truncated, not rounded: 85.9 minutes gives 1 hour and 25 minutes.
        var hours = (int)(remainingMinutes / 60);
        var minutes = (int)(remainingMinutes % 60);

        if (hours > 0 && minutes > 0)
            return $"{hours}h {minutes} min remaining";
        if (hours > 0)
            return $"{hours}h remaining";
        return $"{minutes} min remaining";
    }
}
