/*
 * Turns the signed-in family member's identity into a policy clock and a short policy context key.
 * Both public methods go through TryResolveTimeZone, which reads the user and family ids, loads
 * the offline owning-day state for that pair, and hands it with the family id to a
 * FamilyPolicyTimeZoneResolver that may prefer a newer runtime-cache snapshot. With no user or
 * family id, Resolve returns null and GetPolicyContextKey returns "no-family".
 */
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Helpers.Time;
using AlriTra.Core.Models.Usage.OwningDay;

namespace AlriTra.Core.Services;

/// <summary>
/// Resolves the active family policy clock using the signed-in user's offline family state.
/// </summary>
public sealed class FamilyPolicyClockResolver : IFamilyPolicyClockResolver
{
    private readonly IOfflineOwningDayStore _store;
    private readonly ICurrentUserService _currentUserService;
    private readonly IFamilyPolicyTimeZoneResolver _timeZoneResolver;

    /// <summary>
    /// Initializes a resolver backed by the offline owning-day store and current-user service.
    /// </summary>
    public FamilyPolicyClockResolver(
        IOfflineOwningDayStore store,
        ICurrentUserService currentUserService,
        IScheduledInterruptionRuntimeCache? runtimeCache = null)
    {
        _store = store;
        _currentUserService = currentUserService;
        // The time zone resolver is built here rather than injected, so it uses the optional
        // runtime cache passed to this constructor; a null cache leaves only the offline state and
        // the device-local fallback.
        _timeZoneResolver = new FamilyPolicyTimeZoneResolver(runtimeCache);
    }

    public IPolicyClock? Resolve(DateTime utcNow)
    {
        if (!TryResolveTimeZone(out var timeZone))
        {
            return null;
        }

        // The clock's time source is a closure returning the utcNow passed in, not a live reading
        // of the system clock.
        return PolicyClockFactory.ForFamilyPolicy(
            timeZone.TimeZoneId,
            timeZone.IsConfigured,
            () => utcNow);
    }

    public string GetPolicyContextKey(DateTime utcNow)
    {
        if (!TryResolveTimeZone(out var timeZone))
        {
            return "no-family";
        }

        // Family-sourced zones yield the trimmed zone id, e.g. " Europe/Paris " becomes
        // "Europe/Paris", while a blank id maps to "utc".
        return timeZone.Source switch
        {
            FamilyPolicyTimeZoneSource.DeviceLocal => "device-local",
            FamilyPolicyTimeZoneSource.Unconfigured => "unconfigured",
            _ => string.IsNullOrWhiteSpace(timeZone.TimeZoneId) ? "utc" : timeZone.TimeZoneId.Trim()
        };
    }

    private bool TryResolveTimeZone(out FamilyPolicyTimeZone timeZone)
    {
        timeZone = default;

        var userId = _currentUserService.GetFamilyMemberUserId();
        var familyId = _currentUserService.GetFamilyId();
        if (string.IsNullOrWhiteSpace(userId) || string.IsNullOrWhiteSpace(familyId))
        {
            return false;
        }

        // The resolver accepts a null state and then falls back to the cache snapshot or the
        // device-local zone.
        var state = _store.Load(userId, familyId);
        timeZone = _timeZoneResolver.Resolve(state, familyId);
        return true;
    }
}
