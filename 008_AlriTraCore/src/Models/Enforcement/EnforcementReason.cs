/*
 * Lists reasons for enforcement with fixed numbers, so default is Unknown.
 */
namespace AlriTra.Core.Models.Enforcement;

public enum EnforcementReason
{
    Unknown = 0,
    ScreenTime = 1,
    GameTime = 2,
    Tamper = 3,
    TimeLimitExceeded = 4,
    FamilyStopTimeViolation = 5
}
