namespace AlriTra.SharedContracts.Enums;

/// <summary>
/// How a rule is enforced, in the order of its wire codes: 0 Info, 1 Warning, 2 ForceShutdown.
/// </summary>
public enum Enforcement
{
    Info,
    Warning,
    ForceShutdown
}
