/*
 * Picks the family policy time zone from two sources: the offline owning-day state and an optional
 * runtime-cache snapshot keyed by family id. With no offline state, a snapshot wins, otherwise the
 * device's local zone is used; with both, the snapshot wins only if it was updated later. Every
 * result is built by FromSnapshot or DeviceLocal, which set the source tag.
 */
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Helpers.Time;
using AlriTra.Core.Models.Usage.OwningDay;

namespace AlriTra.Core.Services;

public sealed class FamilyPolicyTimeZoneResolver : IFamilyPolicyTimeZoneResolver
{
    private readonly IScheduledInterruptionRuntimeCache? _runtimeCache;

    public FamilyPolicyTimeZoneResolver(IScheduledInterruptionRuntimeCache? runtimeCache = null)
    {
        _runtimeCache = runtimeCache;
    }

    public FamilyPolicyTimeZone Resolve(OfflineOwningDayState? offlineState, string? familyId)
    {
        // A blank family id or an absent cache yields no snapshot, so the offline state or the
        // device-local zone decides.
        var snapshot = string.IsNullOrWhiteSpace(familyId) ? null : _runtimeCache?.GetTimeZone(familyId);

        if (offlineState is null)
        {
            if (snapshot is not null)
            {
                return FromSnapshot(snapshot.TimeZoneId, snapshot.IsConfigured);
            }

            return DeviceLocal();
        }

        // Strictly later only: if the snapshot's UpdatedAtUtc equals TimeZoneRefreshedAtUtc, the
        // offline values are kept.
        if (snapshot is not null && snapshot.UpdatedAtUtc > offlineState.TimeZoneRefreshedAtUtc)
        {
            return FromSnapshot(snapshot.TimeZoneId, snapshot.IsConfigured);
        }

        return FromSnapshot(offlineState.FamilyTimeZoneId, offlineState.FamilyTimeZoneConfigured);
    }

    private static FamilyPolicyTimeZone DeviceLocal()
    {
        return new FamilyPolicyTimeZone(
            PolicyClockFactory.DeviceLocalTimeZoneId(),
            IsConfigured: true,
            FamilyPolicyTimeZoneSource.DeviceLocal);
    }

    /// <summary>
    /// An unconfigured zone drops any id to an empty string and is tagged Unconfigured; a
    /// configured null id also becomes an empty string.
    /// </summary>
    private static FamilyPolicyTimeZone FromSnapshot(string? timeZoneId, bool isConfigured)
    {
        if (!isConfigured)
        {
            return new FamilyPolicyTimeZone(
                string.Empty,
                IsConfigured: false,
                FamilyPolicyTimeZoneSource.Unconfigured);
        }

        return new FamilyPolicyTimeZone(
            timeZoneId ?? string.Empty,
            IsConfigured: true,
            FamilyPolicyTimeZoneSource.Family);
    }
}
