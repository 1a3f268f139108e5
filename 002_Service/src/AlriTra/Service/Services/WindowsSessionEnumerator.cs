/*
 * Lists Windows sessions through the WTS API and can log off a session by id. GetSessions walks
 * the native array from WTSEnumerateSessions and keeps only active, connected and disconnected
 * entries. For each kept session it queries the user name and logon time separately and builds a
 * SessionSnapshot. Each native buffer is released with WTSFreeMemory in a finally block.
 * TryLogoffSession is independent and reports the Win32 error code on failure.
 */
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using AlriTra.Core.Services.Watchdog;

namespace AlriTra.Service.Services;

/// <summary>
/// P/Invoke wrappers around the Terminal Services (WTS) API: enumerates the sessions Windows reports and logs off
/// a session id the caller already decided on.
/// </summary>
[SupportedOSPlatform("windows")]
internal static class WindowsSessionEnumerator
{
    /// <summary>
    /// The three state constants are compared against WTS_SESSION_INFO.State.
    /// </summary>
    private const int WtsCurrentServerHandle = 0;
    private const int WtsActive = 0;
    private const int WtsConnected = 1;
    private const int WtsDisconnected = 4;

    [DllImport("wtsapi32.dll", SetLastError = true)]
    private static extern bool WTSEnumerateSessions(nint hServer, int reserved, int version, out nint ppSessionInfo, out int pCount);

    [DllImport("wtsapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern bool WTSQuerySessionInformation(nint hServer, int sessionId, WtsInfoClass wtsInfoClass, out nint ppBuffer, out int pBytesReturned);

    [DllImport("wtsapi32.dll", SetLastError = true)]
    private static extern bool WTSLogoffSession(nint hServer, int sessionId, bool wait);

    [DllImport("wtsapi32.dll")]
    private static extern void WTSFreeMemory(nint pointer);

    /// <summary>
    /// Returns active (0), connected (1) and disconnected (4) sessions only; sessions in any other state are skipped.
    /// </summary>
    internal static IReadOnlyList<SessionSnapshot> GetSessions()
    {
        // If enumeration fails, this list is returned empty, so callers cannot tell a failure
        // apart from having no sessions.
        var snapshots = new List<SessionSnapshot>();

        if (!WTSEnumerateSessions(nint.Zero, WtsCurrentServerHandle, 1, out var pointer, out var count))
        {
            return snapshots;
        }

        try
        {
            // The stride for walking the native array. On 64-bit this is 4 + 4 padding + 8 + 4 + 4
            // padding = 24 bytes, so entry i starts at pointer + 24 * i. On 32-bit it is 12.
            var structSize = Marshal.SizeOf<WTS_SESSION_INFO>();
            var current = pointer;

            for (var i = 0; i < count; i++)
            {
                var info = Marshal.PtrToStructure<WTS_SESSION_INFO>(current);
                current += structSize;

                if (info.State != WtsActive && info.State != WtsConnected && info.State != WtsDisconnected)
                {
                    continue;
                }

                // A failed query and an empty name both end up as an empty string.
                var userName = QuerySessionString(info.SessionId, WtsInfoClass.WTSUserName) ?? string.Empty;
                var logonTime = QueryLogonTimeUtc(info.SessionId);
                // The flag passed here is true only for the active state; connected and
                // disconnected sessions are kept but marked not active.
                snapshots.Add(new SessionSnapshot(info.SessionId, userName, info.State == WtsActive, logonTime));
            }
        }
        finally
        {
            // This runs only after a successful enumeration, so the pointer is valid. It also runs
            // if a per-session query throws.
            WTSFreeMemory(pointer);
        }

        return snapshots;
    }

    internal static bool TryLogoffSession(int sessionId, out int win32Error)
    {
        // With wait false the call returns without waiting for the logoff to finish, so success
        // does not mean the session is already gone.
        var result = WTSLogoffSession(nint.Zero, sessionId, wait: false);
        // The error is read right after the call, before any other call could overwrite it; it is
        // 0 on success.
        win32Error = result ? 0 : Marshal.GetLastWin32Error();
        return result;
    }

    private static string? QuerySessionString(int sessionId, WtsInfoClass infoClass)
    {
        if (!WTSQuerySessionInformation(nint.Zero, sessionId, infoClass, out var buffer, out var bytesReturned))
        {
            return null;
        }

        try
        {
            // A result of zero or one byte is treated as no value and returns null; otherwise the
            // string is copied out before the buffer is freed.
            return bytesReturned <= 1 ? null : Marshal.PtrToStringUni(buffer);
        }
        finally
        {
            WTSFreeMemory(buffer);
        }
    }

    private static DateTime? QueryLogonTimeUtc(int sessionId)
    {
        if (!WTSQuerySessionInformation(nint.Zero, sessionId, WtsInfoClass.WTSSessionInfo, out var buffer, out _))
        {
            return null;
        }

        try
        {
            var info = Marshal.PtrToStructure<WTSINFO>(buffer);
            // LoginTime is read as a file-time tick count. A value that FromFileTimeUtc rejects
            // throws, and the catch below turns that into null.
            return DateTime.FromFileTimeUtc(info.LoginTime);
        }
        catch
        {
            return null;
        }
        finally
        {
            WTSFreeMemory(buffer);
        }
    }

    /// <summary>
    /// The field order and sizes must match the native array entry, or the stride above and every
    /// later entry would be read wrongly.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    private struct WTS_SESSION_INFO
    {
        public int SessionId;
        public nint pWinStationName;
        public int State;
    }

    /// <summary>
    /// The Unicode CharSet makes the fixed ByValTStr fields (32, 17 and 21 characters) UTF-16. This
    /// keeps the long time fields after them at their native offsets.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct WTSINFO
    {
        public int State;
        public int SessionId;
        public int IncomingBytes;
        public int OutgoingBytes;
        public int IncomingFrames;
        public int OutgoingFrames;
        public int IncomingCompressedBytes;
        public int OutgoingCompressedBytes;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string WinStationName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 17)] public string Domain;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 21)] public string UserName;
        public long ConnectTime;
        public long DisconnectTime;
        public long LastInputTime;
        public long LoginTime;
        public long CurrentTime;
    }

    /// <summary>
    /// These values go straight to WTSQuerySessionInformation as the native info class numbers.
    /// </summary>
    private enum WtsInfoClass
    {
        WTSUserName = 5,
        WTSSessionInfo = 24,
    }
}
