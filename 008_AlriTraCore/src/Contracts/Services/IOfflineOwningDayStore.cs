using AlriTra.Core.Models.Usage.OwningDay;
using AlriTra.Core.Services.DTO.V2.Settings;

namespace AlriTra.Core.Contracts.Services;

/// <summary>
/// Persisted offline owning-day state, keyed by user id and family id.
/// </summary>
public interface IOfflineOwningDayStore
{
    OfflineOwningDayState Load(string userId, string familyId);
    void Save(OfflineOwningDayState state);

    /// <summary>
    /// Assigns a durable sequence number before the usage scheduler can observe
    /// the completed session. The queue worker can then be retried indefinitely.
    /// </summary>
    long AppendUsageInterval(
        string userId,
        string familyId,
        OwningDayLimitType limitType,
        DateTime startUtc,
        DateTime endUtc);

    /// <summary>
    /// Atomically applies a refresh that is current with all committed usage,
    /// including usage recorded while the HTTP request was in flight.
    /// </summary>
    bool CommitRefresh(OfflineOwningDayState refreshedState, long acknowledgedThroughSequence);

    /// <summary>Marks this key as having received a 2xx from the v2 endpoint.</summary>
    void SetBackendSupportsOwningDay(string userId, string familyId);

    /// <summary>
    /// Returns true only for the first caller for a UTC date.
    /// </summary>
    bool TryMarkNoSnapshotWarning(string userId, string familyId, DateOnly utcDate);

    /// <summary>
    /// The isConfigured flag is stored alongside the time zone id, so callers can tell an
    /// explicitly set zone from an unset one.
    /// </summary>
    void UpdateFamilyTimeZone(string userId, string familyId, string timeZoneId, bool isConfigured);

    /// <summary>
    /// The refreshedAtUtc stamp records when these house rules were fetched, so readers can judge
    /// how fresh the stored rules are.
    /// </summary>
    void UpdateScheduledInterruptionRules(
        string userId,
        string familyId,
        IReadOnlyList<HouseRuleDTO> rules,
        DateTime refreshedAtUtc);
}
