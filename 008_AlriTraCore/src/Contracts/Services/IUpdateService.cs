using AlriTra.Core.Models;

namespace AlriTra.Core.Contracts.Services;

/// <summary>
/// Newer-version check against the backend.
/// </summary>
public interface IUpdateService
{
    /// Checks the backend for a plausible newer AlriTra installation version.
    /// Fails closed: returns NewerVersionAvailable=false on any ambiguity.
    Task<UpdateCheckResult> CheckForUpdateAsync();
}
