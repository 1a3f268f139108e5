using System;
using System.Threading.Tasks;

using AlriTra.Core.Models.Usage.OwningDay;

namespace AlriTra.Services;

/// <summary>
/// Reuses the newest successful server decision while immediately answering
/// with the offline decision when no applicable server decision is cached.
/// Callers never wait on the refresh request to complete, which keeps local
/// enforcement responsive.
/// </summary>
internal sealed class OwningDayDecisionCoordinator
{
    /// <summary>
    /// Guards the scope, cached server decision and pending refresh; the offline evaluation and
    /// callbacks run outside it.
    /// </summary>
    private readonly object _sync = new();
    private OvernightEnforcementResult _serverDecision = new();
    private string _scope = string.Empty;
    private Task<OvernightEnforcementResult>? _refreshInProgress;

    public OvernightEnforcementResult GetDecision(
        string userId,
        string familyId,
        Func<OvernightEnforcementResult> evaluateOffline,
        Func<Task<OvernightEnforcementResult>> refreshAsync,
        Action onRefreshed)
    {
        // A newline separator keeps pairs distinct, e.g. "ab"+"c" and "a"+"bc" give different
        // scopes.
        var scope = userId + "\n" + familyId;

        // The offline decision is evaluated before taking the lock; the lock only
        // protects the cached server decision and the pending refresh.
        var offlineDecision = evaluateOffline();

        lock (_sync)
        {
            // A different user or family drops the cached decision and forgets any pending refresh
            // so its result is discarded.
            if (!string.Equals(_scope, scope, StringComparison.Ordinal))
            {
                _scope = scope;
                _serverDecision = new OvernightEnforcementResult();
                _refreshInProgress = null;
            }

            if (_refreshInProgress is null)
            {
                // refreshAsync is invoked while holding the lock, so it must not call back into
                // this coordinator synchronously.
                var refresh = refreshAsync();
                if (refresh.IsCompletedSuccessfully)
                {
                    // An already completed refresh is applied at once and needs no callback.
                    _serverDecision = refresh.Result;
                }
                else
                {
                    _refreshInProgress = refresh;
                    // The caller does not wait; the offline decision is returned now and
                    // onRefreshed signals a newer one.
                    _ = CompleteRefreshAsync(scope, refresh, onRefreshed);
                }
            }

            // The server decision wins only when it applies; otherwise the offline decision is
            // used.
            return _serverDecision.Applies ? _serverDecision : offlineDecision;
        }
    }

    public void Reset()
    {
        lock (_sync)
        {
            _scope = string.Empty;
            _serverDecision = new OvernightEnforcementResult();
            _refreshInProgress = null;
        }
    }

    private async Task CompleteRefreshAsync(string scope, Task<OvernightEnforcementResult> refresh, Action onRefreshed)
    {
        var shouldNotify = false;
        try
        {
            var result = await refresh;
            lock (_sync)
            {
                // A result is kept only if the scope is unchanged and no Reset or scope switch
                // replaced this refresh.
                if (string.Equals(_scope, scope, StringComparison.Ordinal) && ReferenceEquals(_refreshInProgress, refresh))
                {
                    _serverDecision = result;
                    shouldNotify = true;
                }
            }

            if (shouldNotify)
            {
                // Called outside the lock so the callback may call GetDecision without
                // deadlocking.
                onRefreshed();
            }
        }
        catch
        {
            // Failed background refreshes leave the previous successful result
            // in place and retain the offline decision.
        }
        finally
        {
            lock (_sync)
            {
                // Clears only its own entry, so a newer refresh started after a scope change is
                // not lost.
                if (ReferenceEquals(_refreshInProgress, refresh))
                {
                    _refreshInProgress = null;
                }
            }
        }
    }
}
