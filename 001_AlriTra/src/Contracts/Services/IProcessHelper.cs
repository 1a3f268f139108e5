namespace AlriTra.Contracts.Services;

/// <summary>
/// Processes are matched by name, so KillProcess acts on every running instance with that name.
/// </summary>
public interface IProcessHelper
{
    /// <summary>
    /// Returns whether a process with the given name is running.
    /// </summary>
    bool HasExistingProcess(string processName);

    /// <summary>
    /// Starts an external process.
    /// </summary>
    void StartProcess(string processPath);

    /// <summary>
    /// Kills running instances of a process by name.
    /// </summary>
    void KillProcess(string processName);
}
