/*
 * Per-page freshness windows and the check against them.
 */
namespace AlriTra.Core.Helpers;

public static class PageFreshnessPolicy
{
    public static readonly TimeSpan ParentOverview = TimeSpan.FromSeconds(30);
    public static readonly TimeSpan ChildOverview  = TimeSpan.FromSeconds(15);
    public static readonly TimeSpan FamilyManagement = TimeSpan.FromSeconds(30);
    public static readonly TimeSpan SchedulePresets = TimeSpan.FromSeconds(30);
    public static readonly TimeSpan ActivityLog = TimeSpan.FromSeconds(30);

    /// <summary>
    /// The comparison is strict: a last load at 10:00:00 with a 30-second TTL is fresh at 10:00:29
    /// and stale at 10:00:30. A null timestamp is never fresh.
    /// </summary>
    public static bool IsFresh(DateTimeOffset? lastSuccessfulLiveUtc, TimeSpan ttl, DateTimeOffset now)
    {
        return lastSuccessfulLiveUtc.HasValue
               && now - lastSuccessfulLiveUtc.Value < ttl;
    }
}
