using System.Runtime.InteropServices;
using System.Text;
using AlriTra.Core.Contracts.Services;

namespace AlriTra.Core.Services;

/// <summary>
/// Reads the image path through OpenProcess with limited query rights and
/// QueryFullProcessImageName, which also works for elevated processes and across 32/64-bit.
/// </summary>
public sealed class ProcessExecutablePathResolver : IProcessExecutablePathResolver
{
    private const uint ProcessQueryLimitedInformation = 0x1000;
    private const int MaxPathLength = 1024;

    [DllImport("kernel32.dll", SetLastError = true)]
    private static extern IntPtr OpenProcess(uint desiredAccess, bool inheritHandle, uint processId);

    [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern bool QueryFullProcessImageName(IntPtr process, uint flags, StringBuilder exeName, ref uint size);

    [DllImport("kernel32.dll", SetLastError = true)]
    private static extern bool CloseHandle(IntPtr handle);

    public string? TryGetExecutablePath(uint processId)
    {
        // OpenProcess fails for an exited process and for one Windows will not let us query.
        var handle = OpenProcess(ProcessQueryLimitedInformation, false, processId);
        if (handle == IntPtr.Zero)
        {
            return null;
        }

        try
        {
            var buffer = new StringBuilder(MaxPathLength);
            var size = (uint)buffer.Capacity;
            return QueryFullProcessImageName(handle, 0, buffer, ref size)
                ? buffer.ToString(0, (int)size)
                : null;
        }
        finally
        {
            CloseHandle(handle);
        }
    }
}
