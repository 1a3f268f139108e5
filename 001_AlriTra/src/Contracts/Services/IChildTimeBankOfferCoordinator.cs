namespace AlriTra.Contracts.Services;

/// <summary>
/// Coordinates the child-facing time-bank continuation offer.
/// </summary>
public interface IChildTimeBankOfferCoordinator
{
    event Action TimeBankContinuationChanged;

    /// <summary>
    /// Begins a time-bank offer for the given limit type.
    /// </summary>
    void BeginOfferFlow(string limitType, int currentOverageMinutes, Func<Task> onProceedHardStop);

    /// <summary>
    /// State is kept per limitType string, so each limit has its own continuation flag.
    /// </summary>
    bool IsTimeBankContinuationActive(string limitType);

    void ClearTimeBankContinuation(string limitType);

    /// <summary>
    /// Forces the continuation flag for <paramref name="limitType"/> on.
    /// </summary>
    void ForceEnableContinuation(string limitType);

    /// <summary>
    /// Supplement text for the schedule-end banner when a time-bank continuation is active.
    /// </summary>
    string GetScheduleEndSupplementIfActive(string limitType);

    /// <summary>
    /// Clears the exhaustion latch for a limit so a later exhaustion can offer time-bank again.
    /// </summary>
    void ResetExhaustionLatch(string limitType);

    /// <summary>
    /// Records usage against one limit's continuation only.
    /// </summary>
    void RecordContinuationUsage(string limitType, TimeSpan duration);
}
