/*
 * Break scheduler for a child who is gaming. Each call to Run counts as one minute: it reloads
 * settings, asks the window tracker whether a game is in front, and adds that minute to the play
 * counter or, during a break, to the break counter. Both counters are persisted through the usage
 * storage service so they survive restarts. Once play reaches GameTimeInterval the break starts,
 * and it ends when non-gaming break minutes reach BreakInterval. Warnings go out as a toast and an
 * optional fullscreen notice, depending on the enforcement level, and ForceShutdown during a break
 * tells the game kill sweep to block games. CheckForBreak is the entry point, and it runs Run only
 * for an activated child.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.UI.Dispatching;
using AlriTra.Contracts.Services;
using AlriTra.Helpers;

using RelayCommand = CommunityToolkit.Mvvm.Input.RelayCommand;
using AlriTra.Core.Models.Usage;
using AlriTra.Core.Models.Family;
using AlriTra.Core.Contracts.Services;
using AlriTra.Contracts.Types;

namespace AlriTra.Services;

public partial class BreakTimerService : ObservableObject, IBreakTimerService
{
    /// <summary>
    /// Number of Run calls that must pass before the next "break started" notice can be shown.
    /// </summary>
    private const int BreakStartNoticeCooldownTicks = 5;

    /// <summary>
    /// Not readonly: ShowBreakNotification picks it up on first use instead of in the constructor.
    /// </summary>
    private DispatcherQueue _dispatcherQueue;
    private readonly IUsageStorageService _usageStorageService;
    private readonly IUsageSettingsService _settingsService;
    private readonly IAppNotificationService _appNotificationService;
    private readonly IFullscreenNotificationService _fullscreenNotificationService;
    private readonly IActiveWindowTrackingService _activeWindowTrackingService;
    private readonly ICurrentUserService _currentUserService;
    private readonly IGameKillSweepService _gameKillSweepService;
    private BreakEnforcement _enforcement = BreakEnforcement.Warning;
    private bool _hasNotifiedBreakStart;
    /// <summary>
    /// Starts at the cooldown so the first break-start notice is not held back.
    /// </summary>
    private int _ticksSinceBreakStartNotice = BreakStartNoticeCooldownTicks;
    public event Action DataUpdated;

    public BreakTimerService(IUsageStorageService usageStorageService,
       IUsageSettingsService settingsService,
       IAppNotificationService appNotificationService,
       IFullscreenNotificationService fullscreenNotificationService,
       IActiveWindowTrackingService activeWIndowTrackingService,
       ICurrentUserService currentUserService,
       IGameKillSweepService gameKillSweepService)
    {
        _usageStorageService = usageStorageService;
        _settingsService = settingsService;
        // Data is the property generated from _data, whose initializer has already run, so it is
        // non-null here.
        Data.GameDuration = TimeSpan.Zero;
        OnPropertyChanged(nameof(Data.GameDuration));
        _appNotificationService = appNotificationService;
        _fullscreenNotificationService = fullscreenNotificationService;
        _activeWindowTrackingService = activeWIndowTrackingService;
        _currentUserService = currentUserService;
        _gameKillSweepService = gameKillSweepService;
    }

    public void Run()
    {
        // Settings are read again on every tick, so changes to the stored keys take effect within
        // one minute.
        GetBreakTimeSettings();

        if (Data.IsDisabled)
        {
            // While disabled, all break flags are cleared and game blocking is lifted, so no state
            // from an earlier break remains.
            Data.IsBreak = false;
            Data.IsBreakDirty = false;
            Data.IsPaused = false;
            OnPropertyChanged(nameof(Data.IsBreak));
            OnPropertyChanged(nameof(Data.IsBreakDirty));
            OnPropertyChanged(nameof(Data.IsPaused));
            _gameKillSweepService.SetBreakBlocked(false);
            return;
        }

        var isGaming = _activeWindowTrackingService.GetIsCurrentAppGame();

        _ticksSinceBreakStartNotice++;

        // The branch is chosen from the state before this minute is added.
        if (GetIsBreak())
        {
            TrackBreakMinute(isGaming);
        }
        else
        {
            TrackPlayMinute(isGaming);
        }

        // Recomputed because the minute just tracked may have reached the play interval or,
        // through Clear, ended the break.
        GetIsBreak();

        SetIsBreakDirty(isGaming);

        SetIsPaused(isGaming);

        SetRemainingGameTime();

        SetRemainingBreakTime();

        // Games are blocked only during a break under ForceShutdown; every other case unblocks.
        _gameKillSweepService.SetBreakBlocked(Data.IsBreak && _enforcement == BreakEnforcement.ForceShutdown);

        DataUpdated?.Invoke();
    }

    public TimeSpan GetDuration()
    {
        return Data.IsBreak ? Data.BreakDuration : Data.GameDuration;
    }

    public int GetInterval()
    {
        return Data.IsBreak ? Data.BreakInterval : Data.GameTimeInterval;
    }

    public bool GetIsDisabled()
    {
        return Data.IsDisabled;
    }

    public string GenerateDisplayInfo()
    {
        var state = Data.IsBreak ? "Break over in " : "Next break in ";

        var remainingTime = Data.IsBreak ? Data.RemainingBrakeTime : Data.RemainingGameTime;

        // Example: 1 hour 30 minutes left before the break gives "Next break in 1 hour and 30
        // minutes".
        state += $"{remainingTime.Hours} hour{(remainingTime.Hours > 1 ? "s" : "")} and {remainingTime.Minutes} minute{(remainingTime.Minutes > 1 ? "s" : "")}";

        if (Data.IsBreakDirty) state += $". Please take a break...";

        return state;
    }

    private void TrackPlayMinute(bool isGaming)
    {
        // A gaming minute adds play time and resets the run of non-gaming minutes.
        if (isGaming)
        {
            Data.EarlyBreakDuration = TimeSpan.Zero;
            OnPropertyChanged(nameof(Data.EarlyBreakDuration));
            UpdateGameDuration();
        }
        else
        {
            // A non-gaming minute outside a break adds to the early-break run. Once that run
            // reaches the break length, Clear resets the cycle, so a long enough voluntary pause
            // counts as the break. Example: with BreakInterval 15, the 15th non-gaming minute in a
            // row resets everything.
            Data.EarlyBreakDuration = Data.EarlyBreakDuration.Add(TimeSpan.FromMinutes(1));

            OnPropertyChanged(nameof(Data.EarlyBreakDuration));

            if (Data.EarlyBreakDuration.TotalMinutes >= Data.BreakInterval)
            {
                Clear();
            }
        }
    }

    private void TrackBreakMinute(bool isGaming)
    {
        // Only minutes away from games count toward the break, so gaming during a break prolongs
        // it.
        if (!isGaming)
        {
            UpdateBreakDuration();
        }

        ValidateBreakTime();
    }

    private void ValidateGameTime()
    {
        // Remaining play minutes; the warning fires once, when this falls inside the lead time.
        // Example: interval 45, lead 5, 41 minutes played gives 4, so "4 minutes" is shown.
        var remainingMinutes = Data.GameTimeInterval - Data.GameDuration.TotalMinutes;

        if (remainingMinutes > 0 &&
            remainingMinutes <= Data.BreakTimeWarningInterval &&
            !Data.IsBreak &&
            !Data.HasBeenWarned)
        {
            Data.HasBeenWarned = true;

            // Rounded up and at least 1, so a fractional remainder never shows as "0 minutes".
            var displayMinutes = Math.Max(1, (int)Math.Ceiling(remainingMinutes));
            var warningTime = displayMinutes == 1 ? "1 minute" : $"{displayMinutes} minutes";
            // The fullscreen notice is skipped under Info enforcement.
            ShowBreakNotification($"You have {warningTime} left before the break time starts.", _enforcement != BreakEnforcement.Info);

            OnPropertyChanged(nameof(Data.HasBeenWarned));
        }
    }

    private void UpdateGameDuration()
    {
        Data.GameDuration = Data.GameDuration.Add(TimeSpan.FromMinutes(1));

        // Persisted at once so a restart resumes from the same play count.
        _usageStorageService.SaveBreakGameTimeUsageInfo(Data.GameDuration);

        SetRemainingGameTime();

        ValidateGameTime();

        OnPropertyChanged(nameof(Data.GameDuration));
    }

    private void UpdateBreakDuration()
    {
        Data.BreakDuration = Data.BreakDuration.Add(TimeSpan.FromMinutes(1));

        _usageStorageService.SaveBreakTimeUsageInfo(Data.BreakDuration);

        OnPropertyChanged(nameof(Data.BreakDuration));
    }

    private void ShowBreakNotification(string message, bool showFullscreen)
    {
        try
        {
            // Uses the current thread's queue on first use; when called off that thread, the call
            // re-posts itself and returns.
            _dispatcherQueue ??= DispatcherQueue.GetForCurrentThread();
            if (_dispatcherQueue is not null && !_dispatcherQueue.HasThreadAccess)
            {
                _dispatcherQueue.TryEnqueue(() => ShowBreakNotification(message, showFullscreen));
                return;
            }
        }
        catch (System.Runtime.InteropServices.COMException)
        {
            // No dispatcher queue available on this thread; fall through and invoke synchronously.
        }

        // The toast is always shown; fullscreen needs both the caller's flag and the
        // FullscreenNotificationsEnabled setting, which defaults to true.
        _appNotificationService.Show(ResourceExtensions.GenerateToastPayload(message, AppContext.BaseDirectory));
        if (showFullscreen && _settingsService.GetSettingsBool("FullscreenNotificationsEnabled", true))
            _fullscreenNotificationService.ShowFullscreenNotification(message);
    }

    private void SetRemainingGameTime()
    {
        Data.RemainingGameTime = TimeSpan.FromMinutes(Data.GameTimeInterval - Data.GameDuration.TotalMinutes);

        OnPropertyChanged(nameof(Data.RemainingGameTime));
    }

    private void SetRemainingBreakTime()
    {
        Data.RemainingBrakeTime = TimeSpan.FromMinutes(Data.BreakInterval - Data.BreakDuration.TotalMinutes);

        OnPropertyChanged(nameof(Data.RemainingBrakeTime));
    }

    private void ValidateBreakTime()
    {
        // The break ends once its counted minutes reach BreakInterval, and Clear starts the next
        // play cycle.
        if (Data.BreakDuration.TotalMinutes >= Data.BreakInterval)
        {
            ShowBreakNotification("Break is Over! Happy Gaming!", false);

            Clear();
        }
    }

    private void Clear()
    {
        // Resets both counters, the warning flag and the notice state, and clears the persisted
        // values too; otherwise the next settings reload would bring the old durations back.
        Data.GameDuration = TimeSpan.Zero;

        Data.BreakDuration = TimeSpan.Zero;

        Data.RemainingGameTime = TimeSpan.Zero;

        Data.EarlyBreakDuration = TimeSpan.Zero;

        Data.HasBeenWarned = false;
        _hasNotifiedBreakStart = false;
        // Set back to the threshold so the next break's start notice can show at once.
        _ticksSinceBreakStartNotice = BreakStartNoticeCooldownTicks;

        _usageStorageService.ClearBreakGameTimeUsageInfo();
        _usageStorageService.ClearBreakTimeUsageInfo();

        OnPropertyChanged(nameof(Data));
    }

    private bool GetIsBreak()
    {
        // A break is derived purely from play minutes reaching the interval; nothing else sets the
        // flag.
        Data.IsBreak = Data.GameDuration.TotalMinutes >= Data.GameTimeInterval;

        OnPropertyChanged(nameof(Data.IsBreak));

        return Data.IsBreak;
    }

    private bool SetIsBreakDirty(bool isGaming)
    {
        // "Dirty" means a game is in front during a break.
        Data.IsBreakDirty = isGaming && Data.IsBreak;

        OnPropertyChanged(nameof(Data.IsBreakDirty));

        // Leaving the dirty state re-arms the notice, so gaming again during the same break can
        // notify again, subject to the cooldown.
        if (!Data.IsBreakDirty)
        {
            _hasNotifiedBreakStart = false;
        }
        else if (!_hasNotifiedBreakStart && _ticksSinceBreakStartNotice >= BreakStartNoticeCooldownTicks)
        {
            _hasNotifiedBreakStart = true;
            _ticksSinceBreakStartNotice = 0;
            var message = _enforcement == BreakEnforcement.ForceShutdown
                ? "Break time has started. Your game will be closed."
                : "Break time has started, please turn off your game.";
            ShowBreakNotification(message, _enforcement != BreakEnforcement.Info);
        }

        return Data.IsBreakDirty;
    }

    private void SetIsPaused(bool isGaming)
    {
        // Paused means neither gaming nor on break, so play time is not advancing.
        Data.IsPaused = !isGaming && !Data.IsBreak;

        OnPropertyChanged(nameof(Data.IsPaused));
    }

    /// <summary>
    /// Two sources: the per-user legacy keys win when their enabled flag is set; otherwise the
    /// break timer inside the stored usage limits JSON is used, and without one the feature is
    /// disabled.
    /// </summary>
    private void GetBreakTimeSettings()
    {
        var legacyUserId = _currentUserService.GetFamilyUserId();
        var legacyEnabled = _settingsService.GetSettingsBool(legacyUserId + "IsBreakEnabled", false);
        var legacyInterval = _settingsService.GetSettingsInt(legacyUserId + "BreakInterval", 45);
        var legacyLeadTime = _settingsService.GetSettingsInt(legacyUserId + "BreakLeadTime", 5);
        var legacyDuration = _settingsService.GetSettingsInt(legacyUserId + "BreakDuration", 15);
        // Enforcement is always taken from the legacy key, whichever source supplies the
        // intervals.
        _enforcement = ParseEnforcement(_settingsService.GetSettings<string>(legacyUserId + "BreakEnforcement", "Warning"));

        if (legacyEnabled)
        {
            // Each value is floored at 1 minute, so a zero or negative setting cannot make every
            // tick a break.
            Data.GameTimeInterval = Math.Max(1, legacyInterval);
            Data.BreakTimeWarningInterval = Math.Max(1, legacyLeadTime);
            Data.BreakInterval = Math.Max(1, legacyDuration);
            // Counters are reloaded from storage, with zero when nothing is saved.
            Data.GameDuration = _usageStorageService.LoadBreakGameTimeUsageInfo() ?? TimeSpan.Zero;
            Data.BreakDuration = _usageStorageService.LoadBreakTimeUsageInfo() ?? TimeSpan.Zero;
            Data.IsDisabled = false;
        }
        else
        {
            var usageLimitsId = _settingsService.GetSettings(legacyUserId + "UsageLimitsId", string.Empty);
            var limits = _settingsService.GetSettingsJSON<FamilyMemberUsageLimits>(usageLimitsId);
            var breakTimer = limits?.BreakTimer;
            if (breakTimer != null && breakTimer.IsEnabled)
            {
                // Interval is multiplied by 60 into the minute units that GameTimeInterval is
                // compared in; for example, an Interval of 2 gives 120.
                Data.GameTimeInterval = Math.Max(1, breakTimer.Interval) * 60;
                Data.BreakTimeWarningInterval = Math.Max(1, breakTimer.LeadTime);
                Data.BreakInterval = Math.Max(1, breakTimer.Duration);
                Data.GameDuration = _usageStorageService.LoadBreakGameTimeUsageInfo() ?? TimeSpan.Zero;
                Data.BreakDuration = _usageStorageService.LoadBreakTimeUsageInfo() ?? TimeSpan.Zero;
                Data.IsDisabled = false;
            }
            else
            {
                Data.IsDisabled = true;
            }
        }

        OnPropertyChanged(nameof(Data.GameTimeInterval));
        OnPropertyChanged(nameof(Data.BreakTimeWarningInterval));
        OnPropertyChanged(nameof(Data.BreakInterval));
        OnPropertyChanged(nameof(Data.BreakInterval));
        OnPropertyChanged(nameof(Data.GameDuration));
        OnPropertyChanged(nameof(Data.BreakDuration));
        OnPropertyChanged(nameof(Data.IsDisabled));
    }

    private static BreakEnforcement ParseEnforcement(string value)
    {
        // Trimmed and case-insensitive: "ForceShutdown" or "Block" map to ForceShutdown and "Info"
        // to Info, and anything else, null included, falls back to Warning.
        var normalized = value?.Trim();
        if (normalized is not null &&
            (normalized.Equals("ForceShutdown", StringComparison.OrdinalIgnoreCase) ||
             normalized.Equals("Block", StringComparison.OrdinalIgnoreCase)))
        {
            return BreakEnforcement.ForceShutdown;
        }

        if (normalized is not null && normalized.Equals("Info", StringComparison.OrdinalIgnoreCase))
        {
            return BreakEnforcement.Info;
        }

        return BreakEnforcement.Warning;
    }

    public bool GetIsBreakTimerVisible()
    {
        // Visibility just mirrors the activation flag loaded by FetchActivationSettings.
        Data.IsBreakTimerVisible = Data.ActivateBreakTimer;

        OnPropertyChanged(nameof(Data.IsBreakTimerVisible));

        return Data.IsBreakTimerVisible;
    }

    public void FetchActivationSettings()
    {
        var familyRole = _currentUserService.GetFamilyRole();

        // Only a child's activation flag is read; for other roles ActivateBreakTimer keeps its
        // previous value.
        if (familyRole.Equals(FamilyRole.Child))
        {
            var userId = _currentUserService.GetFamilyUserId();

            Data.ActivateBreakTimer = _settingsService.GetSettingsBool(userId + "IsBreakEnabled", false);

            OnPropertyChanged(nameof(Data.ActivateBreakTimer));
        }
    }

    public void CheckForBreak()
    {
        // Break monitoring is child-only — parents/adults never get a break.
        if (Data.ActivateBreakTimer && _currentUserService.IsChild())
        {
            // Run updates all break state before the display text is built from it.
            Run();

            Data.IsDisabled = GetIsDisabled();

            Data.BreakTimeText = GenerateDisplayInfo();
        }
        else
        {
            // Outside an active child session the timer is hidden and disabled, the break count is
            // reset and game blocking is lifted.
            Data.IsBreakTimerVisible = false;

            Data.IsDisabled = true;

            Data.BreakDuration = TimeSpan.Zero;
            _gameKillSweepService.SetBreakBlocked(false);
        }

        OnPropertyChanged(nameof(Data.IsDisabled));
        OnPropertyChanged(nameof(Data.BreakTimeText));
        OnPropertyChanged(nameof(Data.IsBreakTimerVisible));
    }

    /// <summary>
    /// Info shows only toasts, Warning adds the fullscreen notice, and ForceShutdown also blocks
    /// games during a break and changes the start message.
    /// </summary>
    private enum BreakEnforcement
    {
        Info,
        Warning,
        ForceShutdown
    }

    /// <summary>
    /// The toolkit generator turns this field into the observable Data property used throughout.
    /// </summary>
    [ObservableProperty]
    private BreakTimerData _data = new BreakTimerData();
}
