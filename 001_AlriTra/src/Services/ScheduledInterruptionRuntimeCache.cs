/*
 * Holds the latest scheduled interruption rules and time zone for each family id in memory,
 * guarded by one lock. Direct updates always replace the entry and stamp it with the trusted time
 * provider's clock when one is given, otherwise with the system clock. Merged snapshots replace an
 * entry only when they are strictly newer. Blank family ids are ignored on write and return null
 * on read.
 */
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Services.DTO.V2.Settings;

namespace AlriTra.Services;

public sealed class ScheduledInterruptionRuntimeCache : IScheduledInterruptionRuntimeCache
{
    private readonly ITrustedTimeProvider? _trustedTimeProvider;
    private readonly object _gate = new();
    private readonly Dictionary<string, ScheduledInterruptionRulesSnapshot> _rulesByFamily =
        new(StringComparer.Ordinal);
    private readonly Dictionary<string, FamilyTimeZoneSnapshot> _timeZoneByFamily =
        new(StringComparer.Ordinal);

    public ScheduledInterruptionRuntimeCache(ITrustedTimeProvider? trustedTimeProvider = null)
    {
        _trustedTimeProvider = trustedTimeProvider;
    }

    private DateTime NowUtc => _trustedTimeProvider?.UtcNow ?? DateTime.UtcNow;

    public void UpdateRules(string familyId, IReadOnlyList<HouseRuleDTO> rules)
    {
        if (string.IsNullOrWhiteSpace(familyId))
        {
            return;
        }

        lock (_gate)
        {
            // Rules are copied into a new list, so later changes to the caller's list do not alter
            // the stored snapshot.
            _rulesByFamily[familyId] = new ScheduledInterruptionRulesSnapshot(
                Rules: rules.ToList(),
                UpdatedAtUtc: NowUtc);
        }
    }

    public void UpdateTimeZone(string familyId, string timeZoneId, bool isConfigured)
    {
        if (string.IsNullOrWhiteSpace(familyId))
        {
            return;
        }

        lock (_gate)
        {
            _timeZoneByFamily[familyId] = new FamilyTimeZoneSnapshot(
                TimeZoneId: timeZoneId ?? string.Empty,
                IsConfigured: isConfigured,
                UpdatedAtUtc: NowUtc);
        }
    }

    public void MergeSnapshot(
        string familyId,
        ScheduledInterruptionRulesSnapshot rules,
        FamilyTimeZoneSnapshot? timeZone)
    {
        if (string.IsNullOrWhiteSpace(familyId))
        {
            return;
        }

        lock (_gate)
        {
            // An existing entry stamped at the same time as the incoming one is kept; the incoming
            // rules are copied before they are stored.
            if (!_rulesByFamily.TryGetValue(familyId, out var existingRules) ||
                rules.UpdatedAtUtc > existingRules.UpdatedAtUtc)
            {
                _rulesByFamily[familyId] = rules with { Rules = rules.Rules.ToList() };
            }

            // A null time zone leaves the stored time zone untouched.
            if (timeZone is not null &&
                (!_timeZoneByFamily.TryGetValue(familyId, out var existingTimeZone) ||
                 timeZone.UpdatedAtUtc > existingTimeZone.UpdatedAtUtc))
            {
                _timeZoneByFamily[familyId] = timeZone;
            }
        }
    }

    public ScheduledInterruptionRulesSnapshot? GetRules(string familyId)
    {
        if (string.IsNullOrWhiteSpace(familyId))
        {
            return null;
        }

        lock (_gate)
        {
            return _rulesByFamily.TryGetValue(familyId, out var snapshot) ? snapshot : null;
        }
    }

    public FamilyTimeZoneSnapshot? GetTimeZone(string familyId)
    {
        if (string.IsNullOrWhiteSpace(familyId))
        {
            return null;
        }

        lock (_gate)
        {
            return _timeZoneByFamily.TryGetValue(familyId, out var snapshot) ? snapshot : null;
        }
    }
}
