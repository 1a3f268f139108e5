/*
 * Contract that wraps System.Diagnostics.Process for lookup by name or id, starting, killing,
 * bringing a window forward and building a ProcessStartInfo.
 */
using System.Diagnostics;

namespace AlriTra.Core.Contracts.Services;

public interface IProcessService
{
    bool HasExistingProcess(string processName);
    void Start(string processPath, bool asMainWinsow = false);
    void Start(ProcessStartInfo processStartInfo);
    void Kill(string processName);
    /// <summary>
    /// GetExistingProcess may return null, unlike GetCurrentProcess below, which returns a
    /// non-nullable Process.
    /// </summary>
    Process? GetExistingProcess(string processName);
    Process GetCurrentProcess(string processName);
    Process? GetById(int id);
    Process[] GetByName(string processName);
    void SetProcessAsMainWindow(string processName);
    void SetProcessAsMainWindow(Process process);
    /// <summary>
    /// waitForExitPeriod is optional and defaults to null.
    /// </summary>
    void KillProcessById(int id, int? waitForExitPeriod = null);
    /// <summary>
    /// The optional flags default to no window, shell execute on, and not starting the process.
    /// </summary>
    ProcessStartInfo CreateProcessStartInfo(string processName, string arguments, bool createNoWindow = true, bool useShellExecute = true, bool startProcess = false);
}
