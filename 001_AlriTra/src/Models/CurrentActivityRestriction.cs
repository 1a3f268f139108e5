namespace AlriTra.Models;

/// <summary>
/// Why the current budget is exhausted (screen or game). Independent of Decide/Enforce.
/// </summary>
public enum CurrentActivityRestriction
{
    /// <summary>
    /// None means the budget is not exhausted at all.
    /// </summary>
    None,
    OutOfScreenTime,
    OutsideAllowedHours,
}
