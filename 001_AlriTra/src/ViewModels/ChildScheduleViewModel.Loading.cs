/*
 * Loads and shows one family member's schedule after navigation. OnNavigatedTo sets the mode flags
 * and resolves the member card, then LoadScheduleAsync runs its loaders in a fixed order: family
 * and child cards, presets, the window cap, usage limits (from a local cache if the API call
 * throws), the family time zone, the day grid, scheduled interruptions, the top summary and, for a
 * child, today's meters and next break. PopulateDays turns the limits into seven DayScheduleItem
 * rows and the control state, with day change tracking paused while it does so. Each failure sets
 * HasError and ErrorMessage instead of throwing, and OnNavigatedFrom stops the clock.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using AlriTra.Contracts.Services;
using AlriTra.Contracts.ViewModels;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Contracts.Services.V2;
using AlriTra.Core.Helpers.Time;
using AlriTra.Core.Models.Family;
using AlriTra.Core.Services;
using AlriTra.Core.Services.DTO.V2.Family;
using AlriTra.Core.Services.DTO.V2.SchedulePresets;
using AlriTra.Core.Services.DTO.V2.Settings;
using AlriTra.Core.Services.Time;
using AlriTra.Models;
using AlriTra.Models.SchedulePresets;
using Microsoft.Extensions.Logging;

namespace AlriTra.ViewModels;

public partial class ChildScheduleViewModel : ObservableObject, INavigationAware
{
    /// <summary>
    /// Holds only Child-role members; every load clears it and rebuilds it from cards created with
    /// zero counters.
    /// </summary>
    public ObservableCollection<FamilyMemberCard> FamilyMembers { get; } = new();

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(BreakTimerChildHintText))]
    private string _childName = string.Empty;

    [ObservableProperty]
    private string _timeBankSummaryText = "0m saved";

    [ObservableProperty]
    private string _gameTimeBankText = "0h 00min";

    [ObservableProperty]
    private string _screenTimeBankText = "0h 00min";

    [ObservableProperty]
    private string _presetScheduleStatusText = "Preset: Custom schedule";

    /// <summary>
    /// The break timer values below default to 30, 60 and 5 minutes, and each change re-raises
    /// BreakTimerSummaryText.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(BreakTimerSummaryText))]
    private int _breakFrequencyMinutes = 30;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(BreakTimerSummaryText))]
    private int _breakStartAfterMinutes = 60;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(BreakTimerSummaryText))]
    private int _breakDurationMinutes = 5;

    public ObservableCollection<HouseRuleDTO> ScheduledInterruptionRules { get; } = new();
    public ObservableCollection<ScheduledBreakRow> ScheduledBreakRows { get; } = new();
    public ObservableCollection<ScheduledBreakRow> DraftBreaks { get; } = new();
    /// <summary>
    /// Uses ordinal comparison, so break ids that differ only in case are tracked as separate
    /// entries.
    /// </summary>
    private readonly HashSet<string> _expandedBreakIds = new(StringComparer.Ordinal);

    /// <summary>
    /// Starts true, so the empty state shows until breaks are loaded; each change also re-raises
    /// HasScheduledBreaks.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasScheduledBreaks))]
    private bool _hasNoScheduledBreaks = true;

    [ObservableProperty]
    private string _scheduleToastTitle = string.Empty;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasScheduleToastDetail))]
    private string _scheduleToastDetail = string.Empty;

    /// <summary>
    /// These option lists are built once per instance by static builders and never replaced.
    /// </summary>
    public IReadOnlyList<MinuteOption> FrequencyMinuteOptions { get; } = BuildFrequencyOptions();
    public IReadOnlyList<MinuteOption> DurationMinuteOptions { get; } = BuildDurationOptions();
    public IReadOnlyList<BreakStartAfterOption> BreakStartAfterOptions { get; } = BuildBreakStartAfterOptions();

    [ObservableProperty]
    private bool _masterLimitsEnabled = true;

    [ObservableProperty]
    private bool _dailyLimitsEnabled = true;

    /// <summary>
    /// The enforcement modes below start as warning, and PopulateControlState replaces them with
    /// normalized values on each load.
    /// </summary>
    [ObservableProperty]
    private string _dailyEnforcement = EnforcementWarning;

    [ObservableProperty]
    private string _weeklyEnforcement = EnforcementWarning;

    [ObservableProperty]
    private string _allowedHoursEnforcement = EnforcementWarning;

    /// <summary>
    /// The stored values match the only two strings NormalizeEnforcement returns, so a loaded mode
    /// always has a matching option.
    /// </summary>
    public IReadOnlyList<EnforcementOption> EnforcementOptions { get; } = new[]
    {
        new EnforcementOption("Warn", EnforcementWarning),
        new EnforcementOption("Force stop", EnforcementForceShutdown)
    };

    /// <summary>
    /// Holds 1 until LoadAllowedHoursWindowCapAsync runs during a load.
    /// </summary>
    [ObservableProperty]
    private int _allowedHoursWindowCap = 1;

    /// <summary>
    /// Built for 0 minutes here; RebuildWeeklyOptions replaces both lists once loaded weekly
    /// minutes are known.
    /// </summary>
    private List<WeeklyAllowanceOption> _weeklyScreenOptions = WeeklyAllowanceOption.BuildOptions(0);
    private List<WeeklyAllowanceOption> _weeklyGameOptions = WeeklyAllowanceOption.BuildOptions(0);

    public ObservableCollection<EnforcementSummaryItem> EnforcementSummary { get; } = new();

    [ObservableProperty]
    private string _todayHeadingText = "Today";

    [ObservableProperty]
    private string _todayScreenLeftText = string.Empty;

    [ObservableProperty]
    private string _todayGameLeftText = string.Empty;

    [ObservableProperty]
    private string _todayScreenUsedText = string.Empty;

    [ObservableProperty]
    private string _todayGameUsedText = string.Empty;

    [ObservableProperty]
    private string _weeklyCeilingFooterText = string.Empty;

    [ObservableProperty]
    private string _timeBankChipText = string.Empty;

    [ObservableProperty]
    private string _nextBreakLeadText = string.Empty;

    [ObservableProperty]
    private string _nextBreakDetailText = string.Empty;

    public ObservableCollection<DayScheduleItem> Days { get; } = new();

    /// <summary>
    /// These template defaults differ from loaded days, which fall back to zero limits and
    /// 00:00–23:59 windows when the server sends nothing for a day.
    /// </summary>
    [ObservableProperty]
    private DayScheduleItem _setAllDaysTemplate = new()
    {
        GameTimeLimitMinutes = 60,
        ScreenTimeLimitMinutes = 120,
        GameTimeWindowStart = "08:00",
        GameTimeWindowEnd = "20:00",
        ScreenTimeWindowStart = "07:00",
        ScreenTimeWindowEnd = "21:00"
    };

    public ObservableCollection<WeeklySchedulePresetDTO> WeeklyPresets { get; } = new();
    public ObservableCollection<DailySchedulePresetDTO> DailyPresets { get; } = new();

    public ObservableCollection<ScheduleDayLane> WeekLanes { get; } = new();

    public ObservableCollection<ScheduleConflict> ScheduleConflicts { get; } = new();

    [ObservableProperty]
    private string _conflictHeadline = string.Empty;

    [ObservableProperty]
    private string _conflictDetail = string.Empty;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasConflictFix))]
    private string _conflictFixLabel = string.Empty;

    public ObservableCollection<UpcomingBreakItem> NextUpToday { get; } = new();

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasNextUpToday))]
    private bool _hasNoUpcomingBreaks = true;

    [ObservableProperty]
    private string _familyTimeZoneCity = string.Empty;

    [ObservableProperty]
    private string _familyTimeZoneNowText = string.Empty;

    /// <summary>
    /// Starts as UTC; RefreshNextBreak builds its policy clock from this id.
    /// </summary>
    private string _familyTimeZoneId = "UTC";
    private string _detectedTimeZoneId = string.Empty;

    [ObservableProperty]
    private string _timeZoneNudgeDetectedLabel = string.Empty;

    [ObservableProperty]
    private string _setDetectedTimeZoneButtonLabel = string.Empty;

    private int _warningMinutesWhenNotificationsWereOn = 5;

    /// <summary>
    /// Only stores dependencies; nothing loads until OnNavigatedTo.
    /// </summary>
    public ChildScheduleViewModel(
        ISettingsServiceV2 settingsServiceV2,
        ITimeBankService timeBankService,
        IFamilyServiceV2 familyServiceV2,
        IFamilyFeaturesService familyFeaturesService,
        ISchedulePresetService schedulePresetService,
        ILocalSettingsService localSettingsService,
        IScheduledInterruptionRuntimeCache scheduledInterruptionRuntimeCache,
        ICurrentUserService currentUserService,
        INavigationService navigationService,
        IUsageSettingsService usageSettingsService,
        IUsageServiceV2 usageServiceV2,
        IScheduledInterruptionService scheduledInterruptionService,
        IOfflineOwningDayStore offlineOwningDayStore,
        ISystemTimeZoneDetector timeZoneDetector,
        ILogger<ChildScheduleViewModel> logger)
    {
        _settingsServiceV2 = settingsServiceV2;
        _timeBankService = timeBankService;
        _familyServiceV2 = familyServiceV2;
        _familyFeaturesService = familyFeaturesService;
        _schedulePresetService = schedulePresetService;
        _localSettingsService = localSettingsService;
        _scheduledInterruptionRuntimeCache = scheduledInterruptionRuntimeCache;
        _currentUserService = currentUserService;
        _navigationService = navigationService;
        _usageSettingsService = usageSettingsService;
        _usageServiceV2 = usageServiceV2;
        _scheduledInterruptionService = scheduledInterruptionService;
        _offlineOwningDayStore = offlineOwningDayStore;
        _timeZoneDetector = timeZoneDetector;
        _logger = logger;
    }

    /// <summary>
    /// Returns void, so the navigator does not wait for the load. The mode flags are set first
    /// because LoadTodayUsageAsync and RefreshNextBreak read IsChildMode.
    /// </summary>
    public async void OnNavigatedTo(object parameter)
    {
        IsChildMode = _currentUserService.IsChild();
        CanEditFamilyTimeZone = _currentUserService.IsParentOrFamilyAdmin();

        var card = await ResolveNavigationCardAsync(parameter);

        // Without a card nothing is loaded, and _card keeps any value from an earlier navigation.
        if (card is null)
        {
            _logger.LogWarning("ChildScheduleViewModel expected FamilyMemberCard parameter.");
            return;
        }

        _card = card;
        ChildName = card.Name;
        // Raised by hand after _card is set so that bindings on MemberCard read it again.
        OnPropertyChanged(nameof(MemberCard));

        await LoadScheduleAsync();
    }

    public void OnNavigatedFrom()
    {
        StopClock();
    }

    private async Task LoadScheduleAsync()
    {
        // Returns quietly when no card was supplied, leaving loading and error state untouched.
        if (_card is null) return;

        // Clears the error state so that a retry starts clean.
        IsLoading = true;
        HasError = false;
        ErrorMessage = null;

        try
        {
            // Get family ID via service
            var familyDto = await _familyServiceV2.GetFamilyAsync();
            // A null family ends the load early; the finally block still clears IsLoading.
            if (familyDto is null)
            {
                HasError = true;
                ErrorMessage = "Could not load family data.";
                return;
            }

            var family = familyDto.ToFamilyData();
            // The family id as a string, passed to the usage, statistics and settings calls that
            // follow.
            _familyId = family.Id.ToString();

            // Load family members for carousel
            var memberCards = family.Members
                .Where(m => m.Role == FamilyRole.Child)
                .Select(m => FamilyMemberCard.Create(m, 0, 0, 0, 0))
                .ToList();

            FamilyMembers.Clear();
            foreach (var mc in memberCards)
            {
                FamilyMembers.Add(mc);
            }

            // These are awaited before the limits fetch, and any exception from them goes to the
            // outer catch and shows the error.
            await LoadPresetsAsync();
            await LoadAllowedHoursWindowCapAsync();

            // Load current usage limits
            UsageLimitsDTO? limits = null;
            // Only this API call has a cache fallback; a failure anywhere else reaches the outer
            // catch.
            try
            {
                limits = await _settingsServiceV2.GetUsageLimitsAsync(_card.UserId, _familyId);
                
                // Cache on success for offline fallback.
                if (limits != null)
                {
                    // The key is per user, for example user id 42 gives "schedule_cache_42", and
                    // the catch below reads the same key back.
                    var cacheKey = $"schedule_cache_{_card.UserId}";
                    await _localSettingsService.SaveSettingAsync(cacheKey, limits);
                }
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "API call failed for usage limits, attempting cache fallback for {UserId}", _card.UserId);
                
                // Load from fallback cache
                var cacheKey = $"schedule_cache_{_card.UserId}";
                // If this read yields null, the check below reports the load as failed.
                limits = await _localSettingsService.ReadSettingAsync<UsageLimitsDTO>(cacheKey);
            }

            if (limits is null)
            {
                HasError = true;
                ErrorMessage = "Could not load schedule. Tap to retry.";
                return;
            }

            // Populate day items
            _savedLimits = limits;
            // The time zone is loaded before PopulateDays, which marks today's row through
            // FamilyToday.
            await LoadFamilyTimeZoneAsync();
            PopulateDays(limits);
            // Interruption rules are loaded before LoadTodayUsageAsync because RefreshNextBreak
            // scans ScheduledInterruptionRules.
            await LoadScheduledInterruptionsAsync();
            await LoadTopSummaryAsync();
            await LoadTodayUsageAsync();
        }
        catch (Exception ex)
        {
            // Uses _card?. so that logging cannot throw inside the handler.
            _logger.LogWarning(ex, "Failed to load schedule for {UserId}", _card?.UserId);
            HasError = true;
            ErrorMessage = "Could not load schedule. Tap to retry.";
        }
        finally
        {
            // Runs after the early returns too, so the loading indicator always clears.
            IsLoading = false;
        }
    }

    private async Task LoadTodayUsageAsync()
    {
        // The today card applies only in child mode; in parent mode the today texts keep their
        // earlier values.
        if (!IsChildMode || _card is null)
        {
            return;
        }

        // "Today" is the family-timezone calendar day, not the device's clock.
        var todayName = FamilyToday().ToString();
        TodayHeadingText = $"Today, {todayName}";

        // Takes today's limits from the row PopulateDays marked IsToday; with no such row both
        // limits are 0, which the meter shows as "No limit".
        var today = Days.FirstOrDefault(d => d.IsToday);
        var screenLimit = today?.ScreenTimeLimitMinutes ?? 0;
        var gameLimit = today?.GameTimeLimitMinutes ?? 0;

        // Usage starts at zero, so a failed statistics call still renders the meters as if nothing
        // were used.
        double screenUsed = 0;
        double gameUsed = 0;
        try
        {
            var summary = await _usageServiceV2.GetDailyStatisticsAsync(
                _card.UserId,
                FamilyTodayDate().ToString("yyyy-MM-dd"),
                _familyId);
            if (summary is not null)
            {
                // Negative totals are clamped to 0 so they cannot inflate the minutes left.
                screenUsed = Math.Max(0, summary.TotalScreenTime.TotalMinutes);
                gameUsed = Math.Max(0, summary.TotalGameTime.TotalMinutes);
            }
        }
        catch (Exception ex)
        {
            // Logged only at debug level; the meters and footer below still render with zero
            // usage.
            _logger.LogDebug(ex, "Daily statistics unavailable for schedule today card, user {UserId}", _card.UserId);
        }

        // The setters are passed as lambdas so that one routine fills both the screen and the
        // gaming meters.
        ApplyTodayMeter(
            screenLimit,
            screenUsed,
            value => TodayScreenProgress = value,
            text => TodayScreenLeftText = text,
            text => TodayScreenUsedText = text,
            label: "screen");

        ApplyTodayMeter(
            gameLimit,
            gameUsed,
            value => TodayGameProgress = value,
            text => TodayGameLeftText = text,
            text => TodayGameUsedText = text,
            label: "gaming");

        // Receives screen plus game minutes used today, for example 45 + 30 = 75.
        WeeklyCeilingFooterText = BuildWeeklyCeilingFooter(screenUsed + gameUsed);
        RefreshNextBreak();
    }

    /// <summary>
    /// Rounds usage to whole minutes and derives the left text and percent progress. For a limit of
    /// 120 with 45.4 used: used is 45, left is 75 and progress is 37.5. With 150 used: left is 0
    /// and progress is clamped to 100.
    /// </summary>
    private static void ApplyTodayMeter(
        int limitMinutes,
        double usedMinutes,
        Action<double> setProgress,
        Action<string> setLeftText,
        Action<string> setUsedText,
        string label)
    {
        var used = (int)Math.Round(usedMinutes);
        // A zero or negative limit counts as unlimited, with no progress bar and a usage-only
        // text.
        if (limitMinutes <= 0)
        {
            setProgress(0);
            setLeftText("No limit");
            setUsedText($"{FormatMinutes(used)} of {label} used today");
            return;
        }

        var left = Math.Max(0, limitMinutes - used);
        // Progress is the share of today's cap already used.
        setProgress(Math.Clamp(used * 100d / limitMinutes, 0, 100));
        setLeftText($"{FormatMinutes(left)} left");
        setUsedText($"{FormatMinutes(used)} of {FormatMinutes(limitMinutes)} used");
    }

    /// <summary>
    /// Shows the weekly allowances next to today's usage, not the week's total. Returns the
    /// no-ceiling text when weekly allowance is off or both minute values are zero.
    /// </summary>
    private string BuildWeeklyCeilingFooter(double usedTodayMinutes)
    {
        if (!WeeklyAllowanceEnabled || (WeeklyScreenMinutes <= 0 && WeeklyGameMinutes <= 0))
        {
            return "No weekly ceiling is set.";
        }

        return $"Weekly ceiling: {FormatAllowance(WeeklyScreenMinutes)} screen, {FormatAllowance(WeeklyGameMinutes)} gaming. " +
               $"You have used {FormatMinutes((int)Math.Round(usedTodayMinutes))} today.";
    }

    /// <summary>
    /// Finds the earliest upcoming window start across all enabled rules and shows it only if it
    /// falls within the next 24 hours; it is hidden outside child mode.
    /// </summary>
    private void RefreshNextBreak()
    {
        if (!IsChildMode)
        {
            HasNextBreak = false;
            return;
        }

        // Takes one snapshot of the time so that every window is compared against the same
        // instant.
        var now = DateTime.UtcNow;
        IPolicyClock clock = PolicyClockFactory.ForFamilyTimeZone(_familyTimeZoneId);
        DateTime? soonest = null;
        string? soonestTitle = null;
        string? soonestWindow = null;

        var enabledRules = ScheduledInterruptionRules.Where(r => r.Enabled);
        foreach (var rule in enabledRules)
        {
            // A rule without interruption parameters contributes no windows.
            var windows = rule.Parameters?.ScheduledInterruption?.Windows
                          ?? new List<ScheduledTimeWindowDTO>();
            foreach (var window in windows)
            {
                var next = ScheduledInterruptionWindowMatcher.NextOccurrenceStartUtc(
                    window, clock, now, 1440);
                // Skips windows with no next start or with a start that is not strictly in the
                // future.
                if (next is null || next.Value <= now)
                {
                    continue;
                }

                // Uses >= so that on equal start times the first rule and window found is kept.
                if (soonest is not null && next.Value >= soonest.Value)
                {
                    continue;
                }

                soonest = next;
                soonestTitle = rule.Title;
                soonestWindow = window.Start;
            }
        }

        if (soonest is null || soonest.Value - now > TimeSpan.FromHours(24))
        {
            HasNextBreak = false;
            return;
        }

        // Rounds to whole minutes with a floor of 1: 89.6 minutes shows 90, and 20 seconds would
        // round to 0 but shows 1.
        var minutes = (int)Math.Max(1, Math.Round((soonest.Value - now).TotalMinutes));
        NextBreakLeadText = $"Next break in {FormatMinutes(minutes)} —";
        NextBreakDetailText = $"{soonestTitle}, {soonestWindow}";
        HasNextBreak = true;
    }

    /// <summary>
    /// Detaches day handlers and sets _isPopulating while rebuilding the rows, then reattaches
    /// handlers and resets unsaved-change state to zero, so a fresh load starts unmodified.
    /// </summary>
    private void PopulateDays(UsageLimitsDTO limits)
    {
        UnsubscribeDayChanges();
        _isPopulating = true;
        try
        {
        Days.Clear();
        PopulateControlState(limits);
        // "Today" for the policy grid is the family-timezone calendar day.
        PolicyToday = FamilyToday();
        var todayName = PolicyToday.Value.ToString();

        // Pairs DayNames and DayAbbreviations by index, so both arrays must be the same length and
        // in the same order.
        for (var i = 0; i < DayNames.Length; i++)
        {
            var dayName = DayNames[i];
            // Matches day names case-insensitively; a missing day yields zero limits and
            // 00:00–23:59 windows, and only today's row starts expanded.
            var dayLimit = limits.UsageLimitByDay?.FirstOrDefault(
                d => d.Day.Equals(dayName, StringComparison.OrdinalIgnoreCase));
            var isToday = dayName.Equals(todayName, StringComparison.OrdinalIgnoreCase);

            var item = new DayScheduleItem
            {
                DayName = dayName,
                DayAbbreviation = DayAbbreviations[i],
                GameTimeLimitMinutes = dayLimit?.Game?.TimeLimitMinutes ?? 0,
                ScreenTimeLimitMinutes = dayLimit?.ScreenTime?.TimeLimitMinutes ?? 0,
                GameTimeWindowStart = dayLimit?.Game?.TimeRange?.Start ?? "00:00",
                GameTimeWindowEnd = dayLimit?.Game?.TimeRange?.End ?? "23:59",
                ScreenTimeWindowStart = dayLimit?.ScreenTime?.TimeRange?.Start ?? "00:00",
                ScreenTimeWindowEnd = dayLimit?.ScreenTime?.TimeRange?.End ?? "23:59",
                IsToday = isToday,
                IsExpanded = isToday
            };

            // Windows come from AllowedHours when present and otherwise from the legacy range
            // fields just set.
            PopulateWindows(item, limits, dayName);
            Days.Add(item);
        }
        }
        finally
        {
            // Clears the flag even if the rebuild throws; in that case handlers are not
            // reattached, because the lines below do not run.
            _isPopulating = false;
        }
        SubscribeDayChanges();
        RefreshWeekOverview();
        HasUnsavedChanges = false;
        UnsavedChangeCount = 0;
        RefreshEnforcementSummary();
        RefreshEnforcementText();
        UpdatePresetStatus();
        // IsValid and CanSave are raised by hand after Days has been rebuilt.
        OnPropertyChanged(nameof(IsValid));
        OnPropertyChanged(nameof(CanSave));
    }

    private void PopulateControlState(UsageLimitsDTO limits)
    {
        MasterLimitsEnabled = limits.IsEnabled;
        // An absent daily flag counts as enabled.
        DailyLimitsEnabled = limits.DailyLimitIsEnabled ?? true;
        DailyEnforcement = NormalizeEnforcement(limits.Enforcement);

        var weekly = limits.WeeklyAllowance;
        // Uses the explicit flag when present; otherwise weekly allowance is on exactly when the
        // weekly object exists. For example, an object with a null flag gives true, and a null
        // object gives false.
        WeeklyAllowanceEnabled = weekly?.IsEnabled ?? weekly is not null;
        WeeklyEnforcement = NormalizeEnforcement(weekly?.Enforcement);
        // Negative or missing minute values become 0.
        WeeklyScreenMinutes = Math.Max(0, weekly?.ScreenTimeMinutes ?? 0);
        WeeklyGameMinutes = Math.Max(0, weekly?.GameTimeMinutes ?? 0);
        // Rebuilt after the minutes are set so that the option lists contain the loaded values.
        RebuildWeeklyOptions();

        var hours = limits.AllowedHours;
        // Allowed hours count as off when the block is absent.
        AllowedHoursEnabled = hours?.IsEnabled ?? false;
        AllowedHoursEnforcement = NormalizeEnforcement(hours?.Enforcement);
    }

    private static void PopulateWindows(DayScheduleItem item, UsageLimitsDTO limits, string dayName)
    {
        // With no AllowedHours block, each day builds its windows from its single start and end
        // fields.
        if (limits.AllowedHours is null)
        {
            item.RebuildWindowsFromLegacyRange();
            return;
        }

        var day = limits.AllowedHours.Days?.FirstOrDefault(
            d => d.Day.Equals(dayName, StringComparison.OrdinalIgnoreCase));
        // false selects the screen-time windows and true the game windows; a day missing from
        // AllowedHours gets empty lists for both.
        item.ReplaceWindows(false, BuildWindows(day?.ScreenTime));
        item.ReplaceWindows(true, BuildWindows(day?.Game));
    }

    private static IEnumerable<AllowedHourWindow> BuildWindows(TimeRangeDTO[]? ranges)
    {
        // Ranges whose ends don't parse, or whose start equals their end, are dropped. A null
        // array yields no windows.
        return ParseAllowedHours(ranges);
    }

    private void RebuildWeeklyOptions()
    {
        _weeklyScreenOptions = WeeklyAllowanceOption.BuildOptions(WeeklyScreenMinutes);
        _weeklyGameOptions = WeeklyAllowanceOption.BuildOptions(WeeklyGameMinutes);
        OnPropertyChanged(nameof(WeeklyScreenOptions));
        OnPropertyChanged(nameof(WeeklyGameOptions));
        OnPropertyChanged(nameof(WeeklyScreenOption));
        OnPropertyChanged(nameof(WeeklyGameOption));
    }

    /// <summary>
    /// Anything other than the force-shutdown value, including null, empty or unknown text, becomes
    /// a warning.
    /// </summary>
    private static string NormalizeEnforcement(string? value)
    {
        return IsForceShutdown(value)
            ? EnforcementForceShutdown
            : EnforcementWarning;
    }

    private static bool IsForceShutdown(string? value)
    {
        // Compares case-insensitively, and a null value gives false.
        return string.Equals(value, EnforcementForceShutdown, StringComparison.OrdinalIgnoreCase);
    }
}
