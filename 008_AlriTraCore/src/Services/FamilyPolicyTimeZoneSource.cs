/*
 * Marks the family policy time zone as device-local, unconfigured or family-set.
 */
namespace AlriTra.Core.Services;

public enum FamilyPolicyTimeZoneSource
{
    DeviceLocal,
    Unconfigured,
    Family
}
