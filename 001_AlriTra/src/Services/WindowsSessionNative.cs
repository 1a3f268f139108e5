/*
 * Win32 imports for logging off and for comparing a process's session with the console session.
 */
using System.Runtime.InteropServices;

namespace AlriTra.Services;

internal static class WindowsSessionNative
{
    internal const uint EwxLogoff = 0x00000000;
    /// <summary>
    /// ORed with EwxLogoff, this makes applications close without waiting.
    /// </summary>
    internal const uint EwxForce = 0x00000004;

    /// <summary>
    /// SetLastError lets Marshal.GetLastWin32Error explain a false return.
    /// </summary>
    [DllImport("user32.dll", SetLastError = true)]
    internal static extern bool ExitWindowsEx(uint uFlags, uint dwReason);

    [DllImport("kernel32.dll")]
    internal static extern uint WTSGetActiveConsoleSessionId();

    [DllImport("kernel32.dll", SetLastError = true)]
    internal static extern bool ProcessIdToSessionId(uint dwProcessId, out uint pSessionId);
}
