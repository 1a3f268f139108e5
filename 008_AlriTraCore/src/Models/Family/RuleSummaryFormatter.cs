using AlriTra.Core.Services.DTO.V2.Settings;

namespace AlriTra.Core.Models.Family;

/// <summary>
/// Builds a <see cref="RuleSummary"/> from a child's limits and the family's break timer, for the
/// family's policy weekday.
/// </summary>
public static class RuleSummaryFormatter
{
    /// <summary>
    /// Screen and game time read the day's limit ("2h", "1h 30m", "45 min"); the break cadence
    /// reads "15 min every 45 min". A day without a positive limit, or a break timer that is off,
    /// stays an em dash.
    /// </summary>
    public static RuleSummary Format(UsageLimitsDTO? usageLimits, UpdateBreakTimerSettingsDTO? breakTimer, DayOfWeek policyDay)
    {
        var summary = new RuleSummary();

        var day = usageLimits?.UsageLimitByDay?.FirstOrDefault(d =>
            string.Equals(d.Day, policyDay.ToString(), StringComparison.OrdinalIgnoreCase));
        if (day?.ScreenTime?.TimeLimitMinutes > 0)
        {
            summary.ScreenTime = Duration(day.ScreenTime.TimeLimitMinutes);
        }

        if (day?.Game?.TimeLimitMinutes > 0)
        {
            summary.GameTime = Duration(day.Game.TimeLimitMinutes);
        }

        if (breakTimer is { IsEnabled: true })
        {
            summary.BreakCadence = $"{Duration(breakTimer.BreakDurationMinutes)} every {Duration(breakTimer.IntervalMinutes)}";
        }

        return summary;
    }

    private static string Duration(int minutes)
    {
        if (minutes < 60)
        {
            return $"{minutes} min";
        }

        var hours = minutes / 60;
        var rest = minutes % 60;
        return rest == 0 ? $"{hours}h" : $"{hours}h {rest}m";
    }
}
