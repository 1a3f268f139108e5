/*
 * Converts between minute counts and TimeSpans, and compares a local and a remote pair of
 * screen-time and game-time totals. A missing total always counts as zero.
 */
namespace AlriTra.Helpers.Usage;


public static class UsageHelper
{

    // Converts minutes given as double to a TimeSpan
    public static TimeSpan ConvertDoubleToMinutes(double minutes)
    {
        return TimeSpan.FromMinutes(minutes);
    }

    // Converts a TimeSpan to its total minutes as double
    public static double ConvertMinutesToDouble(TimeSpan timeSpan)
    {
        return timeSpan.TotalMinutes;
    }

    public static double ConvertMinutesToDouble(TimeSpan? timeSpan)
    {
        if(!timeSpan.HasValue)
        {
            // A null TimeSpan counts as zero minutes.
            return 0;
        }

        return timeSpan.Value.TotalMinutes;
    }

    /// <summary>
    /// Flags corruption when any of the four totals is over 24 hours. Exactly 24 hours passes.
    /// </summary>
    public static bool IsUsageCorrupted(UsagesTimeSpans localUsage, UsagesTimeSpans remoteUsage) => (localUsage.ScreenTime ?? TimeSpan.Zero).TotalHours > 24
        || (localUsage.GameTime ?? TimeSpan.Zero).TotalHours > 24
        || (remoteUsage.ScreenTime ?? TimeSpan.Zero).TotalHours > 24 || (remoteUsage.GameTime ?? TimeSpan.Zero).TotalHours > 24;

    /// <summary>
    /// True when the remote total is strictly ahead in either metric. Example: local screen 2h and
    /// game 1h, remote 1h and 1.5h, gives true from game time alone.
    /// </summary>
    public static bool ShouldUpdateFromRemote(UsagesTimeSpans localUsage, UsagesTimeSpans remoteUsage) => (remoteUsage.ScreenTime ?? TimeSpan.Zero) > (localUsage.ScreenTime ?? TimeSpan.Zero)
        || (remoteUsage.GameTime ?? TimeSpan.Zero) > (localUsage.GameTime ?? TimeSpan.Zero);
}

public record UsagesTimeSpans(TimeSpan? ScreenTime, TimeSpan? GameTime);
