namespace AlriTra.Core.Contracts.Services;

/// <summary>
/// Callers must handle the fallback version: "0.0.0" means unknown, not a real release.
/// </summary>
public interface IInstalledVersionProvider
{
    /// Reads the locally installed AlriTra AdminGUI version from its assembly
    /// metadata. Returns "0.0.0" if it cannot be read.
    string GetInstalledVersion();
}
