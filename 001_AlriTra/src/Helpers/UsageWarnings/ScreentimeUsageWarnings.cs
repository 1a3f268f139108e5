/*
 * Screen-time version of the usage warnings. It uses the same countdown and limit-reached text
 * rules as the game-time version, worded for computer use. Enforcement goes through the
 * application service's ShutDownMachine, always tagged with EnforcementReason.ScreenTime.
 * Notification delivery and threshold bookkeeping come from UsageWarningBase.
 */
using CommunityToolkit.Mvvm.Messaging;
using AlriTra.Contracts.Services;
using AlriTra.Core.Models.Enforcement;
using AlriTra.Core.Models.Family;
using AlriTra.Core.Models.Usage;

namespace AlriTra.Helpers.UsageWarnings;

public class ScreentimeUsageWarnings : UsageWarningBase
{
    public ScreentimeUsageWarnings(
        IApplicationService applicationService,
        IAppNotificationService appNotificationService,
        IFullscreenNotificationService fullscreenNotificationService,
        IUsageSettingsService settingsService)
        : base(applicationService, appNotificationService, fullscreenNotificationService, settingsService)
    {
    }

    public override string GetWarningNotification(double remainingTime, double warningMinutes, bool isForceShutDown)
    {
        // Rounding up counts any fraction as a full minute. For example, 0.2 remaining shows "1
        // minutes left", and -0.4 rounds to 0 and reports the limit as reached.
        var time = Math.Ceiling(remainingTime);
        if (time <= warningMinutes && time > 0)
        {
            return $"{time} minutes left of screen time. {GetShutDownWarning(isForceShutDown)}";
        }
        else if (time <= 0)
        {
            return $"Screen time limit has been reached.";
        }
        // Empty means the remaining time is still above warningMinutes.
        return string.Empty;
    }

    public override string GetShutDownWarning(bool isForceShutDown)
    {
        return isForceShutDown ? $"You will be logged out if the limit is reached." : string.Empty;
    }

    public override string GetTimeRangeMessage(TimeRange timeRange)
    {
        return $"Screen time out of range. You can only use the computer between {timeRange.Start} and {timeRange.End}.";
    }

    public override string GetWarningText(double remainingTime, double warningMinutes, bool isForceShutDown)
    {
        // Zero or less reads as limit reached; otherwise it shows the rounded-up minutes. This is
        // only used when the notification text is empty.
        var warningText = (remainingTime <= 0)
            ? $"Screen time limit has been reached."
            : $"{Math.Ceiling(remainingTime)} minutes left of screen time. {GetShutDownWarning(isForceShutDown)}";

        var warningNotification = GetWarningNotification(remainingTime, warningMinutes, isForceShutDown);

        // The notification text is non-empty at or below zero and inside the warning window. So
        // this fallback only returns the countdown above the window, e.g. 45 minutes left with a
        // 15-minute window.
        if (!string.IsNullOrEmpty(warningNotification))
        {
            return warningNotification;
        }

        return warningText;
    }

    public override void ValidateForceShutdown(double remainingTime, bool isForceShutDown, ActivityType activityType)
    {
        if (remainingTime <= 0)
        {
            // The forced message announces a logout; the other asks the user to save and exit.
            var message = isForceShutDown
                ? "Screen time limit has been reached. You will be logged out within 1 minute..."
                : "Screen time limit has been reached. Please save your work and exit.";

            if (isForceShutDown)
            {
                // On this path the thresholds are cleared inside Shutdown rather than here.
                Shutdown(activityType, message);
            }
            else
            {
                // Sent as critical, so it can also open the fullscreen notification when that
                // setting is on.
                ShowNotification(message, isCritical: true);
                ResetWarnings();
            }
        }
    }

    public override void EnforceShutdown(ActivityType activityType, string message)
    {
        // Passes false as the third argument, where Shutdown passes true. Unlike Shutdown, it does
        // not reset the warning thresholds.
        _applicationService.ShutDownMachine(activityType, message, false, EnforcementReason.ScreenTime);
    }

    public override void Shutdown(ActivityType activityType, string message)
    {
        // Passes true as the third argument, then clears the thresholds so later countdowns can be
        // announced again.
        _applicationService.ShutDownMachine(activityType, message, true, EnforcementReason.ScreenTime);
        ResetWarnings();
    }
}
