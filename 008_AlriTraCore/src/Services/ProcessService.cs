using System.Diagnostics;
using System.Runtime.InteropServices;
using AlriTra.Core.Contracts.Services;

namespace AlriTra.Core.Services;

/// <summary>
/// Process lookups by name never return the calling process itself, so an app can ask whether
/// another instance of its own name is running (the tray and the main app both rely on this).
/// Names are process names without ".exe", as Process.GetProcessesByName expects.
/// </summary>
public class ProcessService : IProcessService
{
    private const int SwRestore = 9;

    /// <summary>
    /// How long Start waits for a process started as the main window to be ready for input.
    /// </summary>
    private const int MainWindowWaitMilliseconds = 5000;

    [DllImport("user32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static extern bool SetForegroundWindow(IntPtr hWnd);

    [DllImport("user32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

    [DllImport("user32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static extern bool IsIconic(IntPtr hWnd);

    public bool HasExistingProcess(string processName) => GetByName(processName).Length > 0;

    public void Start(string processPath, bool asMainWinsow = false)
    {
        var process = Process.Start(processPath);
        if (!asMainWinsow || process is null)
        {
            return;
        }

        // The main window exists only once the process has started its message loop.
        try
        {
            process.WaitForInputIdle(MainWindowWaitMilliseconds);
        }
        catch (InvalidOperationException)
        {
            // No graphical interface (or it already exited); there is no window to bring forward.
            return;
        }

        SetProcessAsMainWindow(process);
    }

    public void Start(ProcessStartInfo processStartInfo) => Process.Start(processStartInfo);

    public void Kill(string processName)
    {
        foreach (var process in GetByName(processName))
        {
            process.Kill();
        }
    }

    public Process? GetExistingProcess(string processName) => GetByName(processName).FirstOrDefault();

    /// <summary>
    /// Like GetExistingProcess, limited to the caller's Windows session; returns null when no
    /// such process runs there.
    /// </summary>
    public Process GetCurrentProcess(string processName)
    {
        var sessionId = Process.GetCurrentProcess().SessionId;
        return GetByName(processName).FirstOrDefault(process => process.SessionId == sessionId);
    }

    public Process? GetById(int id)
    {
        try
        {
            return Process.GetProcessById(id);
        }
        catch (ArgumentException)
        {
            // Thrown when no process has that id.
            return null;
        }
    }

    public Process[] GetByName(string processName)
    {
        var currentProcessId = Environment.ProcessId;
        return Process.GetProcessesByName(processName)
            .Where(process => process.Id != currentProcessId)
            .ToArray();
    }

    public void SetProcessAsMainWindow(string processName)
    {
        var process = GetExistingProcess(processName);
        if (process is not null)
        {
            SetProcessAsMainWindow(process);
        }
    }

    /// <summary>
    /// Restores the process's main window if it is minimized and brings it to the foreground. A
    /// process without a main window is left alone.
    /// </summary>
    public void SetProcessAsMainWindow(Process process)
    {
        ArgumentNullException.ThrowIfNull(process);

        // MainWindowHandle is cached by Process, so it is re-read for a window created meanwhile.
        process.Refresh();
        var handle = process.MainWindowHandle;
        if (handle == IntPtr.Zero)
        {
            return;
        }

        if (IsIconic(handle))
        {
            ShowWindow(handle, SwRestore);
        }

        SetForegroundWindow(handle);
    }

    /// <summary>
    /// Throws ArgumentException when no process has that id, so callers can tell a kill that did
    /// not happen from one that did.
    /// </summary>
    public void KillProcessById(int id, int? waitForExitPeriod = null)
    {
        using var process = Process.GetProcessById(id);
        process.Kill();
        if (waitForExitPeriod is { } milliseconds)
        {
            process.WaitForExit(milliseconds);
        }
    }

    public ProcessStartInfo CreateProcessStartInfo(string processName, string arguments, bool createNoWindow = true, bool useShellExecute = true, bool startProcess = false)
    {
        var processStartInfo = new ProcessStartInfo(processName, arguments)
        {
            CreateNoWindow = createNoWindow,
            UseShellExecute = useShellExecute
        };

        if (startProcess)
        {
            Process.Start(processStartInfo);
        }

        return processStartInfo;
    }
}
