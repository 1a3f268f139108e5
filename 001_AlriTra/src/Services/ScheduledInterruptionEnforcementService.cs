/*
 * Decides whether a scheduled interruption applies to a user at a given UTC time. It takes house
 * rules from either the runtime cache or the user's offline owning-day state, resolves the family
 * time zone, and hands the rule check to the scheduled interruption service. The time zone
 * resolver is built over the same runtime cache.
 */
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Models.Usage.OwningDay;
using AlriTra.Core.Services;
using AlriTra.Core.Services.DTO.V2.Settings;

namespace AlriTra.Services;

public sealed class ScheduledInterruptionEnforcementService : IScheduledInterruptionEnforcementService
{
    private readonly IScheduledInterruptionService _scheduledInterruptionService;
    private readonly IScheduledInterruptionRuntimeCache _runtimeCache;
    private readonly IOfflineOwningDayStore _offlineOwningDayStore;
    private readonly IFamilyPolicyTimeZoneResolver _timeZoneResolver;

    public ScheduledInterruptionEnforcementService(
        IScheduledInterruptionService scheduledInterruptionService,
        IScheduledInterruptionRuntimeCache runtimeCache,
        IOfflineOwningDayStore offlineOwningDayStore)
    {
        _scheduledInterruptionService = scheduledInterruptionService;
        _runtimeCache = runtimeCache;
        _offlineOwningDayStore = offlineOwningDayStore;
        _timeZoneResolver = new FamilyPolicyTimeZoneResolver(runtimeCache);
    }

    public ScheduledInterruptionEvaluation Evaluate(string userId, string familyId, bool isGame, DateTime nowUtc)
    {
        if (string.IsNullOrWhiteSpace(userId) || string.IsNullOrWhiteSpace(familyId))
        {
            // Blank user or family ids yield the default evaluation of two false flags and two
            // nulls, without loading any state.
            return new ScheduledInterruptionEvaluation(false, false, null, null);
        }

        var offlineState = _offlineOwningDayStore.Load(userId, familyId);
        var rules = ResolveRules(offlineState, familyId);
        if (rules.Count == 0)
        {
            return new ScheduledInterruptionEvaluation(false, false, null, null);
        }

        var timeZone = _timeZoneResolver.Resolve(offlineState, familyId);
        return _scheduledInterruptionService.EvaluateActive(
            rules,
            timeZone.TimeZoneId,
            timeZone.IsConfigured,
            nowUtc,
            isGame,
            userId);
    }

    private List<HouseRuleDTO> ResolveRules(OfflineOwningDayState? offlineState, string familyId)
    {
        var cached = _runtimeCache.GetRules(familyId);

        if (offlineState is null)
        {
            // Without offline state, the cached rules are copied into a new list, or an empty list
            // is returned when nothing is cached.
            return cached?.Rules.ToList() ?? new List<HouseRuleDTO>();
        }

        // The cached snapshot wins only when it is stamped strictly later than the offline refresh
        // time. With the cache at 10:05 and the offline refresh at 10:00 the cache is used, while
        // equal times keep the offline rules.
        if (cached is not null && cached.UpdatedAtUtc > offlineState.RulesRefreshedAtUtc)
        {
            return cached.Rules.ToList();
        }

        return offlineState.ScheduledInterruptionRules ?? new List<HouseRuleDTO>();
    }
}
