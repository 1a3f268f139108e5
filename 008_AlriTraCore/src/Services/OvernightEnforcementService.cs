/*
 * Decides whether an overnight spill of a usage limit applies to a user, family and limit type,
 * and if so what to enforce. Both paths load the stored offline state, build an evaluation request
 * from daily baselines and ledger intervals, and return an empty result when the local evaluator
 * finds no spill. The async path then asks the server, caches the server's decision per key until
 * a refresh deadline, and lets only one caller per key refresh at a time through a leased
 * semaphore. One lock guards both the decision cache and the gate map. Failures other than
 * cancellation fall back to the local result.
 */
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Helpers.Time;
using AlriTra.Core.Models.Usage.OwningDay;
using AlriTra.Core.Services.DTO.V2.Usage;

namespace AlriTra.Core.Services;

public sealed class OvernightEnforcementService : IOvernightEnforcementService
{
    private static readonly TimeSpan NormalRefreshInterval = TimeSpan.FromMinutes(1);
    private static readonly TimeSpan NearBoundaryRefreshInterval = TimeSpan.FromSeconds(15);
    /// <summary>
    /// A bounded runway at or below this length switches the refresh interval from one minute to
    /// fifteen seconds.
    /// </summary>
    private static readonly TimeSpan NearBoundaryThreshold = TimeSpan.FromMinutes(15);

    private readonly IOfflineOwningDayStore _store;
    private readonly IOwningDayEvaluator _evaluator;
    private readonly IUsageLimitStatusService _statusService;
    private readonly ITrustedTimeProvider _trustedTimeProvider;
    private readonly IOwningDayDecisionEngine _decisionEngine;
    /// <summary>
    /// Guards both _cache and _refreshGates, so gate leasing and cache reads never interleave.
    /// </summary>
    private readonly object _cacheLock = new();
    /// <summary>
    /// The key includes the open session start, so calls with and without a session start, or with
    /// different starts, keep separate entries.
    /// </summary>
    private readonly Dictionary<DecisionKey, CachedDecision> _cache = new();
    /// <summary>
    /// Gates exist only while at least one caller holds a lease and are removed when the last lease
    /// is returned.
    /// </summary>
    private readonly Dictionary<DecisionKey, RefreshGate> _refreshGates = new();

    public OvernightEnforcementService(
        IOfflineOwningDayStore store,
        IOwningDayEvaluator evaluator,
        IUsageLimitStatusService statusService,
        ITrustedTimeProvider trustedTimeProvider,
        IOwningDayDecisionEngine decisionEngine)
    {
        _store = store;
        _evaluator = evaluator;
        _statusService = statusService;
        _trustedTimeProvider = trustedTimeProvider;
        _decisionEngine = decisionEngine;
    }

    public OvernightEnforcementResult EvaluateOffline(string userId, string familyId, OwningDayLimitType limitType)
    {
        return EvaluateOfflineCore(userId, familyId, limitType, openSessionStartUtc: null);
    }

    public OvernightEnforcementResult EvaluateOffline(
        string userId,
        string familyId,
        OwningDayLimitType limitType,
        DateTime openSessionStartUtc)
    {
        return EvaluateOfflineCore(userId, familyId, limitType, openSessionStartUtc);
    }

    /// <summary>
    /// Never touches the cache or the server; missing state or missing usage limits yield the
    /// default result.
    /// </summary>
    private OvernightEnforcementResult EvaluateOfflineCore(
        string userId,
        string familyId,
        OwningDayLimitType limitType,
        DateTime? openSessionStartUtc)
    {
        var state = _store.Load(userId, familyId);
        if (state is null || state.UsageLimits is null)
            return new OvernightEnforcementResult();

        var localResult = _evaluator.Evaluate(BuildRequest(state, limitType, openSessionStartUtc));
        return localResult.IsOvernightSpill ? FromOffline(localResult) : new OvernightEnforcementResult();
    }

    public async Task<OvernightEnforcementResult> EvaluateAsync(
        string userId,
        string familyId,
        OwningDayLimitType limitType,
        CancellationToken cancellationToken = default)
    {
        return await EvaluateCoreAsync(userId, familyId, limitType, openSessionStartUtc: null, cancellationToken);
    }

    public async Task<OvernightEnforcementResult> EvaluateAsync(
        string userId,
        string familyId,
        OwningDayLimitType limitType,
        DateTime openSessionStartUtc,
        CancellationToken cancellationToken = default)
    {
        return await EvaluateCoreAsync(userId, familyId, limitType, openSessionStartUtc, cancellationToken);
    }

    private async Task<OvernightEnforcementResult> EvaluateCoreAsync(
        string userId,
        string familyId,
        OwningDayLimitType limitType,
        DateTime? openSessionStartUtc,
        CancellationToken cancellationToken)
    {
        DecisionKey key = new(userId, familyId, limitType, openSessionStartUtc);
        var state = _store.Load(userId, familyId);
        if (state is null || state.UsageLimits is null)
        {
            return new OvernightEnforcementResult();
        }

        var localResult = _evaluator.Evaluate(BuildRequest(state, limitType, openSessionStartUtc));
        if (!localResult.IsOvernightSpill)
        {
            // Dropping the entry here means that when a spill reappears later, a stale server
            // decision is not served from the cache.
            RemoveCachedDecision(key);
            return new OvernightEnforcementResult();
        }

        var now = _trustedTimeProvider.UtcNow;
        // Fast path before taking the gate; a hit also returns a runway adjusted for time elapsed
        // since it was observed.
        if (TryGetCachedDecision(key, now, out var cachedResult))
            return cachedResult;

        // The lease is taken before waiting, so another caller's return cannot remove and dispose
        // this semaphore while this caller waits on it.
        var refreshGate = RentRefreshGate(key);
        var semaphore = refreshGate.Semaphore;
        var acquired = false;
        try
        {
            await semaphore.WaitAsync(cancellationToken);
            acquired = true;

            // Time and cache are read again after acquiring, because the previous holder may have
            // just stored a fresh decision for this key.
            now = _trustedTimeProvider.UtcNow;
            if (TryGetCachedDecision(key, now, out cachedResult))
                return cachedResult;

            var serverResult = await _statusService.GetFreshAsync(
                userId,
                familyId,
                limitType,
                cancellationToken);
            // A backend without owning-day fields gets an empty result cached for the normal
            // interval, so the server is not queried on every call.
            if (!serverResult.HasOwningDayFields)
            {
                var unsupportedResult = new OvernightEnforcementResult();
                CacheDecision(key, unsupportedResult, now, now + NormalRefreshInterval);
                return unsupportedResult;
            }

            // Recorded in the store only after the server has actually returned owning-day fields.
            _store.SetBackendSupportsOwningDay(userId, familyId);
            var snapshot = _decisionEngine.FromServer(serverResult, state.UsageLimits);
            CacheDecision(key, snapshot, now, GetRefreshDeadline(now, snapshot));
            return snapshot;
        }
        catch (OperationCanceledException)
        {
            // Cancellation propagates to the caller instead of falling back to the offline result.
            throw;
        }
        catch
        {
            // Nothing is cached on failure, so the next call tries the server again.
            return FromOffline(localResult);
        }
        finally
        {
            // If WaitAsync threw, the semaphore was never entered and releasing it would
            // over-count.
            if (acquired)
            {
                semaphore.Release();
            }
            // Runs whether or not the wait succeeded, so every rent is balanced by exactly one
            // return.
            ReturnRefreshGate(key, refreshGate);
        }
    }

    /// <summary>
    /// Clears cached decisions only; refresh gates in use are left alone.
    /// </summary>
    public void InvalidateServerDecisions()
    {
        lock (_cacheLock)
        {
            _cache.Clear();
        }
    }

    private OwningDayEvaluationRequest BuildRequest(
        OfflineOwningDayState state,
        OwningDayLimitType limitType,
        DateTime? openSessionStartUtc = null)
    {
        var baselines = new Dictionary<DateOnly, TimeSpan>();
        var extensions = new Dictionary<DateOnly, int>();
        foreach (var baseline in state.DailyBaselines)
        {
            // Baselines with an unparseable date are skipped, and a later baseline for the same
            // date overwrites an earlier one.
            if (!DateOnly.TryParseExact(
                    baseline.Date,
                    "yyyy-MM-dd",
                    out var date))
                continue;

            baselines[date] = limitType == OwningDayLimitType.GameTime
                ? baseline.AllowanceGameTime
                : baseline.AllowanceScreenTime;
            extensions[date] = limitType == OwningDayLimitType.GameTime
                ? baseline.ApprovedExtensionGameTimeMinutes
                : baseline.ApprovedExtensionScreenTimeMinutes;
        }

        // The time is captured once and the policy clock is given a closure over that value, so
        // day attribution, the open interval's end and NowUtc all agree.
        var now = _trustedTimeProvider.UtcNow;
        var policyClock = PolicyClockFactory.ForFamilyPolicy(
            state.FamilyTimeZoneId,
            state.FamilyTimeZoneConfigured,
            () => now);

        // Manual time changes can move a timestamp stored before the change into a non-existent
        // or repeated wall-clock interval, making its attributed day unstable. SessionStartDay is
        // captured once, here, at the live/storage boundary; the pure evaluator then classifies
        // day N from that same identity on every later re-evaluation.
        var intervals = state.Ledger
            .Where(entry => entry.LimitType == limitType)
            .Select(entry => new OwningDayUsageInterval
            {
                StartUtc = entry.StartUtc,
                EndUtc = entry.EndUtc,
                SessionStartDay = policyClock.GetDay(entry.StartUtc)
            })
            .ToList();

        // OpenSessionStartUtc is supplied only by the reactive surface (the coordinator),
        // whose accrual clock may still be pending its TimeSkewGate verification — the
        // ledger may be missing the interval's tail. Fold the interval in live. It is
        // transient: never persisted to the ledger (delta reporting is the ledger's
        // job; this layer stays stateless). Intervals starting at "now" contribute
        // nothing and are skipped, which also classifies the overnight edge as a
        // session starting exactly AT midnight on the stale day.
        if (openSessionStartUtc is { } openStart && openStart < now)
        {
            intervals.Add(new OwningDayUsageInterval
            {
                StartUtc = openStart,
                EndUtc = now,
                SessionStartDay = policyClock.GetDay(openStart)
            });
        }

        return new OwningDayEvaluationRequest
        {
            NowUtc = now,
            LimitType = limitType,
            UsageLimits = state.UsageLimits!,
            FamilyTimeZoneId = state.FamilyTimeZoneId,
            FamilyTimeZoneConfigured = state.FamilyTimeZoneConfigured,
            BaselineUsageByDay = baselines,
            DailyExtensionMinutesByDay = extensions,
            LocalUsageIntervals = intervals
        };
    }

    /// <summary>
    /// Marks the result as applying and as coming from the offline source; every other field is
    /// copied from the local evaluation.
    /// </summary>
    private static OvernightEnforcementResult FromOffline(OwningDayEvaluationResult local)
    {
        // RemainingRunway and IsRunwayBounded flow through so the host can tick ONE
        // live clock (OwningDayRunwayClock) for caption, overlay, and the countdown
        // enforcer instead of letting each re-derive its own divergent value. The
        // host always receives the cap-bounded runway; clock discontinuities are the
        // host's problem via its monotonic re-read.
        return new OvernightEnforcementResult
        {
            Applies = true,
            Source = OvernightDecisionSource.Offline,
            HasViolation = local.HasViolation,
            IsAllowed = local.IsAllowed,
            ShouldForceShutdown = local.ShouldForceShutdown,
            RemainingRunway = local.RemainingRunway,
            IsRunwayBounded = local.IsRunwayBounded,
            BindingConstraint = local.BindingConstraint,
            ChargingDay = local.ChargingDay,
            ChargingDayFlipsIn = local.ChargingDayFlipsIn
        };
    }

    private bool TryGetCachedDecision(
        DecisionKey key,
        DateTime nowUtc,
        out OvernightEnforcementResult result)
    {
        lock (_cacheLock)
        {
            // Entries past their refresh deadline are treated as misses but stay in the map until
            // overwritten or removed.
            if (_cache.TryGetValue(key, out var cached) &&
                nowUtc < cached.RefreshAtUtc)
            {
                result = AdjustForElapsedTime(cached, nowUtc);
                return true;
            }
        }

        // On a miss the out value is a default result, not null.
        result = new OvernightEnforcementResult();
        return false;
    }

    private void CacheDecision(
        DecisionKey key,
        OvernightEnforcementResult result,
        DateTime observedAtUtc,
        DateTime refreshAtUtc)
    {
        lock (_cacheLock)
        {
            _cache[key] = new CachedDecision(result, observedAtUtc, refreshAtUtc);
        }
    }

    private void RemoveCachedDecision(DecisionKey key)
    {
        lock (_cacheLock)
        {
            _cache.Remove(key);
        }
    }

    /// <summary>
    /// Creates the gate on first use for a key and counts each caller that holds it.
    /// </summary>
    private RefreshGate RentRefreshGate(DecisionKey key)
    {
        lock (_cacheLock)
        {
            if (!_refreshGates.TryGetValue(key, out var gate))
            {
                gate = new RefreshGate();
                _refreshGates[key] = gate;
            }

            gate.LeaseCount++;
            return gate;
        }
    }

    private void ReturnRefreshGate(DecisionKey key, RefreshGate gate)
    {
        lock (_cacheLock)
        {
            gate.LeaseCount--;
            // The reference check ensures only the gate this caller rented is removed and
            // disposed, never a newer gate stored under the same key.
            if (gate.LeaseCount == 0 &&
                _refreshGates.TryGetValue(key, out var currentGate) &&
                ReferenceEquals(currentGate, gate))
            {
                _refreshGates.Remove(key);
                gate.Semaphore.Dispose();
            }
        }
    }

    /// <summary>
    /// For example, a bounded runway of 10 minutes gives now plus 15 seconds, while 20 minutes or
    /// an unbounded runway gives now plus one minute. If the charging day flips in 30 seconds and
    /// the interval is one minute, the deadline becomes now plus 30 seconds. A flip time of zero or
    /// less is ignored.
    /// </summary>
    private static DateTime GetRefreshDeadline(DateTime nowUtc, OvernightEnforcementResult result)
    {
        var interval = result.IsRunwayBounded && result.RemainingRunway <= NearBoundaryThreshold
            ? NearBoundaryRefreshInterval
            : NormalRefreshInterval;
        var deadline = nowUtc + interval;

        // If the charge crosses the cloud-day boundary before server evidence can be refreshed,
        // the cached decision becomes conservative as soon as the boundary has elapsed locally.
        var timeUntilBoundary = result.ChargingDayFlipsIn;
        if (timeUntilBoundary is { } remaining && remaining > TimeSpan.Zero)
        {
            var boundaryDeadline = nowUtc + remaining;
            if (boundaryDeadline < deadline)
            {
                deadline = boundaryDeadline;
            }
        }

        return deadline;
    }

    // A cached run-to-full result may keep requesting enforcement as its local elapsed
    // clock demonstrates that the runway has reached zero. Non-run-to-full results are
    // returned unchanged until their own cache-expiry check produces a backend refresh.
    private static OvernightEnforcementResult AdjustForElapsedTime(
        CachedDecision cached,
        DateTime nowUtc)
    {
        // Unbounded results carry no countdown, so they are served as cached.
        if (!cached.Result.IsRunwayBounded)
        {
            return cached.Result;
        }

        // Elapsed time is clamped to zero if the trusted clock reads earlier than the observation.
        var elapsed = nowUtc > cached.ObservedAtUtc
            ? nowUtc - cached.ObservedAtUtc
            : TimeSpan.Zero;
        // For example, a cached runway of 5 minutes observed 40 seconds ago yields 4 minutes 20
        // seconds; one of 30 seconds observed 40 seconds ago is clamped to zero.
        var remainingRunway = cached.Result.RemainingRunway - elapsed;
        TimeSpan? flipsIn = cached.Result.ChargingDayFlipsIn is { } observedFlipIn
            ? observedFlipIn - elapsed
            : null;
        // The with expression builds a new result, so the cached entry keeps its original values
        // and each read recomputes from the same observation time.
        return cached.Result with
        {
            RemainingRunway = remainingRunway > TimeSpan.Zero
                ? remainingRunway
                : TimeSpan.Zero,
            // Keep the boundary estimate anchored to the same observation as the runway.
            ChargingDayFlipsIn = flipsIn > TimeSpan.Zero ? flipsIn : null
        };
    }

    /// <summary>
    /// Value equality on all four fields makes this usable as a dictionary key; a null session
    /// start is a different key from any actual start time.
    /// </summary>
    private readonly record struct DecisionKey(
        string UserId,
        string FamilyId,
        OwningDayLimitType LimitType,
        DateTime? OpenSessionStartUtc);

    /// <summary>
    /// Stores when the decision was observed, for runway adjustment, and when it must be refreshed
    /// from the server.
    /// </summary>
    private sealed record CachedDecision(
        OvernightEnforcementResult Result,
        DateTime ObservedAtUtc,
        DateTime RefreshAtUtc);

    private sealed class RefreshGate
    {
        /// <summary>
        /// A count of one lets a single caller per key refresh from the server at a time.
        /// </summary>
        public SemaphoreSlim Semaphore { get; } = new(1, 1);
        public int LeaseCount { get; set; }
    }
}
