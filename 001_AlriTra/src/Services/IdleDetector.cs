using System.Runtime.InteropServices;

namespace AlriTra.Services;

/// <summary>
/// Measures the time since the last keyboard or mouse input in this session.
/// </summary>
public sealed class IdleDetector : IIdleDetector
{
    [StructLayout(LayoutKind.Sequential)]
    private struct LASTINPUTINFO
    {
        public uint cbSize;
        public uint dwTime;
    }

    [DllImport("user32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    private static extern bool GetLastInputInfo(ref LASTINPUTINFO plii);

    /// <summary>
    /// Zero when the last input time cannot be read.
    /// </summary>
    public TimeSpan GetIdleDuration()
    {
        var lastInputInfo = new LASTINPUTINFO { cbSize = (uint)Marshal.SizeOf<LASTINPUTINFO>() };
        if (!GetLastInputInfo(ref lastInputInfo))
        {
            return TimeSpan.Zero;
        }

        // Both are millisecond tick counts that wrap about every 49.7 days; the unsigned
        // difference stays right across a wrap.
        uint idleMilliseconds = unchecked((uint)Environment.TickCount - lastInputInfo.dwTime);
        return TimeSpan.FromMilliseconds(idleMilliseconds);
    }
}
