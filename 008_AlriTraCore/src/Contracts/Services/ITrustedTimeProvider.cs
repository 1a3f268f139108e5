namespace AlriTra.Core.Contracts.Services;

/// <summary>
/// Provides a tamper-resistant clock anchored to trusted time sources:
/// the backend server (RecordServerTime) and the caller's own tick counter.
/// DateTime.Now is never relied on directly for enforcement decisions —
/// elapsed wall time is always computed as anchor_utc + monotonic_ticks_elapsed.
/// </summary>
public interface ITrustedTimeProvider
{
    /// <summary>Best-estimate UTC: last-known server-anchored UTC + monotonic ticks elapsed.</summary>
    DateTime UtcNow { get; }

    /// <summary>Best-estimate local time derived from UtcNow via TimeZoneInfo.ConvertTimeFromUtc.</summary>
    DateTime LocalNow { get; }

    /// <summary>
    /// Best-estimate local date. Uses DaySegmentResolver.ResolveDay which is
    /// DST-aware (no wall-clock-time arithmetic). Use this wherever a
    /// date-segment boundary test is needed.
    /// </summary>
    DateOnly LocalToday { get; }

    /// <summary>
    /// Raised when positive divergence (backward system clock move) is detected.
    /// NOT raised for negative divergence — suspend/hibernate stalls
    /// precede resume spikes and are indistinguishable from real tampering.
    /// </summary>
    event EventHandler<TrustedClockTamperEventArgs> ClockTamperDetected;

    /// <summary>
    /// Updates anchor from a trusted server timestamp.
    /// Ignored when the new server time is older than the current anchor (stale response).
    /// Recalibrates the monotonic baseline atomically so the next UtcNow is exactly
    /// serverUtc + (new monotonic now) with zero skew.
    /// </summary>
    void RecordServerTime(DateTime serverUtc);

    /// <summary>
    /// Best-effort write of the current anchor (UTC ticks + local clock ticks) to disk.
    /// Called on clean exit and periodically from the watchdog heartbeat loop.
    /// Never raises ClockTamperDetected — use only in shutdown/background contexts.
    /// </summary>
    void PersistAnchor();

    /// <summary>
    /// Raises a tamper event held back earlier, but only once a subscriber is attached, so the
    /// signal is not lost during startup.
    /// </summary>
    void FlushPendingTamperEventIfSubscribed();
}
