using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using AlriTra.Contracts.Services;
using AlriTra.Contracts.ViewModels;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Contracts.Services.V2;
using AlriTra.Core.Exceptions;
using AlriTra.Core.Models.Family;
using AlriTra.Core.Models;
using AlriTra.Core.Services.DTO.V2.Settings;
using AlriTra.Core.Services.DTO.V2.Subscription;
using AlriTra.Core.Services.DTO.V2.Usage;
using AlriTra.Helpers;
using AlriTra.Models;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using MinuteOption = AlriTra.ViewModels.ChildScheduleViewModel.MinuteOption;

namespace AlriTra.ViewModels;

/// <summary>
/// ViewModel for managing child controls (app restrictions, break reminders and time bank)
/// </summary>
public partial class ChildControlsViewModel : ObservableObject, INavigationAware
{
    private const string TimeBankEnabledKey = "time_bank_enabled";
    private readonly ISettingsServiceV2 _settingsServiceV2;
    private readonly ITimeBankService _timeBankService;
    private readonly IFamilyServiceV2 _familyServiceV2;
    private readonly ILocalSettingsService _localSettingsService;
    private readonly INavigationService _navigationService;
    private readonly IUsageSettingsService _usageSettingsService;
    private readonly IFamilyFeaturesService _familyFeaturesService;
    private readonly ILogger<ChildControlsViewModel> _logger;
    private readonly IOverviewSnapshotCoordinator? _overviewSnapshotCoordinator;
    private readonly ILandingPageCache? _landingPageCache;
    private FamilyMemberCard? _card;
    private string? _familyId;
    private UpdateApplicationRestrictionsDTO? _currentRestrictions;
    private UpdateBreakTimerSettingsDTO? _lastBreakSettings;

    /// <summary>
    /// True while loading data
    /// </summary>
    [ObservableProperty]
    private bool _isLoading;

    /// <summary>
    /// Gets the member card being managed.
    /// </summary>
    public FamilyMemberCard? MemberCard => _card;

    /// <summary>
    /// Exposes navigation for XAML targets that must be bound to the app-wide navigation state.
    /// </summary>
    public INavigationService NavigationServiceInstance => _navigationService;

    /// <summary>
    /// Always false: ChildControlsViewModel is the parent-mode child overview screen.
    /// </summary>
    public bool IsChildMode => false;

    /// <summary>
    /// True when the app restriction module is enabled.
    /// </summary>
    public bool BlockingModuleEnabled => ChildControlsFeatureFlags.BlockingModuleEnabled;

    /// <summary>
    /// True when the app restriction module is not yet available.
    /// </summary>
    public bool BlockingComingSoon => !ChildControlsFeatureFlags.BlockingModuleEnabled;

    /// <summary>
    /// True when the child's time bank is not paused. Inverse of <see cref="IsTimeBankPaused"/>.
    /// </summary>
    public bool IsTimeBankNotPaused => !IsTimeBankPaused;

    /// <summary>
    /// Last non-zero warning lead time used so re-enabling notifications restores the parent's
    /// previous choice instead of forcing a fixed default.
    /// </summary>
    private int _warningMinutesWhenNotificationsWereOn = 5;

    /// <summary>
    /// Observable collection of family members
    /// </summary>
    public ObservableCollection<FamilyMemberCard> FamilyMembers { get; } = new();

    /// <summary>
    /// Observable collection of blocked apps
    /// </summary>
    public ObservableCollection<AppRestrictionItem> BlockedApps { get; } = new();

    /// <summary>
    /// Observable collection of blocked categories
    /// </summary>
    public ObservableCollection<AppRestrictionItem> BlockedCategories { get; } = new();

    /// <summary>
    /// Break frequency in minutes
    /// </summary>
    [ObservableProperty]
    private int _breakFrequencyMinutes = 45;

    /// <summary>
    /// Break warning lead time in minutes
    /// </summary>
    [ObservableProperty]
    private int _breakWarningMinutes = 5;

    /// <summary>
    /// Break duration in minutes
    /// </summary>
    [ObservableProperty]
    private int _breakDurationMinutes = 15;

    /// <summary>
    /// Minutes of play before the first break.
    /// </summary>
    [ObservableProperty]
    private int _breakStartAfterMinutes = 60;

    /// <summary>
    /// Available break frequency options (from 15 min to 8 hr).
    /// </summary>
    public IReadOnlyList<MinuteOption> FrequencyMinuteOptions { get; } = new[]
    {
        new MinuteOption("Every 15 min", 15),
        new MinuteOption("Every 30 min", 30),
        new MinuteOption("Every 45 min", 45),
        new MinuteOption("Every 1 hour", 60),
        new MinuteOption("Every 1 hr 30 min", 90),
        new MinuteOption("Every 2 hours", 120),
        new MinuteOption("Every 3 hours", 180),
        new MinuteOption("Every 4 hours", 240),
        new MinuteOption("Every 6 hours", 360),
        new MinuteOption("Every 8 hours", 480),
    };

    /// <summary>
    /// Break duration options (5-minute multiples from 5 min to 60 min).
    /// </summary>
    public IReadOnlyList<MinuteOption> DurationMinuteOptions { get; } =
        Enumerable.Range(1, 12).Select(i => i * 5).Select(m => new MinuteOption($"{m} min break", m)).ToList();

    /// <summary>
    /// Warning-before-break options. The 0 ("No warning") entry is intentionally omitted because
    /// the dedicated warning Toggle owns the on/off decision; this list only carries the
    /// positive lead-time durations the parent can choose from when warnings are enabled.
    /// </summary>
    public IReadOnlyList<int> WarningMinuteOptions { get; } = new[] { 1, 2, 3, 4, 5, 10, 15, 20, 25, 30 };

    /// <summary>
    /// Options for how much play time passes before breaks start.
    /// </summary>
    public IReadOnlyList<BreakStartAfterOption> BreakStartAfterOptions { get; } = BuildBreakStartAfterOptions();

    /// <summary>
    /// Separate warning notification switch. When off, the persisted lead time is 0 while
    /// <see cref="BreakWarningMinutes"/> keeps the parent's last choice.
    /// </summary>
    [ObservableProperty]
    private bool _breakWarningNotificationEnabled = true;

    /// <summary>
    /// True when the parent toggle has break reminders enabled (breaks can fire). Bound to Enabled of dependent cards.
    /// </summary>
    [ObservableProperty]
    private bool _breakRemindersEnabled;

    /// <summary>
    /// True when enforcement is forced shutdown (or block). False maps to warning only.
    /// </summary>
    [ObservableProperty]
    private bool _forcedShutdownEnabled;

    /// <summary>
    /// Break-only exemption for this child.
    /// Stored inverted on the wire as <code>ExemptUserIds</code>.
    /// </summary>
    [ObservableProperty]
    private bool _breakAppliesToChild = true;

    /// <summary>
    /// True when the parent can edit the warning lead time. Locked off while breaks or warning
    /// notifications are disabled.
    /// </summary>
    [ObservableProperty]
    private bool _canEditBreakWarningMinutes = true;

    /// <summary>
    /// True if break reminders failed to load/save.
    /// </summary>
    [ObservableProperty]
    private bool _hasBreakRemindersError;

    /// <summary>
    /// True when the parent's subscription does not include Time Bank — services return
    /// entitlement_missing which the UI surfaces as a soft upgrade prompt instead of a hard error.
    /// </summary>
    [ObservableProperty]
    private bool _showTimeBankUpgrade;

    /// <summary>
    /// Formatted screen time bank balance
    /// </summary>
    [ObservableProperty]
    private string _screenTimeBankBalance = "0 min";

    /// <summary>
    /// Formatted screen time weekly change (e.g. "+30m" or "-15m")
    /// </summary>
    [ObservableProperty]
    private string _screenTimeWeeklyChange = "+0m";

    /// <summary>
    /// Formatted game time bank balance
    /// </summary>
    [ObservableProperty]
    private string _gameTimeBankBalance = "0 min";

    /// <summary>
    /// Formatted game time weekly change
    /// </summary>
    [ObservableProperty]
    private string _gameTimeWeeklyChange = "+0m";

    /// <summary>
    /// Description of the time bank pause, empty when not paused.
    /// </summary>
    [ObservableProperty]
    private string _timeBankPausedText = string.Empty;

    /// <summary>
    /// Child name for title
    /// </summary>
    [ObservableProperty]
    private string _childName = string.Empty;

    /// <summary>
    /// True when the child's time bank is paused.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsTimeBankNotPaused))]
    private bool _isTimeBankPaused;

    /// <summary>
    /// True while applying loaded values so break settings are not persisted back.
    /// </summary>
    private bool _isInitializing;

    /// <summary>
    /// True if an app restriction update failed to load/save (e.g. server error or offline).
    /// Starts false; set true only when a fetch/save fails so the error UI does not show on first load.
    /// </summary>
    [ObservableProperty]
    private bool _hasAppRestrictionsError;

    /// <summary>
    /// True if balance/time bank failed to load (e.g. server error or offline). Starts false.
    /// </summary>
    [ObservableProperty]
    private bool _hasTimeBankError;

    public ChildControlsViewModel(
        ISettingsServiceV2 settingsServiceV2,
        ITimeBankService timeBankService,
        IFamilyServiceV2 familyServiceV2,
        ILocalSettingsService localSettingsService,
        INavigationService navigationService,
        IUsageSettingsService usageSettingsService,
        IFamilyFeaturesService familyFeaturesService,
        ILogger<ChildControlsViewModel> logger,
        IOverviewSnapshotCoordinator? overviewSnapshotCoordinator = null,
        ILandingPageCache? landingPageCache = null)
    {
        _settingsServiceV2 = settingsServiceV2;
        _timeBankService = timeBankService;
        _familyServiceV2 = familyServiceV2;
        _localSettingsService = localSettingsService;
        _navigationService = navigationService;
        _usageSettingsService = usageSettingsService;
        _familyFeaturesService = familyFeaturesService;
        _logger = logger;
        _overviewSnapshotCoordinator = overviewSnapshotCoordinator;
        _landingPageCache = landingPageCache;
    }

    /// <summary>
    /// Called when page is navigated to. Loads the controls for the given member card.
    /// </summary>
    public async void OnNavigatedTo(object parameter)
    {
        // A missing or wrong-typed parameter is logged and ignored, and the previously loaded
        // child stays on screen.
        var incoming = parameter as FamilyMemberCard;
        if (incoming == null)
        {
            _logger.LogWarning("ChildControlsViewModel expected FamilyMemberCard parameter.");
            return;
        }

        _card = incoming;
        ChildName = incoming.Name;
        // MemberCard is computed from _card, so its change has to be raised by hand.
        OnPropertyChanged(nameof(MemberCard));

        await LoadControlsAsync();
    }

    public void OnNavigatedFrom()
    {
    }

    private async Task LoadControlsAsync()
    {
        if (_card == null)
        {
            return;
        }

        IsLoading = true;
        HasAppRestrictionsError = false;
        HasBreakRemindersError = false;
        HasTimeBankError = false;
        ShowTimeBankUpgrade = false;

        try
        {
            // Get family ID first
            var family = await _familyServiceV2.GetFamilyAsync();

            if (family == null)
            {
                // The app-restriction error is raised only when that module is shown, so no error
                // appears for a hidden card.
                if (BlockingModuleEnabled)
                {
                    HasAppRestrictionsError = true;
                }
                HasBreakRemindersError = true;
                HasTimeBankError = true;
                return;
            }

            // Every later load and save needs this id. Until it is set, commands that check
            // _familyId do nothing.
            _familyId = family.ToFamilyData().Id.ToString();

            // Family members (read-only context)
            var membersForFamilyList = family.ToFamilyData().Members
                .Where(m => m.Role == FamilyRole.Child)
                .Select(m => FamilyMemberCard.Create(m, 0, 0, 0, 0))
                .ToList();
            FamilyMembers.Clear();
            foreach (var member in membersForFamilyList)
            {
                FamilyMembers.Add(member);
            }

            await CheckTimeBankEntitlementAsync();

            // Each load is independent; run them concurrently.
            var loadTasks = new List<Task> { LoadBreakRemindersAsync() };
            // Depends on the entitlement check above having run first. When the subscription lacks
            // Time Bank, the balance call is skipped and the upgrade prompt shows instead of an
            // error.
            if (!ShowTimeBankUpgrade)
            {
                loadTasks.Add(LoadTimeBankAsync());
            }
            if (BlockingModuleEnabled)
            {
                loadTasks.Add(LoadAppRestrictionsAsync());
            }
            // The three loads write to separate properties, so running them concurrently does not
            // race on shared state. Each load sets its own error flag.
            await Task.WhenAll(loadTasks);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to load controls for {UserId}", _card?.UserId);
            // User feedback for load failure
            if (BlockingModuleEnabled)
            {
                HasAppRestrictionsError = true;
            }
            HasBreakRemindersError = true;
            HasTimeBankError = true;
        }
        finally
        {
            IsLoading = false;
        }
    }

    private async Task LoadAppRestrictionsAsync()
    {
        try
        {
            var response = await _settingsServiceV2.GetApplicationRestrictionsAsync(_familyId!);
            _currentRestrictions = response;

            BlockedApps.Clear();
            BlockedCategories.Clear();

            if (response?.BlockedApps != null)
            {
                foreach (var app in response.BlockedApps)
                {
                    BlockedApps.Add(new AppRestrictionItem
                    {
                        Name = app,
                        Type = "App",
                        IconGlyph = "\uE7FC"
                    });
                }
            }
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to load app restrictions for family {FamilyId}", _familyId);
            HasAppRestrictionsError = true;
        }
    }

    private async Task LoadBreakRemindersAsync()
    {
        // Do not save settings while applying the values just loaded.
        _isInitializing = true;

        try
        {
            // Try to load from API first (single API call - API handles caching)
            // Fall back to cache if API fails (e.g., offline)
            UpdateBreakTimerSettingsDTO? settings = null;

            try
            {
                // A successful server read is written to the per-child cache, so a later offline
                // load can fall back to it.
                settings = await _settingsServiceV2.GetBreakTimerSettingsAsync(_familyId!);

                // Save to cache if successful
                if (settings != null && _card != null)
                {
                    var cacheKey = GetBreakSettingsCacheKey();
                    await _localSettingsService.SaveSettingAsync(cacheKey, settings);
                }
            }
            catch (Exception ex)
            {
                // API failed, try to load from cache as fallback
                _logger.LogWarning(ex, "API call failed for break settings, attempting cache fallback for {UserId}", _card?.UserId);

                if (_card != null)
                {
                    var cacheKey = GetBreakSettingsCacheKey();
                    settings = await _localSettingsService.ReadSettingAsync<UpdateBreakTimerSettingsDTO?>(cacheKey);

                    // Try old cache key format for migration (fallback)
                    if (settings == null)
                    {
                        // Older caches keyed the settings by the card's user id. The current key
                        // prefers the member id (see GetLegacySettingsUserId), so both are tried.
                        var oldCacheKey = $"break_settings_{_card.UserId}";
                        settings = await _localSettingsService.ReadSettingAsync<UpdateBreakTimerSettingsDTO?>(oldCacheKey);
                    }
                }
            }

            if (settings != null)
            {
                _lastBreakSettings = settings;
                BreakRemindersEnabled = settings.IsEnabled;
                // Snaps arbitrary server values onto the listed frequencies. For example, 50
                // becomes 45. On a tie the earlier option wins, so 75 becomes 60 rather than 90.
                BreakFrequencyMinutes = SnapToOption(settings.IntervalMinutes, FrequencyMinuteOptions);
                BreakDurationMinutes = SnapToOption(settings.BreakDurationMinutes, DurationMinuteOptions);
                // A stored 0 means "no warning". The picker still needs a positive value, so it
                // shows 5 and the warning switch below carries the off state.
                var warningMinutes = settings.WarningMinutesBefore > 0 ? settings.WarningMinutesBefore : 5;
                // Clamp to 1–30, then snap to the nearest WarningMinuteOptions entry so the picker
                // can select it. For example, 7 becomes 5 (distance 2, against 3 for 10), and 45
                // clamps to 30.
                BreakWarningMinutes = SnapToOption(Math.Clamp(warningMinutes, 1, 30), WarningMinuteOptions);

                // Seed the last non-zero warning lead time so the user can re-enable warnings later
                // without their previous choice being clobbered by the picker's clamp floor.
                if (settings.WarningMinutesBefore > 0)
                {
                    // Only a positive stored value is remembered. A 0 leaves the previous memory
                    // (default 5) in place for when warnings are re-enabled.
                    _warningMinutesWhenNotificationsWereOn = settings.WarningMinutesBefore;
                }

                // Warning notifications are on iff the saved lead time is positive; 0 means no warning.
                BreakWarningNotificationEnabled = settings.WarningMinutesBefore > 0;
                // Both "ForceShutdown" and "Block" turn the switch on, compared
                // case-insensitively. Saving only ever writes "ForceShutdown" or "Warning", so a
                // stored "Block" is rewritten as "ForceShutdown" on the next save.
                ForcedShutdownEnabled = string.Equals(settings.Enforcement, "ForceShutdown", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(settings.Enforcement, "Block", StringComparison.OrdinalIgnoreCase);
                // The wire format stores the exemption as ExemptUserIds, so "applies to child" is
                // its inverse.
                BreakAppliesToChild = !settings.IsExempt(_card?.UserId);
                SyncLegacyBreakSettings(settings);
            }

            // Runs while the guard is still raised, so assigning BreakStartAfterMinutes here does
            // not trigger a save.
            await LoadBreakStartAfterLocalAsync();
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to load break reminders for {UserId}", _card?.UserId);
            HasBreakRemindersError = true;
        }
        finally
        {
            // Runs even after a failure, so the warning picker's enabled state always matches
            // whatever toggles ended up set. The guard is dropped only after this.
            RefreshCanEditBreakWarningMinutes();
            _isInitializing = false;
        }
    }

    /// <summary>
    /// Locks the warning lead-time picker off when break reminders or warning notifications are
    /// disabled, because there is no warning to show in that state.
    /// </summary>
    private void RefreshCanEditBreakWarningMinutes()
    {
        // There is no warning to show unless reminders and warnings are both on.
        CanEditBreakWarningMinutes = BreakRemindersEnabled && BreakWarningNotificationEnabled;
    }

    private async Task LoadTimeBankAsync()
    {
        try
        {
            if (_card == null || _familyId == null)
            {
                return;
            }

            var response = await _timeBankService.GetBalancesAsync(_card.UserId, _familyId);

            // Missing response or balance fields show as zero rather than as an error.
            var screenTimeMinutes = response?.Balances?.ScreenTime ?? 0;
            var gameTimeMinutes = response?.Balances?.GameTime ?? 0;
            ScreenTimeBankBalance = FormatBalance(screenTimeMinutes);
            GameTimeBankBalance = FormatBalance(gameTimeMinutes);

            var screenTimeThisWeek = response?.Balances?.ScreenTimeThisWeek ?? 0;
            var gameTimeThisWeek = response?.Balances?.GameTimeThisWeek ?? 0;
            ScreenTimeWeeklyChange = FormatWeeklyChange(screenTimeThisWeek);
            GameTimeWeeklyChange = FormatWeeklyChange(gameTimeThisWeek);

            IsTimeBankPaused = response?.IsPaused ?? false;
            // The pause text is built only while the bank is paused, so an unpaused bank always
            // shows empty text.
            TimeBankPausedText = IsTimeBankPaused
                ? TimeBankPauseText.Describe(response?.PausedThroughDate, null)
                : string.Empty;
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to load time bank for {UserId}", _card?.UserId);
            HasTimeBankError = true;
        }
    }

    /// <summary>
    /// Handle break reminders toggle (isEnabled): persist to backend and to services.
    /// </summary>
    partial void OnBreakRemindersEnabledChanged(bool value)
    {
        RefreshCanEditBreakWarningMinutes();
        if (!_isInitializing)
        {
            // Fire-and-forget: PersistBreakSettingsAsync catches its own exceptions and reports
            // them through HasBreakRemindersError.
            _ = PersistBreakSettingsAsync();
        }
    }

    partial void OnBreakFrequencyMinutesChanged(int value)
    {
        if (!_isInitializing)
        {
            _ = PersistBreakSettingsAsync();
        }
    }

    partial void OnBreakWarningMinutesChanged(int value)
    {
        if (!_isInitializing)
        {
            _ = PersistBreakSettingsAsync();
        }
    }

    partial void OnBreakDurationMinutesChanged(int value)
    {
        if (!_isInitializing)
        {
            _ = PersistBreakSettingsAsync();
        }
    }

    /// <summary>
    /// Reacts to the parent flipping the warning-notification switch. Turning notifications on
    /// restores the last non-zero lead time (defaulting to 5 minutes if none was ever set);
    /// turning them off DOES NOT clear <see cref="BreakWarningMinutes"/> — it remembers the
    /// last non-zero value in <see cref="_warningMinutesWhenNotificationsWereOn"/> instead, so
    /// flipping the switch back on never loses the parent's previous choice.
    /// </summary>
    partial void OnBreakWarningNotificationEnabledChanged(bool value)
    {
        if (_isInitializing)
        {
            return;
        }

        if (value)
        {
            if (BreakWarningMinutes <= 0)
            {
                // Raise the guard so the lead time restored here does not start its own save
                // through OnBreakWarningMinutesChanged. The one save at the end of this method
                // covers both the switch and the restored minutes.
                _isInitializing = true;
                // Restores the remembered lead time, clamped to the picker's 1–30 range and
                // snapped to a listed option. For example, a remembered 45 becomes 30.
                BreakWarningMinutes = SnapToOption(Math.Clamp(_warningMinutesWhenNotificationsWereOn, 1, 30), WarningMinuteOptions);
                _isInitializing = false;
            }
        }
        else if (BreakWarningMinutes > 0)
        {
            // Remember the current lead time before the switch goes off, so turning it back on
            // restores this value. BreakWarningMinutes itself keeps its value while the switch is
            // off.
            _warningMinutesWhenNotificationsWereOn = BreakWarningMinutes;
        }

        RefreshCanEditBreakWarningMinutes();
        // This runs outside the per-field guard because the early return above already skips it
        // during load. The persisted lead time becomes 0 while the switch is off.
        _ = PersistBreakSettingsAsync();
    }

    partial void OnForcedShutdownEnabledChanged(bool value)
    {
        if (!_isInitializing)
        {
            _ = PersistBreakSettingsAsync();
        }
    }

    partial void OnBreakAppliesToChildChanged(bool value)
    {
        if (!_isInitializing)
        {
            _ = PersistBreakSettingsAsync();
        }
    }

    partial void OnBreakStartAfterMinutesChanged(int value)
    {
        if (!_isInitializing)
        {
            // Break start-after is not part of the server DTO. It is kept only in local settings,
            // and the other break fields are saved again alongside it.
            _ = PersistBreakSettingsAsync();
            _ = SaveBreakStartAfterLocalAsync();
        }
    }

    /// <summary>
    /// Probes the family's feature flags to decide whether the subscription includes Time Bank.
    /// Designed to be best-effort: a 403 here also flips ShowTimeBankUpgrade so the UI surfaces the
    /// soft upgrade prompt before the user even attempts a time-bank-only call.
    /// </summary>
    private async Task CheckTimeBankEntitlementAsync()
    {
        try
        {
            var response = await _familyFeaturesService.GetFamilyFeaturesAsync(_familyId!);
            // The feature key is matched case-insensitively. If several entries match, the first
            // one wins.
            var flag = response?.Features?.FirstOrDefault(f =>
                string.Equals(f.FeatureKey, TimeBankEnabledKey, StringComparison.OrdinalIgnoreCase));

            // Only an explicit false reading flips the banner; a missing flag leaves it to the
            // time bank services to report entitlement_missing.
            if (flag?.BoolValue == false)
            {
                ShowTimeBankUpgrade = true;
            }
        }
        catch (RequestException ex) when (string.Equals(ex.ErrorCode, "entitlement_missing", StringComparison.OrdinalIgnoreCase)
            || ex.HttpStatusCode == HttpStatusCode.Forbidden)
        {
            ShowTimeBankUpgrade = true;
        }
        catch
        {
            // Lookup failure is non-fatal - the time bank service will still surface its own
            // entitlement_missing as a soft prompt the first time it is consulted.
        }
    }

    /// <summary>
    /// Build full settings object from current bindable state and persist to API.
    /// Enforcement is derived from ForcedShutdownEnabled (on = ForceShutdown, off = Warning).
    /// WarningMinutesBefore is derived from BreakWarningNotificationEnabled and
    /// BreakWarningMinutes (off always sends 0, which means "no warning").
    /// Preserves the remaining fields from loaded settings.
    /// </summary>
    private async Task PersistBreakSettingsAsync()
    {
        if (_card == null)
        {
            return;
        }

        // Keeps the interval within 1–480 minutes, the range of FrequencyMinuteOptions.
        var frequencyMinutes = Math.Clamp(BreakFrequencyMinutes, 1, 480);
        // While the warning switch is off, 0 is sent to mean "no warning", and BreakWarningMinutes
        // keeps the parent's choice for later.
        var warningLeadMinutes = BreakWarningNotificationEnabled
            ? Math.Clamp(BreakWarningMinutes, 1, 30)
            : 0;
        var enforcement = ForcedShutdownEnabled ? "ForceShutdown" : "Warning";
        // Used when nothing was ever loaded or cached. Its fields are overwritten below except for
        // the name, description and trailing values, which are kept from loaded settings when they
        // exist.
        var design = _lastBreakSettings ?? new UpdateBreakTimerSettingsDTO(false, "Warning", "Break Timer", "", 45, 15, 5, false, null, null, null);
        var settings = design with
        {
            IsEnabled = BreakRemindersEnabled,
            Enforcement = enforcement,
            IntervalMinutes = frequencyMinutes,
            BreakDurationMinutes = Math.Clamp(BreakDurationMinutes, 1, 60),
            WarningMinutesBefore = warningLeadMinutes,
            ExemptUserIds = string.IsNullOrEmpty(_card.UserId)
                ? design.ExemptUserIds
                : design.WithExemption(_card.UserId, !BreakAppliesToChild),
        };

        try
        {
            // The cache and the legacy keys are updated before the server call. If the call is
            // queued offline or fails, the local state and the enforcement keys still hold the new
            // settings.
            var cacheKey = GetBreakSettingsCacheKey();
            await _localSettingsService.SaveSettingAsync(cacheKey, settings);
            _lastBreakSettings = settings;
            SyncLegacyBreakSettings(settings);

            // If the family never loaded, the change stays local and is not sent.
            if (_familyId != null)
            {
                await _settingsServiceV2.UpdateBreakTimerSettingsAsync(settings, _familyId);
            }
        }
        catch (OfflineRequestQueuedException)
        {
            // Queued for sync when back online (cache is already updated)
            _logger.LogInformation("Break settings queued offline for {UserId}", _card.UserId);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to persist break settings for {UserId}", _card.UserId);
            HasBreakRemindersError = true;
        }
    }

    private string GetBreakSettingsCacheKey() => $"break_settings_{GetLegacySettingsUserId()}";

    /// <summary>
    /// Resolves the user id used for per-child cache keys and legacy settings keys,
    /// preferring the member id over the card's user id.
    /// </summary>
    private string GetLegacySettingsUserId()
    {
        // Prefers the member id, so the cache and legacy keys can differ from the card's UserId
        // used in server calls.
        var userId = _card?.Member?.Id.ToString() ?? _card?.UserId;
        // Returns empty for a missing or blank id. SyncLegacyBreakSettings then writes no keys.
        return string.IsNullOrWhiteSpace(userId) ? string.Empty : userId;
    }

    /// <summary>
    /// Mirrors the break config into the per-user legacy settings keys that the enforcement
    /// side reads.
    /// </summary>
    private void SyncLegacyBreakSettings(UpdateBreakTimerSettingsDTO settings)
    {
        var userId = GetLegacySettingsUserId();
        if (string.IsNullOrWhiteSpace(userId))
        {
            return;
        }

        var intervalMinutes = Math.Clamp(settings.IntervalMinutes, 1, 480);
        // When warnings are off (0 sent), BreakLeadTime still gets the view's lead time.
        // IsWarningEnabled is what tells the enforcement side that no warning should be shown.
        var warningMinutes = settings.WarningMinutesBefore > 0
            ? settings.WarningMinutesBefore
            : Math.Clamp(BreakWarningMinutes, 1, 60);
        // WarningLeadTime always mirrors the picker value, whether or not warnings are on.
        var viewWarningMinutes = Math.Clamp(BreakWarningMinutes, 1, 60);
        var durationMinutes = Math.Clamp(settings.BreakDurationMinutes, 1, 60);

        // ForceShutdown and IsWarningEnabled come from the view's toggles rather than the DTO, so
        // during load they reflect the values just assigned.
        _usageSettingsService.SetSettingsBool(userId + "ForceShutdown", ForcedShutdownEnabled);
        _usageSettingsService.SetSettingsInt(userId + "WarningLeadTime", viewWarningMinutes);
        _usageSettingsService.SetSettingsBool(userId + "IsWarningEnabled", BreakWarningNotificationEnabled);
        // IsBreakEnabled reflects whether this child is exempt, not the settings' IsEnabled flag.
        _usageSettingsService.SetSettingsBool(userId + "IsBreakEnabled", settings.AppliesTo(_card?.UserId));
        _usageSettingsService.SetSettings<string>(userId + "BreakEnforcement", settings.Enforcement ?? "Warning");
        _usageSettingsService.SetSettingsInt(userId + "BreakInterval", intervalMinutes);
        _usageSettingsService.SetSettingsInt(userId + "BreakLeadTime", warningMinutes);
        _usageSettingsService.SetSettingsInt(userId + "BreakDuration", durationMinutes);
    }

    private async Task LoadBreakStartAfterLocalAsync()
    {
        if (_card == null)
        {
            return;
        }

        var cacheKey = GetBreakStartAfterCacheKey();
        var cachedMinutes = await _localSettingsService.ReadSettingAsync<int?>(cacheKey);
        // Only a cached value that matches a listed option is accepted. Anything else, including
        // no cached value, falls back to 60.
        if (cachedMinutes.HasValue && BreakStartAfterOptions.Any(option => option.Minutes == cachedMinutes.Value))
        {
            BreakStartAfterMinutes = cachedMinutes.Value;
            return;
        }

        BreakStartAfterMinutes = 60;
    }

    private async Task SaveBreakStartAfterLocalAsync()
    {
        if (_card == null)
        {
            return;
        }

        await _localSettingsService.SaveSettingAsync(GetBreakStartAfterCacheKey(), BreakStartAfterMinutes);
    }

    private string GetBreakStartAfterCacheKey() => $"break_start_after_{GetLegacySettingsUserId()}";

    private static IReadOnlyList<BreakStartAfterOption> BuildBreakStartAfterOptions()
    {
        return new[]
        {
            new BreakStartAfterOption("Immediately", 0),
            new BreakStartAfterOption("30 minutes of play", 30),
            new BreakStartAfterOption("1 hour of play", 60),
            new BreakStartAfterOption("1 hour 30 minutes of play", 90),
            new BreakStartAfterOption("2 hours of play", 120),
        };
    }

    /// <summary>
    /// Returns the closest value in the given options list to the requested value,
    /// falling back to the value itself if options is empty. Used to map arbitrary
    /// API values onto the picker options so the ComboBox SelectedItem lookup
    /// always finds a supported value.
    /// </summary>
    private static int SnapToOption(int value, IReadOnlyList<int> options)
    {
        // With no options the value passes through unsnapped.
        if (options.Count == 0)
        {
            return value;
        }

        // Strict less-than keeps the earlier option on ties. With a 1–5–10 gap, a request of 3
        // snaps to 2, and 7 snaps to 5.
        var best = options[0];
        var bestDelta = int.MaxValue;
        foreach (var option in options)
        {
            var delta = Math.Abs(option - value);
            if (delta < bestDelta)
            {
                bestDelta = delta;
                best = option;
            }
        }

        return best;
    }

    private static int SnapToOption(int value, IReadOnlyList<ChildScheduleViewModel.MinuteOption> options)
    {
        if (options.Count == 0)
        {
            return value;
        }

        var best = options[0].Minutes;
        var bestDelta = int.MaxValue;
        foreach (var option in options)
        {
            var delta = Math.Abs(option.Minutes - value);
            if (delta < bestDelta)
            {
                bestDelta = delta;
                best = option.Minutes;
            }
        }

        return best;
    }

    [RelayCommand]
    private void OpenSubscriptionPage()
    {
        try
        {
            // Shell execution hands the URL to the system's default browser.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
            {
                FileName = "https://vendor.example/Home/Subscriptions",
                UseShellExecute = true
            });
        }
        catch
        {
            // Best-effort: if the browser can't open, the button simply no-ops.
        }
    }

    [RelayCommand]
    private async Task AddAppAsync(string? appName)
    {
        if (string.IsNullOrWhiteSpace(appName) || _familyId == null)
        {
            return;
        }

        // Add to UI immediately (optimistic update)
        var newApp = new AppRestrictionItem
        {
            Name = appName!,
            Type = "App",
            IconGlyph = "\uE7FC"
        };
        // Optimistic add. On a failed save the item stays in the list and only
        // HasAppRestrictionsError is raised.
        BlockedApps.Add(newApp);

        // Persist to API
        await UpdateRestrictionsAsync();
    }

    [RelayCommand]
    private async Task AddCategoryAsync(string? categoryName)
    {
        if (string.IsNullOrWhiteSpace(categoryName) || _familyId == null)
        {
            return;
        }

        // Add to UI immediately (optimistic update)
        var newCategory = new AppRestrictionItem
        {
            Name = categoryName!,
            Type = "Category",
            IconGlyph = "\uE8FD"
        };
        BlockedCategories.Add(newCategory);

        // Persist to API
        await UpdateRestrictionsAsync();
    }

    [RelayCommand]
    private async Task RemoveRestrictionAsync(AppRestrictionItem item)
    {
        if (item == null || _familyId == null)
        {
            return;
        }

        // Remove from UI immediately (optimistic update)
        if (item.Type == "Category")
        {
            // Items are routed by their Type string. Anything other than "Category" is treated as
            // an app.
            BlockedCategories.Remove(item);
        }
        else
        {
            BlockedApps.Remove(item);
        }

        // Persist to API
        await UpdateRestrictionsAsync();
    }

    private async Task UpdateRestrictionsAsync()
    {
        if (_familyId == null)
        {
            return;
        }

        try
        {
            // Get current BlockedApps and BlockedCategories
            var appsList = BlockedApps.Select(a => a.Name).ToList();
            var categoriesList = BlockedCategories.Select(c => c.Name).ToList();

            // Build UpdateApplicationRestrictionsDTO
            var restrictions = new UpdateApplicationRestrictionsDTO(
                _currentRestrictions?.IsEnabled ?? true,
                _currentRestrictions?.Enforcement ?? "Block",
                "Application Restriction",
                "",
                appsList,
                categoriesList,
                null);

            // Call SettingsServiceV2.UpdateApplicationRestrictionsAsync()
            await _settingsServiceV2.UpdateApplicationRestrictionsAsync(restrictions, _familyId);
            // Kept only after a successful call, so later updates reuse the last confirmed enabled
            // and enforcement values.
            _currentRestrictions = restrictions;
        }
        catch (OfflineRequestQueuedException)
        {
            // ApiClient already queued for background sync.
            _logger.LogInformation("App restriction update queued offline.");
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to update app restrictions for family {FamilyId}", _familyId);
            HasAppRestrictionsError = true;
        }
    }

    /// <summary>
    /// Credits the given number of screen time minutes to the child's time bank.
    /// </summary>
    [RelayCommand]
    private async Task AddScreenTimeAsync(string? minutesStr)
    {
        // Input must parse as a positive whole number. Zero, negative or non-numeric values do
        // nothing.
        if (_card == null || _familyId == null || !int.TryParse(minutesStr, out var minutes) || minutes <= 0)
        {
            return;
        }

        try
        {
            await _timeBankService.AddMinutesAsync(_card.UserId, _familyId, "ScreenTime", minutes, "Manual addition");
            // Reloads the balance from the server rather than adding locally, so the display shows
            // the server's total.
            await LoadTimeBankAsync();
        }
        catch (OfflineRequestQueuedException)
        {
            _logger.LogInformation("Screen time addition queued offline for {UserId}", _card.UserId);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to add screen time for {UserId}", _card.UserId);
            HasTimeBankError = true;
        }
    }

    /// <summary>
    /// Credits the given number of game time minutes to the child's time bank.
    /// </summary>
    [RelayCommand]
    private async Task AddGameTimeAsync(string? minutesStr)
    {
        if (_card == null || _familyId == null || !int.TryParse(minutesStr, out var minutes) || minutes <= 0)
        {
            return;
        }

        try
        {
            await _timeBankService.AddMinutesAsync(_card.UserId, _familyId, "GameTime", minutes, "Manual addition");
            await LoadTimeBankAsync();
        }
        catch (OfflineRequestQueuedException)
        {
            _logger.LogInformation("Game time addition queued offline for {UserId}", _card.UserId);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to add game time for {UserId}", _card.UserId);
            HasTimeBankError = true;
        }
    }

    /// <summary>
    /// Pauses the child's time bank, optionally through the given date.
    /// </summary>
    public async Task PauseTimeBankAsync(DateOnly? pausedThroughDate)
    {
        if (_card == null || _familyId == null)
        {
            return;
        }

        try
        {
            await _timeBankService.PauseAsync(_card.UserId, _familyId, pausedThroughDate);
            // The card and the caches are updated from the request just made, before the reload.
            // If the reload fails, the card still shows the new pause state.
            OnTimeBankPauseChanged(true, pausedThroughDate);
            await LoadTimeBankAsync();
        }
        catch (OfflineRequestQueuedException)
        {
            _logger.LogInformation("Time Bank pause queued offline for {UserId}", _card.UserId);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to pause time bank for {UserId}", _card.UserId);
            HasTimeBankError = true;
        }
    }

    [RelayCommand]
    private async Task ResumeTimeBankAsync()
    {
        if (_card == null || _familyId == null)
        {
            return;
        }

        try
        {
            await _timeBankService.ResumeAsync(_card.UserId, _familyId);
            // Resuming clears the pause date along with the flag.
            OnTimeBankPauseChanged(false, null);
            await LoadTimeBankAsync();
        }
        catch (OfflineRequestQueuedException)
        {
            _logger.LogInformation("Time Bank resume queued offline for {UserId}", _card.UserId);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to resume time bank for {UserId}", _card.UserId);
            HasTimeBankError = true;
        }
    }

    /// <summary>
    /// Applies the pause state to the bound card and invalidates cached parent-side overview
    /// data so the next visit to a landing page re-fetches the new pause state.
    /// </summary>
    private void OnTimeBankPauseChanged(bool paused, DateOnly? pausedThroughDate)
    {
        _card?.ApplyTimeBankPause(paused, pausedThroughDate);
        // Clears parent-side overview snapshots and the landing-page cache, so other screens do
        // not show the old pause state.
        _overviewSnapshotCoordinator?.InvalidateAll();
        _landingPageCache?.ClearParentOverview();
    }

    [RelayCommand]
    private async Task RetryAsync() => await LoadControlsAsync();

    /// <summary>Adds screen time minutes chosen from the Add Screen Time dialog.</summary>
    public Task AddScreenTimeFromDialogAsync(int minutes) => AddScreenTimeAsync(minutes.ToString());

    /// <summary>Adds game time minutes chosen from the Add Game Time dialog.</summary>
    public Task AddGameTimeFromDialogAsync(int minutes) => AddGameTimeAsync(minutes.ToString());

    private static string FormatBalance(int minutes)
    {
        // Zero and negative balances both display as "0m".
        if (minutes <= 0)
        {
            return "0m";
        }

        // Splits whole hours from minutes. For example, 135 becomes "2h 15m", 120 becomes "2h" and
        // 45 becomes "45m".
        var hours = minutes / 60;
        var remainder = minutes % 60;
        if (hours > 0 && remainder > 0)
        {
            return $"{hours}h {remainder}m";
        }

        if (hours > 0)
        {
            return $"{hours}h";
        }

        return $"{remainder}m";
    }

    private static string FormatWeeklyChange(int minutes)
    {
        if (minutes == 0)
        {
            return "+0m";
        }

        // Only positive changes get an explicit sign. For example, 30 becomes "+30m" and 90
        // becomes "+1h 30m".
        var sign = minutes > 0 ? "+" : "";
        var absolute = Math.Abs(minutes);
        var hours = absolute / 60;
        var remainder = absolute % 60;
        if (hours > 0 && remainder > 0)
        {
            return $"{sign}{hours}h {remainder}m";
        }

        if (hours > 0)
        {
            return $"{sign}{hours}h";
        }

        return $"{sign}{remainder}m";
    }
}
