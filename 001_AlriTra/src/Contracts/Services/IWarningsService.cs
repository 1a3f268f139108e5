/*
 * Checks usage against limits, allowed time ranges, the overnight runway and scheduled
 * interruptions, and can shut an activity down with a message. Data exposes warning state.
 * FetchUsagesSettings loads usage settings.
 */
using AlriTra.Core.Models.Family;
using AlriTra.Core.Models.Usage.OwningDay;
using AlriTra.Core.Services;

namespace AlriTra.Contracts.Services;

public interface IWarningsService
{
    WarningsData Data { get; }

    void FetchUsagesSettings();

    void ValidateWarning(TimeSpan timeLimit, TimeSpan timeUsed);

    void ValidateOwningDayRunway(OvernightEnforcementResult result);

    void ValidateShutdown(TimeRange timeRange);

    string GetTimeRangeMessage(TimeRange timeRange);

    void Shutdown(Core.Models.Usage.ActivityType activityType, string message);

    public void ClearTimeRangeWarningIfNeeded();
    void ValidateTimeRange(TimeRange timeRange);

    /// <summary>
    /// claimUtc is optional and defaults to null.
    /// </summary>
    void ValidateScheduledInterruption(ScheduledInterruptionEvaluation evaluation, DateTime? claimUtc = null);
}
