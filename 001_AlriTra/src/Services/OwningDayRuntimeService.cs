/*
 * Keeps a child's offline screen-time limit snapshot current while the app runs. A timer fires
 * every 15 minutes, and a refresh also runs whenever connectivity comes back. Each refresh first
 * uploads usage: it queues exact screen intervals from the local ledger when the stored state says
 * the backend supports them, and otherwise calls the usage sync service. It then syncs sessions
 * and asks the refresh service for a new snapshot only once no pending session remains for the
 * family. A successful refresh merges rules and time zone into the interruption cache and
 * invalidates overnight server decisions, while a single-entry semaphore drops overlapping
 * refreshes.
 */
using AlriTra.Contracts.Services;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Contracts.Session;
using ApplicationInsights.Core.Interfaces;
using System.Collections.Generic;

namespace AlriTra.Services;

public sealed class OwningDayRuntimeService : IDisposable
{
    private readonly ICurrentUserService _currentUserService;
    private readonly IUsageSyncService _usageSyncService;
    private readonly ISessionSyncService _sessionSyncService;
    private readonly IPendingSessionStore _pendingSessionStore;
    private readonly IOfflineOwningDayRefreshService _refreshService;
    private readonly IOfflineOwningDayStore _store;
    private readonly IScheduledInterruptionRuntimeCache? _scheduledInterruptionRuntimeCache;
    private readonly IOvernightEnforcementService _overnightEnforcementService;
    private readonly ITrustedTimeProvider _trustedTimeProvider;
    private readonly IConnectivityMonitor _connectivityMonitor;
    private readonly IAppNotificationService _notificationService;
    private readonly ILoggerService _logger;
    /// <summary>
    /// Held for a whole refresh. Because it is taken with WaitAsync(0), a second caller returns at
    /// once instead of queueing, so a timer tick during a reconnect refresh is dropped, not
    /// delayed.
    /// </summary>
    private readonly SemaphoreSlim _refreshGate = new(1, 1);
    // Ledger entries already handed to session sync; only touched while _refreshGate is held.
    private readonly HashSet<(string UserId, string FamilyId, long Sequence)> _enqueuedLedgerSequences = new();
    private Timer? _timer;
    /// <summary>
    /// Makes Start idempotent and turns Dispose into a no-op when Start was never called.
    /// </summary>
    private bool _started;

    private static readonly TimeSpan RefreshInterval = TimeSpan.FromMinutes(15);
    /// <summary>
    /// Number of upload-then-refresh rounds per call. Each round reloads the store and recomputes
    /// the watermark; if every round's RefreshAsync returns false, only the no-snapshot warning is
    /// checked.
    /// </summary>
    private const int MaxConcurrentUsageRefreshAttempts = 3;

    public OwningDayRuntimeService(
        ICurrentUserService currentUserService,
        IUsageSyncService usageSyncService,
        ISessionSyncService sessionSyncService,
        IPendingSessionStore pendingSessionStore,
        IOfflineOwningDayRefreshService refreshService,
        IOfflineOwningDayStore store,
        IOvernightEnforcementService overnightEnforcementService,
        ITrustedTimeProvider trustedTimeProvider,
        IConnectivityMonitor connectivityMonitor,
        IAppNotificationService notificationService,
        ILoggerService logger,
        IScheduledInterruptionRuntimeCache? scheduledInterruptionRuntimeCache = null)
    {
        _currentUserService = currentUserService;
        _usageSyncService = usageSyncService;
        _sessionSyncService = sessionSyncService;
        _pendingSessionStore = pendingSessionStore;
        _refreshService = refreshService;
        _store = store;
        _scheduledInterruptionRuntimeCache = scheduledInterruptionRuntimeCache;
        _overnightEnforcementService = overnightEnforcementService;
        _trustedTimeProvider = trustedTimeProvider;
        _connectivityMonitor = connectivityMonitor;
        _notificationService = notificationService;
        _logger = logger;
    }

    public void Start()
    {
        if (_started) return;
        _started = true;
        _connectivityMonitor.ConnectivityChanged += OnConnectivityChanged;
        // Zero due time queues the first refresh on a thread-pool thread immediately, then every
        // RefreshInterval. The returned task is discarded, and the instance travels in state so
        // the lambda can stay static.
        _timer = new Timer(
            static state => _ = ((OwningDayRuntimeService)state!).RefreshNowAsync(false),
            this,
            TimeSpan.Zero,
            RefreshInterval);
    }

    /// <summary>
    /// Runs only for a child user with both ids resolved. When offline it only checks the warning.
    /// forceDeferredRetries goes straight to SyncSessions: the timer passes false and a reconnect
    /// passes true.
    /// </summary>
    public async Task RefreshNowAsync(bool forceDeferredRetries)
    {
        if (!TryGetScope(out var userId, out var familyId)) return;
        if (!_connectivityMonitor.IsOnline)
        {
            WarnIfSnapshotNeverLoaded(userId, familyId);
            return;
        }
        // If another refresh holds the gate, this call does nothing, so a completed task does not
        // mean a refresh happened.
        if (!await _refreshGate.WaitAsync(0)) return;

        try
        {
            for (var attempt = 0; attempt < MaxConcurrentUsageRefreshAttempts; attempt++)
            {
                var existing = _store.Load(userId, familyId);
                // Highest ledger sequence, else the acknowledged sequence, else 0 with no stored
                // state. For example, sequences 4, 7 and 9 give 9, and an empty ledger with
                // AcknowledgedThroughSequence 12 gives 12.
                var watermark = existing?.Ledger.Count > 0
                    ? existing.Ledger.Max(entry => entry.Sequence)
                    : existing?.AcknowledgedThroughSequence ?? 0;

                // Missing state, or a flag that is not true, falls back to the whole-usage sync
                // path.
                if (existing?.BackendSupportsOwningDay == true)
                    EnqueueExactScreenIntervals(userId, familyId, existing.Ledger, watermark);
                else
                    await _usageSyncService.SyncUsageToDatabase();
                // Runs on both paths, so intervals queued just above are uploaded in this same
                // round.
                await _sessionSyncService.SyncSessions(forceDeferredRetries);

                var hasPendingRemoteUsage = _pendingSessionStore.LoadForUser(userId)
                    .Any(entry => string.Equals(entry.FamilyId, familyId, StringComparison.Ordinal));
                // A pending session left for this family means the upload is incomplete, so no
                // snapshot is requested and no further attempt is made; a later tick or reconnect
                // retries.
                if (hasPendingRemoteUsage)
                {
                    WarnIfSnapshotNeverLoaded(userId, familyId);
                    return;
                }

                // On true, the cache merge reads the new state back from the store, and overnight
                // decisions are invalidated so they are re-evaluated against it.
                if (await _refreshService.RefreshAsync(userId, familyId, watermark))
                {
                    SyncScheduledInterruptionRuntimeCache(userId, familyId);
                    _overnightEnforcementService.InvalidateServerDecisions();
                    return;
                }
            }

            WarnIfSnapshotNeverLoaded(userId, familyId);
        }
        catch (Exception ex)
        {
            // Any exception ends all remaining attempts; the finally block still releases the
            // gate.
            _logger.LogException(ex);
            WarnIfSnapshotNeverLoaded(userId, familyId);
        }
        finally
        {
            _refreshGate.Release();
        }
    }

    /// <summary>
    /// Queues screen-time ledger entries at or below the watermark as sessions, deduplicated twice:
    /// by sequence against what this instance already handed over, and by start/end pair against
    /// completed sessions already pending for this family.
    /// </summary>
    private void EnqueueExactScreenIntervals(
        string userId,
        string familyId,
        IReadOnlyList<Core.Models.Usage.OwningDay.OfflineUsageLedgerEntry> ledger,
        long watermark)
    {
        // Open sessions without an EndTime are left out, and times are normalized to UTC so they
        // compare with the ledger's UTC times.
        var queuedIntervals = _pendingSessionStore.LoadForUser(userId)
            .Where(entry => string.Equals(entry.FamilyId, familyId, StringComparison.Ordinal))
            .Where(entry => entry.Session.EndTime.HasValue)
            .Select(entry => (AsUtc(entry.Session.StartTime), AsUtc(entry.Session.EndTime!.Value)))
            .ToHashSet();

        foreach (var entry in ledger.Where(candidate =>
            candidate.Sequence <= watermark &&
            candidate.LimitType == Core.Models.Usage.OwningDay.OwningDayLimitType.ScreenTime))
        {
            // The sequence is recorded before the interval check, so an entry that matches an
            // already-pending interval is still marked as handed over and never rechecked.
            if (!_enqueuedLedgerSequences.Add((userId, familyId, entry.Sequence))) continue;
            // Adding to the set also stops two ledger entries with identical start and end from
            // both being queued.
            if (!queuedIntervals.Add((entry.StartUtc, entry.EndUtc))) continue;
            _sessionSyncService.AddSession(Core.Contracts.Session.Session.Create(
                false,
                entry.EndUtc - entry.StartUtc,
                entry.StartUtc,
                entry.EndUtc));
        }
    }

    // A time of unspecified kind is already UTC, as session sync and the offline store read it.
    private static DateTime AsUtc(DateTime value) => value.Kind == DateTimeKind.Local ? value.ToUniversalTime() : value;

    /// <summary>
    /// Does nothing without a cache or stored state; otherwise it reads the just-refreshed state.
    /// </summary>
    private void SyncScheduledInterruptionRuntimeCache(string userId, string familyId)
    {
        if (_scheduledInterruptionRuntimeCache is null) return;

        var state = _store.Load(userId, familyId);
        if (state is null) return;

        _scheduledInterruptionRuntimeCache.MergeSnapshot(
            familyId,
            new ScheduledInterruptionRulesSnapshot(
                state.ScheduledInterruptionRules,
                state.RulesRefreshedAtUtc),
            new FamilyTimeZoneSnapshot(
                state.FamilyTimeZoneId,
                state.FamilyTimeZoneConfigured,
                state.TimeZoneRefreshedAtUtc));
    }

    /// <summary>
    /// Reacts only to going online: it invalidates overnight decisions first, then starts a refresh
    /// that forces deferred retries.
    /// </summary>
    private void OnConnectivityChanged(bool isOnline)
    {
        if (!isOnline) return;
        _overnightEnforcementService.InvalidateServerDecisions();
        _ = RefreshNowAsync(true);
    }

    /// <summary>
    /// Prefers the family-member user id and falls back to GetOId when that is blank. A non-child
    /// user or any exception returns false with both outputs empty.
    /// </summary>
    private bool TryGetScope(out string userId, out string familyId)
    {
        userId = string.Empty;
        familyId = string.Empty;
        try
        {
            if (!_currentUserService.IsChild()) return false;
            userId = _currentUserService.GetFamilyMemberUserId();
            if (string.IsNullOrWhiteSpace(userId)) userId = _currentUserService.GetOId();
            familyId = _currentUserService.GetFamilyId();
            return !string.IsNullOrWhiteSpace(userId) && !string.IsNullOrWhiteSpace(familyId);
        }
        catch
        {
            return false;
        }
    }

    private void WarnIfSnapshotNeverLoaded(string userId, string familyId)
    {
        // Returns early whenever stored state already has usage limits, whether or not that data
        // is stale.
        if (_store.Load(userId, familyId)?.UsageLimits is not null) return;
        var today = DateOnly.FromDateTime(_trustedTimeProvider.UtcNow);
        // The store is asked with the trusted UTC date, and the notification shows only when it
        // returns true.
        if (_store.TryMarkNoSnapshotWarning(userId, familyId, today))
        {
            _notificationService.ShowCustomNotification(
                "AlriTra could not verify limits while offline. Usage is allowed for now and will be checked again when the connection returns.");
        }
    }

    /// <summary>
    /// Undoes Start. Disposing the timer does not wait for a refresh that is already running.
    /// </summary>
    public void Dispose()
    {
        if (!_started) return;
        _started = false;
        _connectivityMonitor.ConnectivityChanged -= OnConnectivityChanged;
        _timer?.Dispose();
        _timer = null;
    }
}
