/*
 * Specializes the shared warning logic for screen time. It builds a screen-time usage warnings
 * helper for the base class and supplies the screen shutdown activity types, the usage type and
 * the time bank key. Before every check it loads the current child's warning settings into Data.
 * DataUpdated is raised whenever settings load or the warning text changes, and it can fire
 * several times in one call, so handlers must tolerate repeats.
 */
using AlriTra.Contracts.Services;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Models.Family;
using AlriTra.Core.Models.Usage;
using AlriTra.Helpers.UsageWarnings;
using System;

namespace AlriTra.Services.Warnings;

public class ScreenTimeWarningsService : BaseWarningsService, IScreenTimeWarningsService
{
    private readonly IUsageSettingsService _settingsService;
    private readonly ICurrentUserService _currentUserService;

    /// <summary>
    /// Starts with a no-op handler, so raising it without subscribers does nothing.
    /// </summary>
    public event Action DataUpdated = () => { };

    /// <summary>
    /// Only the first six services are required; the rest default to null and are passed by name to
    /// the base. The null checks below run after the base constructor has already received these
    /// values.
    /// </summary>
    public ScreenTimeWarningsService(
        IUsageSettingsService settingsService,
        IApplicationService applicationService,
        IAppNotificationService appNotificationService,
        IFullscreenNotificationService fullscreenNotificationService,
        ICurrentUserService currentUserService,
        ITimeRangeChecker timeRangeChecker,
        IScheduledInterruptionNotificationCoordinator? scheduledInterruptionNotificationCoordinator = null,
        INotificationApiClient? notificationApiClient = null,
        IActiveWindowTrackingService? activeWindowTrackingService = null,
        IChildTimeBankOfferCoordinator? childTimeBankOfferCoordinator = null,
        IRequestMoreTimeService? requestMoreTimeService = null,
        ISelfEnforcingGameService? selfEnforcingGameService = null,
        ITimeBankPauseToastNotifier? timeBankPauseToastNotifier = null
    ) : base(
        settingsService,
        new ScreentimeUsageWarnings(
            applicationService,
            appNotificationService,
            fullscreenNotificationService,
            settingsService
        ),
        appNotificationService,
        fullscreenNotificationService,
        timeRangeChecker,
        scheduledInterruptionNotificationCoordinator: scheduledInterruptionNotificationCoordinator,
        notificationApiClient: notificationApiClient,
        activeWindowTrackingService: activeWindowTrackingService,
        childTimeBankOfferCoordinator: childTimeBankOfferCoordinator,
        requestMoreTimeService: requestMoreTimeService,
        currentUserService: currentUserService,
        selfEnforcingGameService: selfEnforcingGameService,
        timeBankPauseToastNotifier: timeBankPauseToastNotifier)
    {
        _settingsService = settingsService ?? throw new ArgumentNullException(nameof(settingsService));
        _currentUserService = currentUserService ?? throw new ArgumentNullException(nameof(currentUserService));
    }

    /// <summary>
    /// Only a child's stored settings are read; for any other role the warning text is cleared and
    /// the current Data values are left unchanged.
    /// </summary>
    public override void FetchUsagesSettings()
    {
        // Any exception from role lookup or from DataUpdated handlers falls to the outer catch,
        // which loads defaults.
        try
        {
            if (_currentUserService is null)
            {
                SetDefaultSettings();
                return;
            }

            if (_currentUserService.GetFamilyRole().Equals(FamilyRole.Child))
            {
                string userid = _currentUserService.GetFamilyUserId();
                if (string.IsNullOrEmpty(userid))
                {
                    SetDefaultSettings();
                    return;
                }

                try
                {
                    // Keys are the family user id plus a suffix, e.g. id "u1" reads
                    // "u1ForceShutdown", "u1WarningLeadTime" and "u1IsWarningEnabled". The
                    // trailing true, 15 and false are passed as fallbacks.
                    bool isForceShutDown = _settingsService.GetSettingsBool($"{userid}ForceShutdown", true);
                    int warningTimeInMinutes = _settingsService.GetSettingsInt($"{userid}WarningLeadTime", 15);
                    bool isWarningBeforeTimeIsUp = _settingsService.GetSettingsBool($"{userid}IsWarningEnabled", false);

                    // Data is assigned only after all three reads succeed, so a failing read never
                    // leaves it half updated.
                    Data.IsForceShutDown = isForceShutDown;
                    Data.WarningMinutes = warningTimeInMinutes;
                    Data.WarningBeforeTimeIsUp = isWarningBeforeTimeIsUp;
                }
                catch (Exception)
                {
                    // After the defaults load, execution continues to the raise below, so
                    // DataUpdated fires three times on this path.
                    SetDefaultSettings();
                }
            }
            else
            {
                // Other roles keep the current Data values. This call raises DataUpdated once, and
                // the raise below fires it again.
                SetWarningText(string.Empty, false);
            }

            DataUpdated?.Invoke();
        }
        catch (Exception)
        {
            SetDefaultSettings();
        }
    }

    /// <summary>
    /// Restores forced shutdown, a 15-minute lead time and no early warning, and clears the text.
    /// It raises DataUpdated twice, once through the SetWarningText override.
    /// </summary>
    private void SetDefaultSettings()
    {
        Data.IsForceShutDown = true;
        Data.WarningMinutes = 15;
        Data.WarningBeforeTimeIsUp = false;
        SetWarningText(string.Empty, false);
        DataUpdated?.Invoke();
    }

    public void ValidateScreenTimeWarning(TimeSpan screenTimeLimit, TimeSpan screenTimeUsed)
    {
        // Settings are reloaded before each check, so the base validation uses the currently
        // stored values instead of those from the last fetch.
        FetchUsagesSettings();
        ValidateWarning(screenTimeLimit, screenTimeUsed);
    }

    protected override ActivityType GetTimeLimitActivityType() => ActivityType.SCREEN_SHUTDOWN_OUT_OF_TIME_LIMIT;

    protected override ActivityType GetTimeRangeActivityType() => ActivityType.SCREEN_SHUTDOWN_OUT_OF_TIME_RANGE;

    protected override AlriTra.Contracts.Types.UsageType GetUsageType() => AlriTra.Contracts.Types.UsageType.Screen;

    protected override bool IsChildUserForTimeBankFlow() => _currentUserService.IsChild();

    /// <summary>
    /// The base flow gets its screen-specific behaviour from this key together with the activity
    /// and usage types above.
    /// </summary>
    protected override string GetTimeBankLimitTypeKey() => "ScreenTime";

    protected override void SetWarningText(string warningText, bool isWarningTextVisible)
    {
        // Raising after the base update lets listeners read the new text and visibility.
        base.SetWarningText(warningText, isWarningTextVisible);
        DataUpdated?.Invoke();
    }
}
