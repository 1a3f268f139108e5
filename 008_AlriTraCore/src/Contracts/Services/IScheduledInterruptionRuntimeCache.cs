/*
 * Contract for a per-family cache of scheduled-interruption rules and time-zone snapshots. Each
 * part can be updated alone or both merged at once, and each is read back as a nullable snapshot.
 */
using AlriTra.Core.Services.DTO.V2.Settings;

namespace AlriTra.Core.Contracts.Services;

public interface IScheduledInterruptionRuntimeCache
{
    void UpdateRules(string familyId, IReadOnlyList<HouseRuleDTO>? rules);
    void UpdateTimeZone(string familyId, string timeZoneId, bool isConfigured);
    /// <summary>
    /// Either snapshot argument may be null.
    /// </summary>
    void MergeSnapshot(
        string familyId,
        ScheduledInterruptionRulesSnapshot? rules,
        FamilyTimeZoneSnapshot? timeZone);
    ScheduledInterruptionRulesSnapshot? GetRules(string familyId);
    FamilyTimeZoneSnapshot? GetTimeZone(string familyId);
}
