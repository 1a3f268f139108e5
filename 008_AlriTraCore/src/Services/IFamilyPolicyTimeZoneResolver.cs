/*
 * Resolves a family policy time zone from optional offline state and family id.
 */
using AlriTra.Core.Models.Usage.OwningDay;

namespace AlriTra.Core.Services;

public interface IFamilyPolicyTimeZoneResolver
{
    FamilyPolicyTimeZone Resolve(OfflineOwningDayState? offlineState, string? familyId);
}
