namespace AlriTra.Contracts.Services;

/// <summary>
/// Interface for full trust process operations.
/// </summary>
public interface IFullTrustService
{
    /// <summary>
    /// Launches the full trust components.
    /// </summary>
    public void RunFullTrustComponents(string? componentName = null);

    /// <summary>
    /// Closes the full trust components.
    /// </summary>
    public void CloseFullTrustComponents();
}
