/*
 * Shared base for the game-time and screen-time warnings. Each countdown message is parsed for its
 * minute count and shown at most once per fixed threshold. Delivery goes through the snoozable
 * notification service when the injected one is that concrete type, otherwise through a plain
 * custom toast. Critical messages can also raise a fullscreen notification. Subclasses supply the
 * wording and the shutdown actions, and call ResetWarnings after enforcement so the thresholds can
 * fire again.
 */
using CommunityToolkit.Mvvm.Messaging;
using AlriTra.Contracts.Services;
using AlriTra.Core.Models.Enforcement;
using AlriTra.Core.Models.Family;
using AlriTra.Core.Models.Usage;
using AlriTra.Notifications;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace AlriTra.Helpers.UsageWarnings;

public abstract class UsageWarningBase : IUsageWarnings
{
    public WarningsData Data { get; set; }
    /// <summary>
    /// Static, so one set is shared by every instance of both subclasses. A minute shown for game
    /// time blocks the same minute for screen time until either one calls ResetWarnings.
    /// </summary>
    private static readonly HashSet<int> _shownWarningThresholds = new HashSet<int>();

    protected readonly IApplicationService _applicationService;
    protected readonly IAppNotificationService _appNotificationService;
    protected readonly IFullscreenNotificationService _fullscreenNotificationService;
    protected readonly IUsageSettingsService _settingsService;

    // Warning thresholds (in minutes)
    private static readonly int[] DEFAULT_WARNING_THRESHOLDS = { 60, 30, 15, 10, 5, 3, 1 };
    /// <summary>
    /// Minute marks whose toasts are critical. They are a subset of the warning thresholds, so they
    /// are the only critical values PushToastNotification can reach.
    /// </summary>
    private static readonly int[] DEFAULT_CRITICAL_THRESHOLDS = { 5, 3, 1 };

    protected UsageWarningBase(
        IApplicationService applicationService,
        IAppNotificationService appNotificationService,
        IFullscreenNotificationService fullscreenNotificationService,
        IUsageSettingsService settingsService)
    {
        _applicationService = applicationService;
        _appNotificationService = appNotificationService;
        _fullscreenNotificationService = fullscreenNotificationService;
        _settingsService = settingsService;

        // Starts with a fresh WarningsData; the setter lets callers replace it.
        Data = new WarningsData();
    }

    protected int[] GetWarningThresholds()
    {
        return DEFAULT_WARNING_THRESHOLDS;
    }

    protected int[] GetCriticalThresholds()
    {
        return DEFAULT_CRITICAL_THRESHOLDS;
    }

    public void PushToastNotification(string message)
    {
        // Reads the minute count from texts such as "15 minutes left of game time". Texts without
        // this pattern, like limit-reached messages, are ignored.
        var match = Regex.Match(message, @"(\d+) minutes? left");
        if (!match.Success) { return; }

        var minutes = int.Parse(match.Groups[1].Value);
        // Nothing is shown unless the count is exactly a threshold that has not been shown yet.
        // For example, 13 is skipped, and a second 15 is skipped until ResetWarnings.
        if (!GetWarningThresholds().Contains(minutes) || _shownWarningThresholds.Contains(minutes)) { return; }

        // 5, 3 and 1 are critical. The minutes <= 0 case cannot pass the threshold check above,
        // since no threshold is zero or less.
        bool isCritical = GetCriticalThresholds().Contains(minutes) || minutes <= 0;
        ShowNotification(message, isCritical);

        // Recorded only after the notification is sent, so a repeat call with the same minute
        // count stays silent.
        _shownWarningThresholds.Add(minutes);
    }

    protected void ShowNotification(string message, bool isCritical)
    {
        // Fire-and-forget: show a game-time-specific notification via the
        // snoozable API (falls through to the regular toast if that API is unavailable)
        if (!TryShowGameTimeWarningWithApi(message))
        {
            _appNotificationService.ShowCustomNotification(message, isCritical);
        }

        // Fullscreen is added on top of the toast, never instead of it. The setting defaults to
        // true when unset.
        if (isCritical && _settingsService.GetSettingsBool("FullscreenNotificationsEnabled", true))
        {
            _fullscreenNotificationService.ShowFullscreenNotification(message, 0, true);
        }
    }

    /// <summary>
    /// Attempts to route game-time/screen-time warnings through the enhanced
    /// <see cref="AlriTra.Notifications.AppNotificationService"/> (snoozable GameTimeWarning).
    /// Returns false when the enhanced service is not available or the message
    /// doesn't match a game-time/screen-time pattern — caller falls back to the
    /// existing toast path.
    /// </summary>
    private bool TryShowGameTimeWarningWithApi(string message)
    {
        // Extract remaining time from the message
        int remainingMinutes = 0;

        // Countdown texts keep their parsed minutes. Limit-reached and time-range texts both send
        // 0.
        var match = System.Text.RegularExpressions.Regex.Match(message, @"(\d+) minutes? left of (?:game|screen) time");
        if (match.Success)
        {
            remainingMinutes = int.Parse(match.Groups[1].Value);
        }
        else if (System.Text.RegularExpressions.Regex.Match(message, @"Time limit of [\d.]+\s*hours? has been reached").Success)
        {
            remainingMinutes = 0; // limit reached
        }
        else if (System.Text.RegularExpressions.Regex.Match(message,
            @"(?:Screen|Game) time (?:allowed between|out of range)|(?:can only (?:play|use the computer) between)").Success)
        {
            remainingMinutes = 0; // time range violation
        }
        else
        {
            return false; // not a recognized game-time/screen-time warning
        }

        // Use the enhanced notification service when the injected one is of that type
        var enhancedService = _appNotificationService as AlriTra.Notifications.AppNotificationService;
        // Only the concrete AppNotificationService has the snoozable method. Any other
        // implementation takes the plain toast path.
        if (enhancedService is null) { return false; }

        // Fire-and-forget: send with snooze support
        var appName = "Application"; // generic name, the game's name is not known here
        // The send is not awaited and true is returned at once. So a failure inside
        // ShowGameTimeWarningAsync does not trigger the plain toast fallback.
        _ = Task.Run(async () =>
        {
            await enhancedService.ShowGameTimeWarningAsync(appName, remainingMinutes, message);
        });

        return true;
    }

    protected void ResetWarnings()
    {
        // Also clears thresholds recorded by the other subclass, because the set is static.
        _shownWarningThresholds.Clear();
    }

    public bool HasWarningBeenReached(
        double remainingTime,
        double warningMinutes,
        bool warningBeforeTimeIsUp)
    {
        // Rounds up before the lookup, so 14.2 minutes counts as 15. All three conditions must
        // hold: 15 is a threshold, 15 is no more than warningMinutes (e.g. 30), and warnings are
        // enabled. 20 is never reached because it is not a threshold.
        double remainingTimeCeil = (int)Math.Ceiling(remainingTime);
        return GetWarningThresholds().Contains((int)remainingTimeCeil) && remainingTimeCeil <= warningMinutes && warningBeforeTimeIsUp;
    }

    public double GetRemainingTime(int limit, TimeSpan timeUsed)
    {
        // limit is taken as minutes. For example, 120 with 1h45m used gives 15, and the result
        // goes negative once the limit is exceeded.
        return limit - timeUsed.TotalMinutes;
    }

    public abstract void Shutdown(ActivityType activityType, string message);
    public abstract void EnforceShutdown(ActivityType activityType, string message);
    public abstract void ValidateForceShutdown(
        double remainingTime,
        bool isForceShutDown,
        ActivityType activityType);
    public abstract string GetWarningText(
        double remainingTime,
        double warningMinutes,
        bool isForceShutDown);

    public abstract string GetShutDownWarning(bool isForceShutDown);
    public abstract string GetWarningNotification(double remainingTime, double warningMinutes, bool isForceShutDown);
    public abstract string GetTimeRangeMessage(TimeRange timeRange);
}
