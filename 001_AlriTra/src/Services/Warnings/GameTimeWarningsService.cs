/*
 * Game-time specialisation of the warning flow. It builds a GameUsageWarnings for the base,
 * supplies the game activity types and the "GameTime" key, and loads per-child settings from keys
 * prefixed with the family user id. Each settings load and each warning-text change raises
 * DataUpdated so listeners can refresh. Settings fall back to forced shutdown, a 15-minute lead
 * time and warnings off when they cannot be read.
 */
using System;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Models.Family;
using AlriTra.Core.Models.Usage;
using AlriTra.Contracts.Services;
using AlriTra.Contracts.Types;
using AlriTra.Helpers.UsageWarnings;

namespace AlriTra.Services.Warnings;

public class GameTimeWarningsService : BaseWarningsService, IGameTimeWarningsService
{
    /// <summary>
    /// These copies of base dependencies are checked for null here, but they are still null while
    /// the base constructor runs FetchUsagesSettings.
    /// </summary>
    private readonly IUsageSettingsService _settingsService;
    private readonly ICurrentUserService _currentUserService;
    
    /// <summary>
    /// Field initialisers run before the base constructor, so this event already has a handler when
    /// SetWarningText is reached during base construction.
    /// </summary>
    public event Action DataUpdated = delegate { };

    public GameTimeWarningsService(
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
        ITimeBankPauseToastNotifier? timeBankPauseToastNotifier = null) : base(
        settingsService,
        new GameUsageWarnings(applicationService, appNotificationService, fullscreenNotificationService, settingsService),
        appNotificationService,
        fullscreenNotificationService,
        timeRangeChecker,
        scheduledInterruptionNotificationCoordinator,
        notificationApiClient,
        activeWindowTrackingService,
        childTimeBankOfferCoordinator,
        requestMoreTimeService,
        currentUserService,
        selfEnforcingGameService,
        timeBankPauseToastNotifier)
    {
        _settingsService = settingsService ?? throw new ArgumentNullException(nameof(settingsService));
        _currentUserService = currentUserService ?? throw new ArgumentNullException(nameof(currentUserService));
    }

    public override void FetchUsagesSettings()
    {
        try
        {
            // True during base construction, because this class's fields are assigned only after
            // the base constructor returns. Defaults then hold until the next fetch.
            if (_currentUserService == null)
            {
                // Fallback: use system-wide settings
                SetDefaultSettings();
                return;
            }

            var userRole = _currentUserService.GetFamilyRole();
            
            // Non-child roles get the banner hidden, while Data keeps its previous settings.
            if (!userRole.Equals(FamilyRole.Child))
            {
                // Parents/admins don't need warnings
                SetWarningText(string.Empty, false);
                DataUpdated?.Invoke();
                return;
            }

            // Get child-specific settings
            string? childId = _currentUserService.GetFamilyUserId();
            if (string.IsNullOrEmpty(childId))
            {
                SetDefaultSettings();
                return;
            }

            try
            {
                // Try to get child-specific settings
                bool forceShutdown = _settingsService.GetSettingsBool($"{childId}ForceShutdown", true);
                int warningMinutes = _settingsService.GetSettingsInt($"{childId}WarningLeadTime", 15);
                bool warningBeforeTimeIsUp = _settingsService.GetSettingsBool($"{childId}IsWarningEnabled", false);

                Data.IsForceShutDown = forceShutdown;
                Data.WarningMinutes = warningMinutes;
                Data.WarningBeforeTimeIsUp = warningBeforeTimeIsUp;
            }
            catch (Exception)
            {
                // If child settings don't exist, fall back to defaults
                SetDefaultSettings();
            }

            DataUpdated?.Invoke();
        }
        catch (Exception)
        {
            // If everything fails, use safe defaults
            SetDefaultSettings();
        }
    }

    /// <summary>
    /// Matches the per-child fallbacks, and also hides the banner and notifies listeners through
    /// SetWarningText and the direct invoke.
    /// </summary>
    private void SetDefaultSettings()
    {
        Data.IsForceShutDown = true;
        Data.WarningMinutes = 15;
        Data.WarningBeforeTimeIsUp = false;
        SetWarningText(string.Empty, false);
        DataUpdated?.Invoke();
    }

    public void ValidateGameTimeWarning(TimeSpan gameTimeLimit, TimeSpan gameTimeUsed)
    {
        FetchUsagesSettings();
        ValidateWarning(gameTimeLimit, gameTimeUsed);
    }

    public new void ClearTimeRangeWarningIfNeeded()
    {
        base.ClearTimeRangeWarningIfNeeded();
    }

    protected override ActivityType GetTimeLimitActivityType()
    {
        return ActivityType.GAME_SHUTDOWN_OUT_OF_TIME_LIMIT;
    }

    protected override bool IsChildUserForTimeBankFlow()
    {
        return _currentUserService.IsChild();
    }

    protected override string GetTimeBankLimitTypeKey()
    {
        return "GameTime";
    }

    protected override ActivityType GetTimeRangeActivityType()
    {
        return ActivityType.GAME_SHUTDOWN_OUT_OF_TIME_RANGE;
    }

    protected override UsageType GetUsageType()
    {
        return UsageType.Game;
    }

    // Use this method to update UI and trigger actions
    protected override void SetWarningText(string? warningText, bool isWarningTextVisible)
    {
        // Listeners are notified on every text change, so DataUpdated can fire several times in
        // one tick.
        base.SetWarningText(warningText, isWarningTextVisible);
        // Invoke DataUpdated to update the UI
        DataUpdated?.Invoke();
    }
}
