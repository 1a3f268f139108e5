using System.Diagnostics;

namespace AlriTra.Service.Services;

public static class SessionProcessQuery
{
    /// <summary>
    /// Every distinct process name currently alive in the given Windows session, in enumeration order.
    /// </summary>
    /// <remarks>
    /// Failures here (process already exited between enumeration and the session lookup, or an access-denied
    /// when querying a protected system process) are not distinguishable from just "not running", so the
    /// individual process is silently skipped.
    /// </remarks>
    public static IReadOnlyList<string> GetProcessNamesInSession(int sessionId)
    {
        // A process can exit between GetProcesses and reading its properties; IsInSession absorbs
        // that by returning false.
        return Process.GetProcesses()
            .Where(p => IsInSession(p, sessionId))
            .Select(p => p.ProcessName)
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToList();
    }

    /// <summary>
    /// Like <see cref="GetProcessNamesInSession"/>, but only counts processes that are actually running — a process
    /// with every thread in <see cref="ThreadState.Wait"/>/<see cref="ThreadWaitReason.Suspended"/> is excluded.
    /// </summary>
    public static IReadOnlyList<string> GetLiveProcessNamesInSession(int sessionId)
    {
        return Process.GetProcesses()
            .Where(p => IsInSession(p, sessionId) && !IsFullySuspended(p))
            .Select(p => p.ProcessName)
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToList();
    }

    private static bool IsInSession(Process process, int sessionId)
    {
        try
        {
            return process.SessionId == sessionId;
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Any doubt yields false, so a process is only excluded when every readable thread is provably
    /// suspended.
    /// </summary>
    internal static bool IsFullySuspended(Process process)
    {
        try
        {
            var threads = process.Threads;

            // A process with no visible threads is counted as running rather than suspended.
            if (threads.Count == 0)
            {
                return false;
            }

            foreach (ProcessThread thread in threads)
            {
                // Threads can exit during enumeration; reading state on a gone thread throws, and
                // that is treated as not suspended.
                try
                {
                    // WaitReason is only meaningful when the state is Wait, so the state check
                    // must come first.
                    if (thread.ThreadState != System.Diagnostics.ThreadState.Wait || thread.WaitReason != ThreadWaitReason.Suspended)
                    {
                        return false;
                    }
                }
                catch
                {
                    return false;
                }
            }

            return true;
        }
        catch
        {
            return false;
        }
    }
}
