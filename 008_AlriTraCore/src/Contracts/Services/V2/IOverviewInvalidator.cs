namespace AlriTra.Core.Contracts.Services.V2;

/// <summary>
/// Lets management callers invalidate the effective family overview after
/// membership, limit, rule, or time-bank mutations.
/// </summary>
public interface IOverviewInvalidator
{
    /// <summary>
    /// Acts only on the family that is currently active.
    /// </summary>
    void InvalidateCurrentFamily();
}
