/*
 * Tracks and saves a child's weekly usage-limit schedule, and also loads presets, time-bank
 * balances and break-reminder settings. A property change on any subscribed day item goes through
 * OnDayPropertyChanged, which marks the schedule dirty, refreshes the summaries, recounts the
 * differences from _savedLimits and may show a toast. Bulk edits (the all-days template, a weekly
 * preset, a daily preset for one day) detach those handlers while they write, then run the same
 * refresh sequence once. SaveAsync sends the built limits and makes the result the new baseline; a
 * save queued offline is treated as saved. Break settings load from the service with a local-cache
 * fallback, and are saved to the cache before the service.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using AlriTra.Contracts.Services;
using AlriTra.Contracts.ViewModels;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Contracts.Services.V2;
using AlriTra.Core.Exceptions;
using AlriTra.Core.Models.Family;
using AlriTra.Core.Services.DTO.V2.Settings;
using AlriTra.Core.Services.DTO.V2.SchedulePresets;
using AlriTra.Helpers;
using AlriTra.Models;
using AlriTra.Services;
using Microsoft.Extensions.Logging;
using WinUIEx;

namespace AlriTra.ViewModels;

public partial class ChildScheduleViewModel : ObservableObject, INavigationAware
{
    /// <summary>
    /// Counts the fields that differ from the saved baseline: one for each differing top-level
    /// setting, and up to four per day (screen limit, game limit, screen windows, game windows).
    /// With no baseline it falls back to 1 or 0 from HasUnsavedChanges. Example: Monday's screen
    /// limit changed from 60 to 90 plus the weekly allowance switched off gives 2.
    /// </summary>
    private void RecountUnsavedChanges()
    {
        if (_savedLimits == null)
        {
            UnsavedChangeCount = HasUnsavedChanges ? 1 : 0;
            return;
        }

        var count = 0;
        if (MasterLimitsEnabled != _savedLimits.IsEnabled) count++;
        // A saved daily flag of null counts as enabled, so an untouched UI value of true is not a
        // difference.
        if (DailyLimitsEnabled != (_savedLimits.DailyLimitIsEnabled ?? true)) count++;
        if (!string.Equals(DailyEnforcement, NormalizeEnforcement(_savedLimits.Enforcement), StringComparison.Ordinal)) count++;

        var w = _savedLimits.WeeklyAllowance;
        // When the saved allowance has no IsEnabled value, it counts as enabled if the allowance
        // object exists and as disabled if it is null.
        if (WeeklyAllowanceEnabled != (w?.IsEnabled ?? w != null)) count++;
        if (!string.Equals(WeeklyEnforcement, NormalizeEnforcement(w?.Enforcement), StringComparison.Ordinal)) count++;
        // Saved minutes are floored at 0 before comparing, so a negative stored value matches a UI
        // value of 0.
        if (WeeklyScreenMinutes != Math.Max(0, w?.ScreenTimeMinutes ?? 0)) count++;
        if (WeeklyGameMinutes != Math.Max(0, w?.GameTimeMinutes ?? 0)) count++;

        var ah = _savedLimits.AllowedHours;
        if (AllowedHoursEnabled != (ah?.IsEnabled ?? false)) count++;
        if (!string.Equals(AllowedHoursEnforcement, NormalizeEnforcement(ah?.Enforcement), StringComparison.Ordinal)) count++;

        foreach (var day in Days)
        {
            // Days are matched by name, ignoring case; a day absent from the saved data is
            // compared against 0 minutes.
            var ud = _savedLimits.UsageLimitByDay?.FirstOrDefault(d =>
                d.Day.Equals(day.DayName, StringComparison.OrdinalIgnoreCase));
            if (day.ScreenTimeLimitMinutes != (ud?.ScreenTime?.TimeLimitMinutes ?? 0)) count++;
            if (day.GameTimeLimitMinutes != (ud?.Game?.TimeLimitMinutes ?? 0)) count++;

            // A day with no saved allowed-hours entry passes null to WindowsMatch, which still
            // converts it through BuildWindows before comparing.
            var ahDay = ah?.Days?.FirstOrDefault(d =>
                d.Day.Equals(day.DayName, StringComparison.OrdinalIgnoreCase));
            if (!WindowsMatch(day.ScreenWindows, ahDay?.ScreenTime)) count++;
            if (!WindowsMatch(day.GameWindows, ahDay?.Game)) count++;
        }

        UnsavedChangeCount = count;
    }

    /// <summary>
    /// Converts both sides to ranges (the saved side through BuildWindows first) and calls them
    /// equal only if the counts match and each pair, taken by position, has ordinally equal Start
    /// and End strings.
    /// </summary>
    private static bool WindowsMatch(IEnumerable<AllowedHourWindow> current, TimeRangeDTO[]? saved)
    {
        var currentRanges = ToRanges(current);
        var savedRanges = ToRanges(BuildWindows(saved));
        if (currentRanges.Length != savedRanges.Length) return false;
        return currentRanges.Zip(savedRanges).All(pair =>
            string.Equals(pair.First.Start, pair.Second.Start, StringComparison.Ordinal)
            && string.Equals(pair.First.End, pair.Second.End, StringComparison.Ordinal));
    }

    private void SubscribeDayChanges()
    {
        foreach (var day in Days)
        {
            day.PropertyChanged += OnDayPropertyChanged;
        }
    }

    private void UnsubscribeDayChanges()
    {
        foreach (var day in Days)
        {
            day.PropertyChanged -= OnDayPropertyChanged;
        }
    }

    /// <summary>
    /// Runs for every property change on any subscribed day, so any property marks the schedule
    /// dirty. The toast appears only for properties that IsScheduleValueProperty accepts.
    /// </summary>
    private void OnDayPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        UpdatePresetStatus();
        HasUnsavedChanges = true;
        RefreshSummaries();
        RecountUnsavedChanges();
        OnPropertyChanged(nameof(IsValid));
        OnPropertyChanged(nameof(CanSave));
        if (sender is DayScheduleItem day && IsScheduleValueProperty(e.PropertyName))
        {
            ShowScheduleToast(
                $"{day.DayName} updated.",
                GetScheduleChangeDetail(day, e.PropertyName));
        }
    }

    [RelayCommand]
    private async Task SaveAsync()
    {
        // Without a loaded card and family id the command does nothing.
        if (_card == null || _familyId == null) return;

        var limits = BuildUsageLimitsDTO();
        try
        {
            var saved = await _settingsServiceV2.UpdateUsageLimitsAsync(_card.UserId, _familyId, limits);
            // The server's response becomes the new baseline; if it returns null, the DTO that was
            // sent is used instead.
            _savedLimits = saved ?? limits;

            var cacheKey = $"schedule_cache_{_card.UserId}";
            // The baseline is stored locally under a per-user key of the form
            // schedule_cache_{UserId}.
            await _localSettingsService.SaveSettingAsync(cacheKey, _savedLimits);

            HasUnsavedChanges = false;
            UnsavedChangeCount = 0;
            HasError = false;
            ErrorMessage = null;
            OnPropertyChanged(nameof(CanSave));
            ShowScheduleToast("Schedule saved.");
        }
        catch (OfflineRequestQueuedException)
        {
            // The sent limits become the baseline even though the server is not yet updated, so
            // the count drops to 0. ErrorMessage carries an informational note while HasError
            // stays false.
            _savedLimits = limits;
            HasUnsavedChanges = false;
            UnsavedChangeCount = 0;
            HasError = false;
            ErrorMessage = "Action queued offline. It will sync when you're back online.";
            OnPropertyChanged(nameof(CanSave));
            ShowScheduleToast("Schedule saved offline.", "Changes will sync when you're back online.");
        }
        catch (Exception ex)
        {
            // Other failures leave the baseline and the dirty state unchanged, so the same edits
            // can be saved again.
            _logger.LogWarning(ex, "Failed to save schedule for {UserId}", _card.UserId);
            HasError = true;
            ErrorMessage = "Failed to save changes. Please try again.";
        }
    }

    [RelayCommand]
    private void Revert()
    {
        // Without a baseline there is nothing to restore, and Days is left as it is.
        if (_savedLimits == null) return;
        PopulateDays(_savedLimits);
        ShowScheduleToast("Schedule reverted.");
    }

    [RelayCommand]
    private void ApplySetAllDaysTemplate()
    {
        // Detaching the handlers stops the six writes per day from each triggering a refresh and a
        // toast. The refresh runs once below, after the handlers are reattached.
        UnsubscribeDayChanges();
        foreach (var day in Days)
        {
            day.GameTimeLimitMinutes = SetAllDaysTemplate.GameTimeLimitMinutes;
            day.ScreenTimeLimitMinutes = SetAllDaysTemplate.ScreenTimeLimitMinutes;
            day.GameTimeWindowStart = SetAllDaysTemplate.GameTimeWindowStart;
            day.GameTimeWindowEnd = SetAllDaysTemplate.GameTimeWindowEnd;
            day.ScreenTimeWindowStart = SetAllDaysTemplate.ScreenTimeWindowStart;
            day.ScreenTimeWindowEnd = SetAllDaysTemplate.ScreenTimeWindowEnd;
            // Runs after the start and end values are assigned, so it works from the template's
            // range.
            day.RebuildWindowsFromLegacyRange();
        }
        SubscribeDayChanges();
        UpdatePresetStatus();
        HasUnsavedChanges = true;
        RefreshSummaries();
        RecountUnsavedChanges();
        OnPropertyChanged(nameof(IsValid));
        OnPropertyChanged(nameof(CanSave));
        ShowScheduleToast("All days updated.", "The same limits were applied to every day.");
    }

    private async Task LoadPresetsAsync()
    {
        // Without a family id the preset menus keep whatever they already hold.
        if (string.IsNullOrWhiteSpace(_familyId)) return;
        try
        {
            var list = await _schedulePresetService.GetPresetsAsync(_familyId);

            WeeklyPresets.Clear();
            // A null preset list from the service leaves that collection empty.
            foreach (var preset in list.WeeklyPresets ?? [])
            {
                WeeklyPresets.Add(preset);
            }

            DailyPresets.Clear();
            foreach (var preset in list.DailyPresets ?? [])
            {
                DailyPresets.Add(preset);
            }
        }
        catch (Exception ex)
        {
            // Failures are only logged, so the apply menus can still open with whatever they
            // contain.
            _logger.LogWarning(ex, "Failed to load schedule presets for apply menus.");
        }
    }

    private async Task LoadAllowedHoursWindowCapAsync()
    {
        if (string.IsNullOrWhiteSpace(_familyId)) return;
        try
        {
            AllowedHoursWindowCap = await _familyFeaturesService.GetAllowedHoursWindowsPerDayMaxAsync(_familyId);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to resolve the Allowed-hours window cap; defaulting to 1.");
            // When the service call fails, the cap falls back to one window per day.
            AllowedHoursWindowCap = 1;
        }
    }

    [RelayCommand]
    private void ApplyPreset(WeeklySchedulePresetDTO? preset)
    {
        // A null preset, or one without slots, changes nothing.
        if (preset?.Slots == null) return;

        UnsubscribeDayChanges();
        // Slots whose day name matches no item, or whose definition cannot be resolved, are
        // skipped and leave that day as it was. If several slots name the same day, the last one
        // wins.
        foreach (var slot in preset.Slots)
        {
            var day = Days.FirstOrDefault(d => d.DayName.Equals(slot.Day, StringComparison.OrdinalIgnoreCase));
            if (day == null) continue;

            var definition = ResolveSlotDefinition(slot);
            if (definition == null) continue;

            ApplyDayDefinition(day, definition);
        }
        SubscribeDayChanges();
        UpdatePresetStatus();
        HasUnsavedChanges = true;
        RefreshSummaries();
        RecountUnsavedChanges();
        OnPropertyChanged(nameof(IsValid));
        OnPropertyChanged(nameof(CanSave));
        ShowScheduleToast("Preset updated.", preset.Name);
    }

    /// <summary>
    /// Pairs a daily preset's id with a day name so one command parameter can carry both into
    /// ApplyPresetToDay.
    /// </summary>
    public static PresetDaySelection CreatePresetDaySelection(DailySchedulePresetDTO preset, string dayName)
        => new(preset.Id, dayName);

    [RelayCommand]
    private void ApplyPresetToDay(PresetDaySelection? selection)
    {
        if (selection == null) return;

        // The preset is looked up again by id, ignoring case. If it is no longer in DailyPresets,
        // or the day is not found, the command returns before changing anything.
        var preset = DailyPresets.FirstOrDefault(p => string.Equals(p.Id, selection.PresetId, StringComparison.OrdinalIgnoreCase));
        var day = Days.FirstOrDefault(d => d.DayName.Equals(selection.DayName, StringComparison.OrdinalIgnoreCase));
        if (preset?.Definition == null || day == null) return;

        UnsubscribeDayChanges();
        ApplyDayDefinition(day, preset.Definition);
        SubscribeDayChanges();
        UpdatePresetStatus();
        HasUnsavedChanges = true;
        RefreshSummaries();
        RecountUnsavedChanges();
        OnPropertyChanged(nameof(IsValid));
        OnPropertyChanged(nameof(CanSave));
        ShowScheduleToast($"{day.DayName} updated.", $"{preset.Name} preset applied.");
    }

    /// <summary>
    /// Daily-preset slots take their definition from the loaded DailyPresets by id, so they resolve
    /// to null when presets failed to load or the id is missing. Every other source uses the slot's
    /// inline definition.
    /// </summary>
    private SchedulePresetDayDTO? ResolveSlotDefinition(WeeklySchedulePresetSlotDTO slot)
    {
        if (slot.Source == WeeklySchedulePresetSlotSource.DailyPreset)
        {
            var dailyPreset = DailyPresets.FirstOrDefault(p => string.Equals(p.Id, slot.DailyPresetId, StringComparison.OrdinalIgnoreCase));
            return dailyPreset?.Definition;
        }

        return slot.InlineDefinition;
    }

    /// <summary>
    /// A missing game or screen section gives a 0-minute limit and a 00:00–23:59 range. Example: a
    /// definition with only Game at 120 minutes sets game 120, screen 0, and both ranges to
    /// 00:00–23:59.
    /// </summary>
    private static void ApplyDayDefinition(DayScheduleItem day, SchedulePresetDayDTO definition)
    {
        day.GameTimeLimitMinutes = definition.Game?.TimeLimitMinutes ?? 0;
        day.ScreenTimeLimitMinutes = definition.ScreenTime?.TimeLimitMinutes ?? 0;
        day.GameTimeWindowStart = definition.Game?.TimeRange?.Start ?? "00:00";
        day.GameTimeWindowEnd = definition.Game?.TimeRange?.End ?? "23:59";
        day.ScreenTimeWindowStart = definition.ScreenTime?.TimeRange?.Start ?? "00:00";
        day.ScreenTimeWindowEnd = definition.ScreenTime?.TimeRange?.End ?? "23:59";
        day.RebuildWindowsFromLegacyRange();
    }

    [RelayCommand]
    private async Task RetryAsync() => await LoadScheduleAsync();

    /// <summary>
    /// Uses the card passed on navigation when there is one. Otherwise it loads the family, fills
    /// FamilyMembers with child cards built with zeroed counters, and returns the child whose user
    /// id matches the current user. It falls back to the first child, then to null when there are
    /// none or a call fails.
    /// </summary>
    private async Task<FamilyMemberCard?> ResolveNavigationCardAsync(object parameter)
    {
        if (parameter is FamilyMemberCard card) return card;

        try
        {
            var familyResponse = await _familyServiceV2.GetFamilyAsync();
            if (familyResponse == null) return null;
            var members = familyResponse.ToFamilyData().Members
                .Where(m => m.Role == FamilyRole.Child)
                .Select(m => FamilyMemberCard.Create(m, 0, 0, 0, 0, null))
                .ToList();

            FamilyMembers.Clear();
            foreach (var m in members)
            {
                FamilyMembers.Add(m);
            }

            var currentUserId = _currentUserService.GetFamilyMemberUserId();
            return members.FirstOrDefault(c => string.Equals(c.UserId, currentUserId, StringComparison.OrdinalIgnoreCase))
                ?? members.FirstOrDefault();
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed resolving child schedule navigation context.");
            return null;
        }
    }

    private async Task LoadTopSummaryAsync()
    {
        // The three loads run at the same time; the first two catch their own exceptions, so a
        // failure in one does not stop the others from filling their fields.
        await Task.WhenAll(LoadTimeBankSummaryAsync(), LoadBreakRemindersAsync(), LoadBreakStartAfterLocalAsync());
    }

    private async Task LoadTimeBankSummaryAsync()
    {
        HasTimeBankSummaryError = false;
        TimeBankUnavailable = false;

        // Without a card or family id the summary shows a zero balance, and no service is called.
        if (_card == null || string.IsNullOrWhiteSpace(_familyId))
        {
            TimeBankSummaryText = "0m saved";
            return;
        }

        try
        {
            if (!await _familyFeaturesService.GetTimeBankEnabledAsync(_familyId))
            {
                TimeBankUnavailable = true;
                TimeBankSummaryText = string.Empty;
                ScreenTimeBankText = "—";
                GameTimeBankText = "—";
                return;
            }
        }
        catch (RequestException ex) when (
            string.Equals(ex.ErrorCode, "entitlement_missing", StringComparison.OrdinalIgnoreCase)
            || ex.HttpStatusCode == System.Net.HttpStatusCode.Forbidden)
        {
            TimeBankUnavailable = true;
            TimeBankSummaryText = string.Empty;
            ScreenTimeBankText = "—";
            GameTimeBankText = "—";
            return;
        }
        catch
        {
            // Status check failed for a transient reason; show the balances instead of hiding the feature.
        }

        try
        {
            var response = await _timeBankService.GetBalancesAsync(_card.UserId, _familyId);
            // Missing balance data is shown as 0 minutes.
            var screenMinutes = response?.Balances?.ScreenTime ?? 0;
            var gameMinutes = response?.Balances?.GameTime ?? 0;
            TimeBankSummaryText = $"Screen {FormatMinutes(screenMinutes)} | Gaming {FormatMinutes(gameMinutes)}";
            ScreenTimeBankText = FormatMinutesVerbose(screenMinutes);
            GameTimeBankText = FormatMinutesVerbose(gameMinutes);
            // When the bank is paused, the chip begins with the pause description from
            // TimeBankPauseText and labels the amounts as saved.
            TimeBankChipText = response?.IsPaused == true
                ? $"{TimeBankPauseText.Describe(response.PausedThroughDate)} · {FormatMinutes(gameMinutes)} gaming · {FormatMinutes(screenMinutes)} screen saved"
                : $"Time bank · {FormatMinutes(gameMinutes)} gaming · {FormatMinutes(screenMinutes)} screen";
        }
        catch (Exception ex)
        {
            // A failed balance load shows an error text and zeroed amounts rather than stale
            // values.
            _logger.LogWarning(ex, "Failed to load time bank summary for {UserId}", _card.UserId);
            HasTimeBankSummaryError = true;
            TimeBankSummaryText = "Time bank unavailable";
            ScreenTimeBankText = "0h 00min";
            GameTimeBankText = "0h 00min";
        }
    }

    private async Task LoadBreakRemindersAsync()
    {
        HasBreakRemindersError = false;
        // The flag stays true while the fields below are assigned, and it is cleared in finally
        // even on an early return or an error.
        _isInitializingBreakReminders = true;
        try
        {
            UpdateBreakTimerSettingsDTO? settings = null;
            try
            {
                // A successful API result is cached under the break-settings key. If the call
                // fails, the cached copy is read instead; if neither yields settings, the fields
                // are left unchanged.
                settings = await _settingsServiceV2.GetBreakTimerSettingsAsync(_familyId);
                if (settings != null && _card != null)
                {
                    await _localSettingsService.SaveSettingAsync($"{GetBreakSettingsCacheKey()}", settings);
                }
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Failed break settings API call, trying cache for {UserId}", _card?.UserId);
                if (_card != null)
                {
                    settings = await _localSettingsService.ReadSettingAsync<UpdateBreakTimerSettingsDTO>($"{GetBreakSettingsCacheKey()}");
                }
            }

            if (settings == null)
            {
                return;
            }

            _lastBreakSettings = settings;
            BreakRemindersEnabled = settings.IsEnabled;
            BreakFrequencyMinutes = SnapToOption(settings.IntervalMinutes, FrequencyMinuteOptions);
            BreakDurationMinutes = SnapToOption(settings.BreakDurationMinutes, DurationMinuteOptions);
            // A nonzero warning lead time is remembered so that saving can restore it when the
            // baseline holds 0.
            if (settings.WarningMinutesBefore > 0)
            {
                _warningMinutesWhenNotificationsWereOn = settings.WarningMinutesBefore;
            }
            SyncLegacyBreakSettings(settings);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to load break reminders for {UserId}", _card?.UserId);
            HasBreakRemindersError = true;
        }
        finally
        {
            _isInitializingBreakReminders = false;
        }
    }

    /// <summary>
    /// Starts from the last loaded settings, or from defaults, and overrides the enabled flag, the
    /// interval clamped to 1–480 and the duration clamped to 1–60. Example: a frequency of 600 is
    /// saved as 480, and a duration of 0 as 1. The warning time keeps the baseline value if
    /// positive, otherwise the remembered value clamped to 1–30.
    /// </summary>
    private async Task PersistBreakSettingsAsync()
    {
        if (_card == null)
        {
            return;
        }

        var baseline = (_lastBreakSettings ?? new UpdateBreakTimerSettingsDTO(
            IsEnabled: false,
            Enforcement: EnforcementWarning,
            Title: "Break Timer",
            Description: "",
            IntervalMinutes: 45,
            BreakDurationMinutes: 15,
            WarningMinutesBefore: 5));
        var settings = baseline with
        {
            IsEnabled = BreakRemindersEnabled,
            Enforcement = baseline.Enforcement ?? EnforcementWarning,
            IntervalMinutes = Math.Clamp(BreakFrequencyMinutes, 1, 8 * 60),
            BreakDurationMinutes = Math.Clamp(BreakDurationMinutes, 1, 60),
            WarningMinutesBefore = baseline.WarningMinutesBefore > 0
                ? baseline.WarningMinutesBefore
                : Math.Clamp(_warningMinutesWhenNotificationsWereOn, 1, 30)
        };

        try
        {
            // The local cache and _lastBreakSettings are updated before the service call, so they
            // hold the change even if that call then fails.
            await _localSettingsService.SaveSettingAsync($"{GetBreakSettingsCacheKey()}", settings);
            _lastBreakSettings = settings;
            SyncLegacyBreakSettings(settings);
            // Without a family id the settings are saved locally only.
            if (!string.IsNullOrWhiteSpace(_familyId))
            {
                await _settingsServiceV2.UpdateBreakTimerSettingsAsync(settings, _familyId);
            }
        }
        catch (OfflineRequestQueuedException)
        {
            // Persisted locally; change queued for sync when online.
            _logger.LogInformation("Break settings queued offline for {UserId}", _card.UserId);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to persist break reminders for {UserId}", _card.UserId);
            HasBreakRemindersError = true;
        }
    }

    [RelayCommand]
    private async Task SaveBreakRemindersAsync()
    {
        // The error flag is cleared first, so the toast depends only on the outcome of this save.
        HasBreakRemindersError = false;
        await PersistBreakSettingsAsync();
        if (!HasBreakRemindersError)
        {
            ShowScheduleToast("Break timer saved.");
        }
    }

    /// <summary>
    /// The key uses the member id when there is one, and otherwise the user id.
    /// </summary>
    private string GetBreakSettingsCacheKey() => $"break_settings_{_card?.Member?.Id.ToString() ?? _card?.UserId ?? string.Empty}";
}
