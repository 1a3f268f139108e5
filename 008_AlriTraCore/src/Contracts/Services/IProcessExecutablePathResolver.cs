namespace AlriTra.Core.Contracts.Services;

/// <summary>
/// Maps an OS process id to the path of its executable.
/// </summary>
public interface IProcessExecutablePathResolver
{
    /// <summary>
    /// Returns the executable path for the supplied OS process id, or null when
    /// Windows denies access or the process has already exited.
    /// </summary>
    string? TryGetExecutablePath(uint processId);
}
