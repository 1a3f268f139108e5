/*
 * Loads family overview snapshots per OverviewSnapshotKey, letting concurrent callers share one
 * underlying load and keeping successful results for a role-dependent time to live. Two
 * dictionaries hold in-flight loads and cached results, and both are guarded by one lock. Each
 * load has its own cancellation source, so a caller cancelling only stops its own wait.
 * Invalidation marks matching loads, removes them from both dictionaries and cancels them outside
 * the lock, and a marked load is never written back into the cache. A background continuation
 * removes finished loads and disposes their cancellation sources. Telemetry failures are
 * swallowed.
 */
using AlriTra.Core.Contracts.Services.V2;
using AlriTra.Core.Helpers;
using AlriTra.Core.Services.DTO.V2.Overview;
using ApplicationInsights.Core.Interfaces;

namespace AlriTra.Core.Services.V2;

/// <summary>
/// Shares overlapping loads, caches fresh results, and evicts families after invalidation
/// without letting an old request repopulate the cache.
/// </summary>
public sealed class OverviewSnapshotCoordinator : IOverviewSnapshotCoordinator, IDisposable
{
    private readonly IOverviewServiceV2 _overviewService;
    private readonly ILoggerService? _logger;
    private readonly object _gate = new();
    private readonly Dictionary<OverviewSnapshotKey, InFlightRequest> _requests =
        new(OverviewSnapshotKeyComparer.Instance);
    private readonly Dictionary<OverviewSnapshotKey, CachedOverview> _successful =
        new(OverviewSnapshotKeyComparer.Instance);
    private bool _disposed;

    public OverviewSnapshotCoordinator(
        IOverviewServiceV2 overviewService,
        ILoggerService? logger = null)
    {
        _overviewService = overviewService;
        _logger = logger;
    }

    public Task<OverviewResponseDTO> GetOverviewAsync(
        OverviewSnapshotKey key,
        CancellationToken cancellationToken = default)
        => GetOverviewCoreAsync(key, bypassSuccessfulCache: false, cancellationToken);

    public Task<OverviewResponseDTO> RefreshOverviewAsync(
        OverviewSnapshotKey key,
        CancellationToken cancellationToken = default)
        => GetOverviewCoreAsync(key, bypassSuccessfulCache: true, cancellationToken);

    private Task<OverviewResponseDTO> GetOverviewCoreAsync(
        OverviewSnapshotKey key,
        bool bypassSuccessfulCache,
        CancellationToken cancellationToken)
    {
        // Fails fast on an already cancelled token before taking the lock or starting any work.
        cancellationToken.ThrowIfCancellationRequested();

        InFlightRequest request;
        string disposition = "Owner";

        lock (_gate)
        {
            ObjectDisposedException.ThrowIf(_disposed, this);

            // Refresh discards the cached entry; a plain get returns it only while its age is
            // below the role's TTL. A role of "child" in any case gets ChildOverview, and every
            // other role gets ParentOverview.
            if (bypassSuccessfulCache)
            {
                _successful.Remove(key);
            }
            else if (_successful.TryGetValue(key, out var cached)
                     && DateTimeOffset.UtcNow - cached.CachedAt <
                     ResolveSuccessfulSnapshotTtl(key.Role))
            {
                // Cache hits return here without going through ObserveAsync, so they produce no
                // telemetry.
                return Task.FromResult(cached.Dto);
            }

            // A plain get joins any entry still in the dictionary, including one that has finished
            // but has not yet been removed. A refresh joins only a load that is still running, so
            // it never reuses a completed result.
            if (_requests.TryGetValue(key, out request!)
                && (!bypassSuccessfulCache || !request.Task.IsCompleted))
            {
                disposition = "Joined";
            }
            else
            {
                // Drops any finished entry still present so that Add cannot hit a duplicate key.
                _requests.Remove(key);
                // This source is not linked to the caller's token, so one caller cancelling cannot
                // abort a load other callers share.
                var cancellation = new CancellationTokenSource();
                request = new InFlightRequest(
                    _overviewService.GetOverviewAsync(
                        string.IsNullOrEmpty(key.SelectedChildUserId) ? null : key.SelectedChildUserId,
                        cancellation.Token),
                    cancellation);
                _requests.Add(key, request);
                // Started while the lock is held and after Add, so the cleanup always finds its
                // own entry or a newer one.
                _ = RemoveWhenCompleteAsync(key, request);
            }
        }

        return ObserveAsync(request, key, disposition, cancellationToken);
    }

    private async Task<OverviewResponseDTO> ObserveAsync(
        InFlightRequest request,
        OverviewSnapshotKey key,
        string disposition,
        CancellationToken cancellationToken)
    {
        var roleClass = ToRoleClass(key.Role);
        LogRequestTelemetry(roleClass, disposition);
        try
        {
            // WaitAsync stops only this caller's wait; the shared task keeps running. Every
            // awaiting caller, the owner and each joiner, records the response, and the last one
            // sets the cache timestamp.
            var response = await request.Task.WaitAsync(cancellationToken);
            RememberSuccessful(key, request, response);
            LogOutcomeTelemetry(roleClass, disposition, "Success");
            LogModuleStatusTelemetry(roleClass, response);
            return response;
        }
        catch (OperationCanceledException)
        {
            LogOutcomeTelemetry(roleClass, disposition, "Cancelled");
            throw;
        }
        catch
        {
            LogOutcomeTelemetry(roleClass, disposition, "Failed");
            throw;
        }
    }

    private void LogModuleStatusTelemetry(string roleClass, OverviewResponseDTO response)
    {
        try
        {
            var values = new Dictionary<string, string> { ["RoleClass"] = roleClass };
            // A parent section takes precedence over a child section; a response with neither logs
            // no event.
            if (response.Parent is { } parent)
            {
                values["ChildrenStatus"] = NormalizeModuleStatus(parent.Children.Status);
                values["TimeRequestsStatus"] = NormalizeModuleStatus(
                    parent.PendingTimeExtensionRequests.Status);
                values["QuestApprovalsStatus"] = NormalizeModuleStatus(
                    parent.PendingQuestApprovals.Status);
                values["TimeBankPausesStatus"] = NormalizeModuleStatus(
                    parent.TimeBankPauses.Status);
                values["FamilyIndicatorsStatus"] = NormalizeModuleStatus(
                    parent.FamilyIndicators.Status);
                values["WeeklyUsageStatus"] = NormalizeModuleStatus(
                    parent.SelectedChildWeeklyUsage.Status);
            }
            else if (response.Child is { } child)
            {
                values["TodayUsageStatus"] = NormalizeModuleStatus(child.TodayUsage.Status);
                values["WeeklyUsageStatus"] = NormalizeModuleStatus(child.WeeklyUsage.Status);
                values["ChoresStatus"] = NormalizeModuleStatus(child.Chores.Status);
                values["TimeRequestsStatus"] = NormalizeModuleStatus(
                    child.TimeExtensionRequests.Status);
            }
            else
            {
                return;
            }

            _logger?.LogEvent("OverviewModulesCompleted", values);
        }
        catch
        {
            // Telemetry must never turn a successfully loaded page into a visible failure.
        }
    }

    /// <summary>
    /// Trims and ignores case, so " TimedOut " maps to TimedOut, while whitespace-only or null maps
    /// to Missing.
    /// </summary>
    private static string NormalizeModuleStatus(string? status)
        => status?.Trim().ToLowerInvariant() switch
        {
            "available" => "Available",
            "disabled" => "Disabled",
            "failed" => "Failed",
            "timedout" => "TimedOut",
            "" or null => "Missing",
            _ => "Unknown",
        };

    private void LogRequestTelemetry(string roleClass, string disposition)
    {
        try
        {
            _logger?.LogEvent("OverviewAggregateRequest", new Dictionary<string, string>
            {
                ["RoleClass"] = roleClass,
                ["Disposition"] = disposition,
            });
            // Owner counts as a real backend load and Joined counts as a deduplicated one.
            if (disposition == "Owner")
                _logger?.LogMetric("OverviewAggregate.UnderlyingRequestCount", 1);
            else
                _logger?.LogMetric("OverviewAggregate.DedupJoinCount", 1);
        }
        catch
        {
            // Telemetry must never turn a successfully loaded page into a visible failure.
        }
    }

    private void LogOutcomeTelemetry(string roleClass, string disposition, string outcome)
    {
        try
        {
            _logger?.LogEvent("OverviewAggregateRequestCompleted", new Dictionary<string, string>
            {
                ["RoleClass"] = roleClass,
                ["Disposition"] = disposition,
                ["Outcome"] = outcome,
            });
        }
        catch
        {
            // Telemetry must never turn a successfully loaded page into a visible failure.
        }
    }

    /// <summary>
    /// Parent and FamilyAdmin in any case both map to ParentAdmin; unrecognised roles map to None.
    /// </summary>
    private static string ToRoleClass(string role)
        => role.ToUpperInvariant() switch
        {
            "PARENT" or "FAMILYADMIN" => "ParentAdmin",
            "CHILD" => "Child",
            _ => "None",
        };

    /// <summary>
    /// Takes the account and family ids from keys built by OverviewSnapshotKey.Create, then matches
    /// them case-insensitively against both dictionaries.
    /// </summary>
    public void InvalidateFamily(string accountUserId, string familyId)
    {
        var account = OverviewSnapshotKey
            .Create(accountUserId, null, null, null)
            .AccountUserId;
        var family = OverviewSnapshotKey.Create(null, familyId, null, null).FamilyId;

        List<InFlightRequest> cancelled;
        lock (_gate)
        {
            cancelled = _requests
                .Where(pair => MatchesFamily(pair.Key, account, family))
                .Select(pair => pair.Value)
                .ToList();
            // Marks loads before removing them, under the same lock that RememberSuccessful takes,
            // so a load that finishes later cannot put its result back into the cache.
            foreach (var request in cancelled)
                request.MarkInvalidated();
            foreach (var key in _requests
                         .Where(pair => MatchesFamily(pair.Key, account, family))
                         .Select(pair => pair.Key)
                         .ToList())
                _requests.Remove(key);
            foreach (var key in _successful
                         .Where(pair => MatchesFamily(pair.Key, account, family))
                         .Select(pair => pair.Key)
                         .ToList())
                _successful.Remove(key);
        }

        // Cancellation runs outside the lock, so continuations triggered by Cancel never run while
        // the lock is held.
        CancelAndDispose(cancelled);
    }

    public void InvalidateAll()
    {
        List<InFlightRequest> cancelled;
        lock (_gate)
        {
            cancelled = _requests.Values.ToList();
            foreach (var request in cancelled)
                request.MarkInvalidated();
            _requests.Clear();
            _successful.Clear();
        }

        CancelAndDispose(cancelled);
    }

    /// <summary>
    /// Sets the flag once under the lock, which makes repeated calls harmless. Later gets throw
    /// ObjectDisposedException, and RememberSuccessful stops caching.
    /// </summary>
    public void Dispose()
    {
        lock (_gate)
        {
            if (_disposed) return;
            _disposed = true;
        }

        InvalidateAll();
    }

    private async Task RemoveWhenCompleteAsync(OverviewSnapshotKey key, InFlightRequest request)
    {
        // Swallows the load's exception so a failed load is still observed and cleaned up.
        try { await request.Task.ConfigureAwait(false); }
        catch { }
        finally
        {
            lock (_gate)
            {
                // The reference check keeps a newer load stored under the same key from being
                // removed by an older load's cleanup.
                if (_requests.TryGetValue(key, out var current) && ReferenceEquals(current, request))
                    _requests.Remove(key);
            }

            // The cancellation source is disposed only after its task has finished.
            request.Dispose();
        }
    }

    private void RememberSuccessful(
        OverviewSnapshotKey key,
        InFlightRequest request,
        OverviewResponseDTO response)
    {
        lock (_gate)
        {
            // Both checks happen under the lock, so no result is stored once invalidation or
            // disposal has marked the load.
            if (!_disposed && !request.IsInvalidated)
                _successful[key] = new CachedOverview(response, DateTimeOffset.UtcNow);
        }
    }

    /// <summary>
    /// Both the account and the family must match.
    /// </summary>
    private static bool MatchesFamily(OverviewSnapshotKey key, string account, string family)
        => string.Equals(key.AccountUserId, account, StringComparison.OrdinalIgnoreCase)
            && string.Equals(key.FamilyId, family, StringComparison.OrdinalIgnoreCase);

    internal static TimeSpan ResolveSuccessfulSnapshotTtl(string role)
        => string.Equals(role, "CHILD", StringComparison.OrdinalIgnoreCase)
            ? PageFreshnessPolicy.ChildOverview
            : PageFreshnessPolicy.ParentOverview;

    /// <summary>
    /// Only cancels; each source is disposed later by RemoveWhenCompleteAsync.
    /// </summary>
    private static void CancelAndDispose(IEnumerable<InFlightRequest> requests)
    {
        foreach (var request in requests)
            request.Cancel();
    }

    /// <summary>
    /// CachedAt is the UTC time the response was stored, used as the start of the TTL age check.
    /// </summary>
    private readonly record struct CachedOverview(
        OverviewResponseDTO Dto,
        DateTimeOffset CachedAt);

    /// <summary>
    /// Ties a shared load's task to its cancellation source and an invalidated flag. The flag is
    /// set and read only while the coordinator's lock is held.
    /// </summary>
    private sealed class InFlightRequest : IDisposable
    {
        private readonly CancellationTokenSource _cancellation;
        private bool _invalidated;

        public InFlightRequest(
            Task<OverviewResponseDTO> task,
            CancellationTokenSource cancellation)
        {
            Task = task;
            _cancellation = cancellation;
        }

        public Task<OverviewResponseDTO> Task { get; }

        public bool IsInvalidated => _invalidated;

        public void MarkInvalidated() => _invalidated = true;

        public void Cancel()
        {
            // The source may already have been disposed by RemoveWhenCompleteAsync when the load
            // finished first, so ObjectDisposedException is ignored.
            try { _cancellation.Cancel(); }
            catch (ObjectDisposedException) { }
        }

        public void Dispose() => _cancellation.Dispose();
    }
}
