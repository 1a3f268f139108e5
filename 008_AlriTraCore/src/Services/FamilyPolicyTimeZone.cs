/*
 * Immutable result of time-zone resolution: zone id, whether configured, and where it came from.
 */
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Models.Usage.OwningDay;

namespace AlriTra.Core.Services;

public readonly record struct FamilyPolicyTimeZone(
    string TimeZoneId,
    bool IsConfigured,
    FamilyPolicyTimeZoneSource Source);
