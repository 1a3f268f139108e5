/*
 * Picks the minutes to show for a day's screen or game use from either summary shape. It uses the
 * recorded total when that is positive, otherwise the allowance plus time-bank parts, and never
 * returns below zero.
 */
using AlriTra.Core.Services.DTO.V2.Overview;
using AlriTra.Core.Services.DTO.Usage.UsageV2;

namespace AlriTra.Core.Helpers;

public static class UsageEffectiveTime
{
    public static double GetEffectiveScreenMinutes(DailySummaryDTO summary)
    {
        var totalScreen = Math.Max(0, summary.TotalScreenTime.TotalMinutes);
        if (totalScreen > 0)
        {
            return totalScreen;
        }

        // Example: total 0, allowance 45 and time bank 15 give 60; if the parts sum to a negative
        // value the result is 0.
        return Math.Max(0, summary.AllowanceScreenTime.TotalMinutes + summary.TimeBankScreenTime.TotalMinutes);
    }

    public static double GetEffectiveGameMinutes(DailySummaryDTO summary)
    {
        var totalGame = Math.Max(0, summary.TotalGameTime.TotalMinutes);
        if (totalGame > 0)
        {
            return totalGame;
        }

        return Math.Max(0, summary.AllowanceGameTime.TotalMinutes + summary.TimeBankGameTime.TotalMinutes);
    }

    /// <summary>
    /// The overview overloads are extension methods on plain minute values and follow the same
    /// rule.
    /// </summary>
    public static double GetEffectiveScreenMinutes(this OverviewDailyUsageDTO summary)
    {
        var totalScreen = Math.Max(0, summary.TotalScreenTimeMinutes);
        return totalScreen > 0
            ? totalScreen
            : Math.Max(0, summary.AllowanceScreenTimeMinutes + summary.TimeBankScreenTimeMinutes);
    }

    public static double GetEffectiveGameMinutes(this OverviewDailyUsageDTO summary)
    {
        var totalGame = Math.Max(0, summary.TotalGameTimeMinutes);
        return totalGame > 0
            ? totalGame
            : Math.Max(0, summary.AllowanceGameTimeMinutes + summary.TimeBankGameTimeMinutes);
    }
}
