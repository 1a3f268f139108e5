/*
 * Lets only the first caller within two minutes claim a notification for the same family, rule
 * title and message, so duplicates are suppressed. Claims live in a dictionary guarded by _gate,
 * and stale claims are pruned on each call.
 */
using AlriTra.Core.Contracts.Services;

namespace AlriTra.Services;

public sealed class ScheduledInterruptionNotificationCoordinator : IScheduledInterruptionNotificationCoordinator
{
    private static readonly TimeSpan ClaimWindow = TimeSpan.FromMinutes(2);

    private readonly object _gate = new();
    private readonly Dictionary<string, DateTime> _claimsByKey = new(StringComparer.Ordinal);

    public bool TryClaimNotification(string familyId, string ruleTitle, string message, DateTime nowUtc)
    {
        string key = $"{familyId}|{ruleTitle}|{message}";
        lock (_gate)
        {
            PruneExpired(nowUtc);

            if (_claimsByKey.TryGetValue(key, out DateTime claimedAtUtc) && IsWithinClaimWindow(claimedAtUtc, nowUtc))
            {
                return false;
            }

            _claimsByKey[key] = nowUtc;
            return true;
        }
    }

    private static bool IsWithinClaimWindow(DateTime claimedAtUtc, DateTime nowUtc)
    {
        TimeSpan elapsed = nowUtc - claimedAtUtc;
        // A claim at 10:00:00 blocks repeats through 10:01:59; at 10:02:00 the elapsed time equals
        // the window and a new claim succeeds. A negative elapsed time also counts as outside the
        // window.
        return elapsed >= TimeSpan.Zero && elapsed < ClaimWindow;
    }

    private void PruneExpired(DateTime nowUtc)
    {
        if (_claimsByKey.Count == 0)
        {
            return;
        }

        List<string>? expiredKeys = null;
        foreach (KeyValuePair<string, DateTime> kvp in _claimsByKey)
        {
            if (!IsWithinClaimWindow(kvp.Value, nowUtc))
            {
                expiredKeys ??= new List<string>();
                expiredKeys.Add(kvp.Key);
            }
        }

        if (expiredKeys is null)
        {
            return;
        }

        foreach (string key in expiredKeys)
        {
            _claimsByKey.Remove(key);
        }
    }
}
