namespace AlriTra.Core.Services.Watchdog;

/// <summary>
/// Per-session state captured at one WTS enumeration pass, kept as plain data so the decision code
/// (<see cref="WatchdogDecisionEngine.GetProcessesToLaunch"/>,
/// <see cref="SessionLogoffDecisionEngine.SelectSessionToLogoff"/>) can work without WTS plumbing.
/// </summary>
public readonly record struct SessionSnapshot(
    int SessionId,
    string UserName,
    bool IsActive,
    DateTime? LogonTimeUtc);

/// <summary>
/// Pure selector for "which WTS session should receive a logoff right now?".
///
/// Inputs are plain data (a snapshot of sessions, the target user, an injected clock); the output is
/// either a session id or <c>null</c>. No interop, no IO, no wall-clock reads.
/// </summary>
public static class SessionLogoffDecisionEngine
{
    /// <summary>
    /// Picks the WTS session id the watchdog should log off, or <c>null</c> if none should be touched
    /// this pass.
    ///
    /// Filters applied in order:
    /// <list type="number">
    /// <item>Enforcement must be active and the target user must be configured.</item>
    /// <item>If a <paramref name="countdownPeriod"/> is supplied along with an
    /// <paramref name="activatedAtUtc"/>, <c>null</c> is returned while the countdown is still
    /// running.</item>
    /// <item>Sessions whose user name doesn't match the target (case-insensitive) are skipped.</item>
    /// <item>Sessions logged on after <paramref name="skipSessionsLoggedOnAfterUtc"/> are skipped.</item>
    /// <item>Sessions without a known logon time, and sessions that recently authenticated
    /// (age &lt; <paramref name="logonGracePeriod"/>), are skipped.</item>
    /// <item>Among the remaining candidates: an exact match on
    /// <paramref name="preferredSessionId"/> wins; otherwise the first candidate encountered is
    /// returned. <paramref name="preferredSessionId"/> &lt;= 0 disables preference.</item>
    /// </list>
    /// </summary>
    /// <param name="isEnforcementActive">Master toggle from session settings.</param>
    /// <param name="targetUserName">Configured user the watchdog is enforcing against; null/empty disables enforcement.</param>
    /// <param name="sessions">Current WTS snapshot, queried by the caller this pass.</param>
    /// <param name="utcNow">Wall-clock "now" — injected rather than read internally so tests are deterministic.</param>
    /// <param name="logonGracePeriod">Recency window — sessions logged on within this period of <paramref name="utcNow"/> are left alone.</param>
    /// <param name="preferredSessionId">Optional id to prefer over any other candidate (<c>-1</c> for "no preference").</param>
    /// <param name="activatedAtUtc">When enforcement was flipped on; used together with <paramref name="countdownPeriod"/>.</param>
    /// <param name="countdownPeriod">End-of-session countdown duration that must elapse before any session is logged off.</param>
    /// <param name="sessionFirstSeenUtc">
    /// Per-session first-seen timestamp — used as a fallback logon time when WTS doesn't report one.
    /// </param>
    /// <param name="skipSessionsLoggedOnAfterUtc">
    /// When set, candidates whose LogonTimeUtc is after this timestamp are ignored.
    /// </param>
    public static int? SelectSessionToLogoff(
        bool isEnforcementActive,
        string? targetUserName,
        IEnumerable<SessionSnapshot> sessions,
        DateTime utcNow,
        TimeSpan logonGracePeriod,
        int preferredSessionId = -1,
        DateTime? activatedAtUtc = null,
        TimeSpan? countdownPeriod = null,
        IReadOnlyDictionary<int, DateTime>? sessionFirstSeenUtc = null,
        DateTime? skipSessionsLoggedOnAfterUtc = null)
    {
        if (!isEnforcementActive || string.IsNullOrWhiteSpace(targetUserName)) return null;
        if (countdownPeriod.HasValue && activatedAtUtc.HasValue)
        {
            // An activation time in the future is clamped to now, so the countdown starts no later
            // than the present and cannot be pushed further out.
            var clampedActivated = activatedAtUtc.Value > utcNow ? utcNow : activatedAtUtc.Value;
            // Example: activated 10:00, countdown 5 minutes, now 10:03 gives null; from 10:05 on,
            // sessions become eligible.
            if (utcNow - clampedActivated < countdownPeriod.Value) return null;
        }

        int? firstCandidate = null;
        foreach (var s in sessions)
        {
            if (!string.Equals(s.UserName, targetUserName, StringComparison.OrdinalIgnoreCase)) continue;

            // The cutoff only applies when WTS reports a logon time; a session with no reported
            // time is not skipped here, even if its first-seen time is later.
            if (skipSessionsLoggedOnAfterUtc is { } cutoff && s.LogonTimeUtc is { } logonAt2 && logonAt2 > cutoff)
                continue;

            // Logon-time recency: WTS primarily reports LogonTimeUtc. If it's missing, fall back to the
            // watchdog's own first-seen timestamp. A session with no known time at all is left alone.
            var logonAt = s.LogonTimeUtc;
            if (logonAt is null && sessionFirstSeenUtc is not null &&
                sessionFirstSeenUtc.TryGetValue(s.SessionId, out var firstSeen))
            {
                logonAt = firstSeen;
            }
            // Example: grace 2 minutes, logon 10:00, now 10:01 skips the session; at 10:02 it
            // becomes a candidate.
            if (!logonAt.HasValue || (utcNow - logonAt.Value) < logonGracePeriod) continue;

            // A preferred match returns at once; sessions before it that passed the filters only
            // count if no preferred match exists.
            if (preferredSessionId > 0 && s.SessionId == preferredSessionId) return s.SessionId;
            // The fallback keeps the first eligible session in enumeration order, so the order of
            // sessions decides which one is logged off.
            firstCandidate ??= s.SessionId;
        }
        return firstCandidate;
    }
}

/// <summary>
/// Pure decision functions used by the watchdog service; side-effecting code in the watchdog calls
/// into these and acts on the result.
/// </summary>
public static class WatchdogDecisionEngine
{
    /// <summary>
    /// Returns the subset of <paramref name="requiredProcessNames"/> that are NOT currently in
    /// <paramref name="runningProcessNamesInSession"/>. Case-insensitive, and preserves the input
    /// ordering of required names.
    /// </summary>
    public static IReadOnlyList<string> GetProcessesToLaunch(
        IEnumerable<string> requiredProcessNames,
        IEnumerable<string> runningProcessNamesInSession)
    {
        // Duplicates in the running list collapse here; duplicates in the required list are kept
        // and appear twice in the result.
        var running = new HashSet<string>(runningProcessNamesInSession, StringComparer.OrdinalIgnoreCase);
        return requiredProcessNames.Where(name => !running.Contains(name)).ToList();
    }
}
