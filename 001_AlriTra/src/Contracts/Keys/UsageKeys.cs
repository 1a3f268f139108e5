/*
 * Internal string keys naming stored usage records: game, screen time, break time, break game time
 * and app usages.
 */
namespace AlriTra.Contracts.Keys;
internal static class UsageKeys
{
    internal const string GameUsageKey = "GameUsage";
    internal const string ScreenTimeUsageKey = "ScreentimeUsage";
    internal const string BreakTimeUsageKey = "BreakTimeUsage";
    internal const string BreakGameTimeUsageKey = "BreakGameTimeUsage";
    internal const string AppUsagesKey = "AppUsages";
}
