/*
 * Lists where an enforcement resolution came from; None is the default.
 */
namespace AlriTra.Core.Services.Enforcement;

public enum EnforcementResolutionSource
{
    None,
    ChildState,
    Mirror,
    Deactivated,
    FailSafe
}
