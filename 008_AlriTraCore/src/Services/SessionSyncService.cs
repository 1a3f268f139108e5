/*
 * Queues finished sessions in a durable pending store, keyed by the resolved user and family, and
 * uploads them in batches from a periodic timer or on demand. AddSession enqueues each session.
 * For tracked sessions that have an end time and a non-blank family, it also appends a game-time
 * interval to the optional offline owning-day store. SyncSessions runs one pass at a time: callers
 * that overlap get the running task, and a forced request that arrives during a non-forced pass
 * adds one forced pass after it. Each pass loads the current user's entries and, unless forced,
 * drops those still backing off. It then uploads them grouped by family: success removes entries,
 * failure increments their attempts, and entries that cannot be built are removed. Start, Stop and
 * Dispose share one lock and a generation counter, so callbacks from a detached timer do nothing.
 */
using ApplicationInsights.Core.Interfaces;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Contracts.Services.V2;
using AlriTra.Core.Contracts.Session;
using AlriTra.Core.Services.DTO.Usage.UsageV2;
using AlriTra.Core.Models.Usage.OwningDay;
using AlriTra.Tray.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace AlriTra.Core.Services
{
    /// <summary>
    /// Batched uploader with durable store. <see cref="Session"/> objects are persisted via
    /// <see cref="IPendingSessionStore"/> so they survive app restarts, and uploaded by a background
    /// timer with retries. Uploads are grouped by family.
    /// </summary>
    public class SessionSyncService : ISessionSyncService, IDisposable
    {
        internal const int FastRetryAttempts = 5;

        private readonly IUsageServiceV2 _usageService;
        private readonly ICommonDataService _commonDataService;
        private readonly ICurrentUserService _currentUserService;
        private readonly IPendingSessionStore _pendingSessionStore;
        private readonly ILoggerService _logger;
        private readonly IOfflineOwningDayStore? _offlineOwningDayStore;
        /// <summary>
        /// The public constructor supplies a factory whose timer first fires after 30 seconds and
        /// then every minute; the internal constructor accepts any factory.
        /// </summary>
        private readonly Func<TimerCallback, Timer> _timerFactory;
        private Timer? _timer;
        private readonly object _lockObject = new();
        private Task? _syncTask;
        private bool _disposed;
        /// <summary>
        /// Start increments this and each callback captures the value. Detaching increments it
        /// again, so callbacks already queued for an old timer see a mismatch and return without
        /// syncing.
        /// </summary>
        private int _timerGeneration;
        /// <summary>
        /// True while the running pass ignores retry backoff; a forced caller that joins a pass
        /// already flagged this way needs no follow-up pass.
        /// </summary>
        private bool _activeSyncIsForced;
        /// <summary>
        /// Set when a forced sync is requested while a non-forced pass is running; RunSyncGateAsync
        /// consumes it to run one forced pass afterwards.
        /// </summary>
        private bool _pendingForcedPass;

        public SessionSyncService(
            IUsageServiceV2 usageService,
            ICommonDataService commonDataService,
            ICurrentUserService currentUserService,
            IPendingSessionStore pendingSessionStore,
            ILoggerService logger,
            IOfflineOwningDayStore? offlineOwningDayStore = null)
            : this(
                usageService,
                commonDataService,
                currentUserService,
                pendingSessionStore,
                logger,
                static callback => new Timer(
                    callback,
                    null,
                    TimeSpan.FromSeconds(30),
                    TimeSpan.FromMinutes(1)),
                offlineOwningDayStore)
        {
        }

        internal SessionSyncService(
            IUsageServiceV2 usageService,
            ICommonDataService commonDataService,
            ICurrentUserService currentUserService,
            IPendingSessionStore pendingSessionStore,
            ILoggerService logger,
            Func<TimerCallback, Timer> timerFactory,
            IOfflineOwningDayStore? offlineOwningDayStore = null)
        {
            _usageService = usageService;
            _commonDataService = commonDataService;
            _currentUserService = currentUserService;
            _pendingSessionStore = pendingSessionStore;
            _logger = logger;
            _offlineOwningDayStore = offlineOwningDayStore;
            _timerFactory = timerFactory;
        }

        public void Start()
        {
            int generation;
            lock (_lockObject)
            {
                // Start is a no-op after Dispose or while a timer already exists, so repeated
                // calls never create a second timer.
                if (_disposed || _timer != null) return;
                generation = ++_timerGeneration;
                // The callback is async void, so nothing awaits it or sees its exceptions; the
                // try/catch is the only place errors from a tick are logged.
                _timer = _timerFactory(async void (_) =>
                {
                    try
                    {
                        lock (_lockObject)
                        {
                            // The check is made under the same lock that Dispose and
                            // DetachAndDisposeTimer use, so a stopped or disposed service cannot
                            // start a new pass from a stale tick.
                            if (_disposed || generation != _timerGeneration)
                            {
                                return;
                            }
                        }

                        // If a pass is already running this returns that task, so overlapping
                        // ticks join it instead of starting a second upload.
                        await SyncSessions();
                    }
                    catch (Exception ex)
                    {
                        _logger.LogException(ex);
                    }
                });
            }
        }

        /// <summary>
        /// Stops the timer and flushes any pending sessions.
        /// </summary>
        public void Stop()
        {
            // The timer is detached first so no further tick starts; the flush then runs in the
            // background and Stop returns without waiting for it.
            DetachAndDisposeTimer();
            if (_pendingSessionStore.Count > 0)
            {
                // Flush whatever we have so the parent sees the session ASAP.
                _ = Task.Run(SyncSessions);
            }
        }

        public void AddSession(Session session)
        {
            // A null session is ignored silently, unlike an empty user id, which is logged.
            if (session == null) return;

            // Attribute to the family member's userId when set; fall back to the signed-in oid otherwise.
            var userId = ResolveCurrentUserId();
            // Without a user id the session is dropped rather than queued, because both storage
            // and upload are keyed by user.
            if (string.IsNullOrEmpty(userId))
            {
                _logger.LogEvent("SessionSync_Enqueue_Skipped", new Dictionary<string, string>
                {
                    { "Reason", "EmptyUserId" }
                });
                return;
            }

            // A missing family id is stored as an empty string; the entry is still queued, but the
            // offline mirror below is skipped for a blank family.
            var familyId = _currentUserService.GetFamilyId() ?? string.Empty;
            _pendingSessionStore.Enqueue(new PendingSession(userId, familyId, session));

            // Offline mirror: finished tracked (game time) sessions are also recorded as local usage intervals.
            if (session.IsTracked && session.EndTime is { } endTime && !string.IsNullOrWhiteSpace(familyId))
            {
                try
                {
                    // The offline store is optional. A failure here is logged and does not undo
                    // the Enqueue above.
                    _offlineOwningDayStore?.AppendUsageInterval(
                        userId,
                        familyId,
                        OwningDayLimitType.GameTime,
                        NormalizeUtc(session.StartTime),
                        NormalizeUtc(endTime));
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                }
            }
        }

        /// <summary>
        /// Unspecified kinds are relabelled as UTC without shifting the clock value. For example,
        /// 10:00 Unspecified stays 10:00 UTC, while 10:00 Local at UTC+2 becomes 08:00 UTC.
        /// </summary>
        private static DateTime NormalizeUtc(DateTime value) => value.Kind switch
        {
            DateTimeKind.Utc => value,
            DateTimeKind.Local => value.ToUniversalTime(),
            _ => DateTime.SpecifyKind(value, DateTimeKind.Utc),
        };

        public Task SyncSessions() => SyncSessions(false);

        /// <summary>
        /// Single-flight gate: the decision to join or start a pass is made under the lock, so only
        /// one sync task is in flight at a time.
        /// </summary>
        public Task SyncSessions(bool forceDeferredRetries)
        {
            lock (_lockObject)
            {
                if (_syncTask is { IsCompleted: false })
                {
                    // A forced caller joining a non-forced pass sets the flag. The task it gets
                    // back is the gate task, which runs the forced pass before it completes, so
                    // awaiting it covers both passes.
                    if (forceDeferredRetries && !_activeSyncIsForced)
                    {
                        _pendingForcedPass = true;
                    }

                    return _syncTask;
                }

                // The forced state is recorded before the task starts, so a concurrent forced
                // caller decides correctly whether a follow-up is needed.
                _activeSyncIsForced = forceDeferredRetries;
                _syncTask = RunSyncGateAsync(forceDeferredRetries);
                return _syncTask;
            }
        }

        private async Task RunSyncGateAsync(bool forceDeferredRetries)
        {
            try
            {
                await SyncSessionsCoreAsync(forceDeferredRetries);

                bool shouldRunForcedPass;
                lock (_lockObject)
                {
                    // The flag is read and cleared under the lock, and the pass is marked forced.
                    // Forced requests made during the follow-up then join it instead of queuing
                    // yet another pass.
                    shouldRunForcedPass = _pendingForcedPass;
                    _pendingForcedPass = false;
                    if (shouldRunForcedPass)
                    {
                        _activeSyncIsForced = true;
                    }
                }

                if (shouldRunForcedPass)
                {
                    await SyncSessionsCoreAsync(true);
                }
            }
            finally
            {
                lock (_lockObject)
                {
                    // The forced flag is cleared even if a pass throws, so the next non-forced
                    // sync starts in a clean state.
                    _activeSyncIsForced = false;
                }
            }
        }

        /// <summary>
        /// Every exception is caught and logged here, so the gate task does not fault because of a
        /// failed pass.
        /// </summary>
        private async Task SyncSessionsCoreAsync(bool forceDeferredRetries)
        {
            try
            {
                // The user is resolved again at sync time, so only entries stored under the
                // currently resolved user are uploaded; other users' entries stay in the store.
                var userId = ResolveCurrentUserId();
                if (string.IsNullOrEmpty(userId))
                {
                    _logger.LogEvent("SessionSync_Skipped", new Dictionary<string, string>
                    {
                        { "Reason", "EmptyUserId" },
                        { "StoreCount", _pendingSessionStore.Count.ToString() }
                    });
                    return;
                }

                var pending = _pendingSessionStore.LoadForUser(userId);

                // Unless forced, skip entries whose retry backoff has not elapsed yet.
                if (!forceDeferredRetries)
                {
                    var nowUtc = DateTime.UtcNow;
                    // MinValue marks an entry with no backoff scheduled. For example, an entry due
                    // at 12:05 is skipped at 12:03 unless the sync is forced.
                    pending = pending
                        .Where(entry => entry.NextAttemptAtUtc == DateTime.MinValue ||
                                        entry.NextAttemptAtUtc <= nowUtc)
                        .ToList()
                        .AsReadOnly();
                }

                if (pending.Count == 0)
                {
                    return;
                }

                // BuildDto reads DeviceId. Checking it here keeps the entries queued; otherwise
                // each BuildDto call would throw and UploadGroupAsync would remove them as
                // malformed.
                if (string.IsNullOrEmpty(_commonDataService.CommonData?.DeviceId))
                {
                    _logger.LogEvent("SessionSync_Skipped", new Dictionary<string, string>
                    {
                        { "Reason", "MissingDeviceId" },
                        { "UserId", userId },
                        { "QueueSize", pending.Count.ToString() }
                    });
                    return;
                }

                _logger.LogEvent("SessionSync_Started", new Dictionary<string, string>
                {
                    { "UserId", userId },
                    { "QueueSize", pending.Count.ToString() }
                });

                // Per-family upload groups (same userId may span family changes).
                var groups = pending.GroupBy(e => e.FamilyId ?? string.Empty);

                foreach (var group in groups)
                {
                    // Groups are uploaded one after another. Upload failures are handled inside
                    // UploadGroupAsync, so one failing family does not stop the others.
                    await UploadGroupAsync(userId, group.Key, group.ToList());
                }
            }
            catch (Exception ex)
            {
                _logger.LogException(new Exception("Session sync loop failed", ex));
                _logger.LogEvent("SessionSync_Failed", new Dictionary<string, string>
                {
                    { "ErrorType", ex.GetType().Name },
                    { "ErrorMessage", ex.Message }
                });
            }
        }

        /// <summary>
        /// Tracked sessions go out as game time and all others as screen time, in a single request
        /// per family group.
        /// </summary>
        private async Task UploadGroupAsync(string userId, string familyId, List<PendingSession> group)
        {
            var screenSessions = new List<UsageSessionDTO>();
            var gameSessions = new List<UsageSessionDTO>();
            var includedIds = new List<string>();
            var corruptIds = new List<string>();

            foreach (var entry in group)
            {
                try
                {
                    var dto = BuildDto(entry.Session);
                    if (entry.Session.IsTracked) gameSessions.Add(dto);
                    else screenSessions.Add(dto);
                    includedIds.Add(entry.Id);
                }
                catch (Exception ex)
                {
                    // Malformed entry — drop it so the queue doesn't jam forever.
                    corruptIds.Add(entry.Id);
                    // Only entries whose DTO could be built are listed in includedIds; removing,
                    // retrying or counting attempts later applies to that list alone.
                    _logger.LogException(new Exception("Dropping malformed pending session " + entry.Id, ex));
                }
            }

            if (corruptIds.Count > 0)
            {
                // Malformed entries are removed whether or not the upload below succeeds.
                _pendingSessionStore.Remove(corruptIds);
            }

            // If every entry was malformed there is nothing to send, and the store is left as the
            // removal above made it.
            if (screenSessions.Count == 0 && gameSessions.Count == 0)
            {
                return;
            }

            try
            {
                await _usageService.UpsertSessionAsync(new UsageSessionsListDTO
                {
                    UserId = userId,
                    FamilyId = familyId,
                    ScreenTimeUsages = screenSessions.ToArray(),
                    GameTimeUsages = gameSessions.ToArray()
                });

                // Entries are removed only after the upsert returns without throwing, so a failed
                // call leaves them for a later pass.
                _pendingSessionStore.Remove(includedIds);

                _logger.LogEvent("SessionSync_Success", new Dictionary<string, string>
                {
                    { "UserId", userId },
                    { "ScreenSessionCount", screenSessions.Count.ToString() },
                    { "GameSessionCount", gameSessions.Count.ToString() }
                });
            }
            catch (Exception ex)
            {
                // Leave entries in the store for retry; apply per-entry backoff.
                _pendingSessionStore.IncrementAttempts(includedIds);

                // The failed entries keep their attempt count and backoff time, and the forced
                // path in SyncSessionsCoreAsync ignores that backoff.
                _logger.LogException(new Exception("Session upload failed for userId: " + userId, ex));
                _logger.LogEvent("SessionSync_UploadFailed", new Dictionary<string, string>
                {
                    { "UserId", userId },
                    { "Pending", includedIds.Count.ToString() },
                    { "ErrorType", ex.GetType().Name }
                });
            }
        }

        /// <summary>
        /// A session with no EndTime is stamped with the current UTC time as its end. Both times
        /// use the round-trip "o" format, which ends in Z for UTC values.
        /// </summary>
        private UsageSessionDTO BuildDto(Session session)
        {
            var startUtc = NormalizeUtc(session.StartTime);

            var endUtc = session.EndTime.HasValue
                ? NormalizeUtc(session.EndTime.Value)
                : DateTime.UtcNow;

            return new UsageSessionDTO
            {
                DeviceId = _commonDataService.CommonData.DeviceId,
                PlatformOS = "Windows",
                StartTime = startUtc.ToString("o"),
                EndTime = endUtc.ToString("o")
            };
        }

        /// <summary>
        /// AddSession and the sync pass both call this, so queued entries and later lookups use the
        /// same user key; a null from both sources becomes an empty string.
        /// </summary>
        private string ResolveCurrentUserId()
        {
            var id = _currentUserService.GetFamilyMemberUserId();
            if (string.IsNullOrEmpty(id))
            {
                id = _currentUserService.GetOId();
            }
            return id ?? string.Empty;
        }

        private void DetachAndDisposeTimer()
        {
            Timer? timerToDispose;
            lock (_lockObject)
            {
                // The timer is swapped out and the generation bumped under the lock. The
                // generation is bumped even when no timer exists, and disposal happens outside the
                // lock.
                timerToDispose = _timer;
                _timer = null;
                _timerGeneration++;
            }

            if (timerToDispose == null)
            {
                return;
            }

            try
            {
                // Setting both periods to Infinite halts further ticks before the timer is
                // disposed.
                timerToDispose.Change(Timeout.Infinite, Timeout.Infinite);
            }
            catch (ObjectDisposedException)
            {
                // A callback may be racing with Stop; Timer.Dispose below is still the safe final state.
            }
            finally
            {
                timerToDispose.Dispose();
            }
        }

        public void Dispose()
        {
            lock (_lockObject)
            {
                // Setting this flag first blocks a later Start and makes pending callbacks return.
                // Dispose does not wait for a sync that is already running.
                _disposed = true;
            }

            DetachAndDisposeTimer();
        }
    }
}
