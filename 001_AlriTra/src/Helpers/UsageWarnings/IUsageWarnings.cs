/*
 * Builds warning text from remaining time and warning minutes, computes remaining time from an int
 * limit and time used, and validates or enforces shutdowns per activity type.
 */
namespace AlriTra.Helpers.UsageWarnings;

public interface IUsageWarnings
{
    string GetWarningText(double remainingTime, double warningMinutes, bool isForceShutDown);
    /// <summary>
    /// Being protected, this cannot be called through the interface from outside.
    /// </summary>
    protected void PushToastNotification(string message);
    void Shutdown(Core.Models.Usage.ActivityType activityType, string message);
    void EnforceShutdown(Core.Models.Usage.ActivityType activityType, string message);
    bool HasWarningBeenReached(double remainingTime, double warningMinutes, bool warningBeforeTimeIsUp);
    double GetRemainingTime(int limit, TimeSpan timeUsed);
    void ValidateForceShutdown(double remainingTime, bool isForceShutDown, Core.Models.Usage.ActivityType activityType);
    string GetTimeRangeMessage(Core.Models.Family.TimeRange timeRange);
}
