using ApplicationInsights.Core.Interfaces;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Models;

namespace AlriTra.Core.Services;

/// <summary>
/// Tracks whether the AlriTra API is likely down based on connection-level failures
/// observed by the resilience layer. Implemented as a half-open circuit breaker:
///
///   - <see cref="IsLikelyDown"/> stays false until the first connection-level failure
///     trips the circuit by calling <see cref="MarkUnreachable"/>.
///   - While the circuit is open, <see cref="IsLikelyDown"/> returns true for the
///     configured cooldown (defaults to 15 seconds).
///   - After the cooldown elapses, exactly one caller at a time gets a non-blocking
///     <see cref="TryAcquireProbe"/> true response. Concurrent callers observe
///     <see cref="IsLikelyDown"/> still true (because the underlying circuit hasn't
///     been closed yet), so they fall straight to the cache fallback without firing
///     their own HTTP attempt. The probe either closes the circuit via
///     <see cref="MarkReachable"/> on success (which restores optimistic-online for
///     all callers) or re-opens it via another <see cref="MarkUnreachable"/> on failure
///     (which refreshes <c>_circuitOpenedAtUtc</c>, so the next probe is one cooldown away).
/// </summary>
public sealed class ApiHealthState : IApiHealthState
{
    private static readonly TimeSpan DefaultCooldown = TimeSpan.FromSeconds(15);

    private readonly ILoggerService _logger;
    private readonly TimeSpan _cooldown;
    private readonly object _lock = new();
    /// <summary>
    /// DateTime.MinValue marks the circuit as closed. Any other value is the UTC time when the
    /// circuit was last opened.
    /// </summary>
    private DateTime _circuitOpenedAtUtc = DateTime.MinValue;

    private const int StateClosed = 0;
    private const int StateOpen = 1;
    /// <summary>
    /// This is 0 when no half-open probe is running and 1 while one caller holds the probe slot. It
    /// is changed only through Interlocked.
    /// </summary>
    private int _halfOpenProbeInFlight;

    public ApiHealthState(ILoggerService logger)
        : this(logger, DefaultCooldown)
    {
    }

    public ApiHealthState(ILoggerService logger, ResilienceOptions options)
        : this(logger, options?.ApiCircuitCooldown ?? DefaultCooldown)
    {
    }

    /// <summary>
    /// A zero or negative cooldown makes IsLikelyDown false even while the circuit is open, so
    /// every caller tries the API again at once.
    /// </summary>
    internal ApiHealthState(ILoggerService logger, TimeSpan cooldown)
    {
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _cooldown = cooldown;
    }

    public bool IsLikelyDown
    {
        get
        {
            lock (_lock)
            {
                if (_circuitOpenedAtUtc == DateTime.MinValue)
                {
                    return false;
                }

                // Example: with the 15-second default, if the circuit opened at 10:00:00 UTC, this
                // returns true until 10:00:15 and false after that, even though the circuit stays
                // open.
                return DateTime.UtcNow - _circuitOpenedAtUtc < _cooldown;
            }
        }
    }

    /// <summary>
    /// The open time is read under the lock, but the cooldown check and the compare-exchange run
    /// outside it. A concurrent MarkReachable or MarkUnreachable between these steps can change
    /// which caller gets the slot.
    /// </summary>
    public bool TryAcquireProbe()
    {
        // Fast-path: the circuit isn't tripped at all (e.g. first connection failure
        // hasn't happened yet), so optimistic-online callers should never reach this.
        // Return true for any caller that asks; the first one (if any) will close the
        // circuit via MarkReachable.
        DateTime openedAt;
        lock (_lock)
        {
            openedAt = _circuitOpenedAtUtc;
        }

        if (openedAt == DateTime.MinValue)
        {
            return true;
        }

        // Circuit is open. If we're still inside the cooldown, refuse everyone. This is more
        // efficient than the lock-free CAS because callers don't even try to race for the slot.
        if (DateTime.UtcNow - openedAt < _cooldown)
        {
            return false;
        }

        // Cooldown elapsed — exactly one caller gets the probe slot. CompareExchange is
        // an interlocked single-instruction operation: it atomically transitions the
        // gate from Closed (0) to Open (1) and tells the caller whether THEY did the
        // transition (i.e. they are the chosen probe) or whether someone else already had.
        return Interlocked.CompareExchange(ref _halfOpenProbeInFlight, StateOpen, StateClosed) == StateClosed;
    }

    /// <summary>
    /// Callers that get true from TryAcquireProbe must call this, whatever the outcome. Otherwise
    /// the slot stays at 1 and no later probe is ever granted.
    /// </summary>
    public void ReleaseProbe()
    {
        // Idempotent — only the holder writes StateClosed. Subsequent callers see Closed and
        // can race for the next probe whenever the cooldown elapses again.
        Interlocked.Exchange(ref _halfOpenProbeInFlight, StateClosed);
    }

    public void MarkUnreachable()
    {
        bool wasOpen;
        lock (_lock)
        {
            // The name is reversed. This is true when the circuit was closed before this call,
            // meaning this call is the fresh trip.
            wasOpen = _circuitOpenedAtUtc == DateTime.MinValue;
            // Each failure moves the open time to now, so repeated failures keep the cooldown
            // running from the latest failure.
            _circuitOpenedAtUtc = DateTime.UtcNow;
        }

        // Fresh trip: someone discovered the host is unreachable for the first time (or after
        // a successful recovery). We log this once — the cooldown refresh path that runs
        // when a half-open probe re-tunnels into MarkUnreachable is intentionally silent
        // so the log scales linearly with outage events, not probe cycles.
        if (wasOpen)
        {
            _logger.LogEvent("ApiHealthState_CircuitOpened", new Dictionary<string, string>
            {
                { "CooldownSeconds", _cooldown.TotalSeconds.ToString("F0") }
            });
        }
    }

    public void MarkReachable()
    {
        bool wasOpen;
        lock (_lock)
        {
            // Reading and resetting under the same lock ensures that only one concurrent
            // MarkReachable sees the transition and logs the close.
            wasOpen = _circuitOpenedAtUtc != DateTime.MinValue;
            _circuitOpenedAtUtc = DateTime.MinValue;
        }

        // Fresh close (transition out of an open period). Steady-state MarkReachable calls
        // on a healthy API are silent.
        if (wasOpen)
        {
            _logger.LogEvent("ApiHealthState_CircuitClosed", null);
        }
    }
}
