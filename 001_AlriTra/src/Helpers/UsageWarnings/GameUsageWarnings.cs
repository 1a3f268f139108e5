/*
 * Game-time version of the usage warnings. It builds the countdown, limit-reached and
 * allowed-hours texts. When the remaining time runs out, it either closes the active game through
 * the application service or posts a critical notification. Notification delivery and the
 * shown-threshold bookkeeping that ResetWarnings clears both live in UsageWarningBase.
 */
using CommunityToolkit.Mvvm.Messaging;
using AlriTra.Contracts.Services;
using AlriTra.Core.Models.Family;
using AlriTra.Core.Models.Usage;

namespace AlriTra.Helpers.UsageWarnings;

public class GameUsageWarnings : UsageWarningBase, IGameUsageWarnings
{
    public GameUsageWarnings(
        IApplicationService applicationService,
        IAppNotificationService appNotificationService,
        IFullscreenNotificationService fullscreenNotificationService,
        IUsageSettingsService settingsService)
        : base(applicationService, appNotificationService, fullscreenNotificationService, settingsService)
    {
    }

    public override string GetWarningNotification(double remainingTime, double warningMinutes, bool isForceShutDown)
    {
        // Rounding up counts any fraction as a full minute. For example, 12.3 remaining shows as
        // 13, and -0.4 rounds to 0, which reports the limit as reached.
        var time = Math.Ceiling(remainingTime);
        if (time <= warningMinutes && time > 0)
        {
            return $"{time} minutes left of game time. {GetShutDownWarning(isForceShutDown)}";
        }
        else if (time <= 0)
        {
            return $"Game time limit has been reached.";
        }
        // An empty string means the time is still above the warning window, e.g. 40 minutes left
        // with a 15-minute window.
        return string.Empty;
    }

    public override string GetShutDownWarning(bool isForceShutDown)
    {
        return isForceShutDown ? $"The game will be forcefully shut down if the limit is reached." : string.Empty;
    }

    public override string GetTimeRangeMessage(TimeRange timeRange)
    {
        return $"Game time out of range. You can only play between {timeRange.Start} and {timeRange.End}.";
    }

    public override string GetWarningText(double remainingTime, double warningMinutes, bool isForceShutDown)
    {
        // The countdown text here is only a fallback for when the notification text comes back
        // empty.
        var warningText = remainingTime < 0
            ? $"Game time limit has been reached."
            : $"{Math.Ceiling(remainingTime)} minutes left of game time. {GetShutDownWarning(isForceShutDown)}";

        var warningNotification = GetWarningNotification(remainingTime, warningMinutes, isForceShutDown);

        // The notification text covers every case at or below zero and every case inside the
        // warning window. So the countdown is returned only above warningMinutes, where it reads
        // e.g. "40 minutes left of game time."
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
            // The wording depends on whether the game will be closed or the player is only asked
            // to close it.
            var message = isForceShutDown
                ? "Game time limit has been reached. The game will be forcefully shut down..."
                : "Game time limit has been reached. Please save your progress and close the game.";

            if (isForceShutDown)
            {
                Shutdown(activityType, message);
            }
            else
            {
                ShowNotification(message, isCritical: true);
            }

            // Clears the announced thresholds on both paths, so the same minute marks can be
            // announced again. On the forced path, Shutdown has already cleared them once.
            ResetWarnings();
        }
    }

    public override void EnforceShutdown(ActivityType activityType, string message)
    {
        // Passes false as the last flag to ShutDownActiveGame, where Shutdown passes true. This
        // path also leaves the warning thresholds untouched.
        _applicationService.ShutDownActiveGame(activityType, message, false);
    }

    public override void Shutdown(ActivityType activityType, string message)
    {
        // Passes true as the last flag. It then clears the thresholds so countdown toasts can fire
        // again.
        _applicationService.ShutDownActiveGame(activityType, message, true);
        ResetWarnings();
    }
}
