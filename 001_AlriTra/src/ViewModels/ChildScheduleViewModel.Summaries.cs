/*
 * Keeps the schedule page's derived display state in step with the rules being edited: the
 * enforcement summary cards, the week lane overview and its conflicts, up to two upcoming breaks,
 * and the family timezone clock and nudge. Edits arrive through OnAllowedHoursChanged,
 * MarkControlStateChanged or OnBreakEditorChanged, which re-run the refresh methods.
 * RefreshWeekOverview rebuilds lanes and conflicts before the upcoming list and summary cards read
 * them. A one-minute dispatcher timer, run by StartClock and StopClock, keeps the clock text, the
 * now marker and the upcoming list current. _isPopulating suppresses change handling during loads,
 * and _refreshingWeek blocks re-entrant week rebuilds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.UI.Xaml;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using AlriTra.Contracts.Services;
using AlriTra.Contracts.ViewModels;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Contracts.Services.V2;
using AlriTra.Core.Exceptions;
using AlriTra.Core.Services;
using AlriTra.Core.Services.DTO.V2.Settings;
using AlriTra.Core.Services.Time;
using AlriTra.Core.Helpers.Time;
using AlriTra.Models;
using AlriTra.Services;

namespace AlriTra.ViewModels;

public partial class ChildScheduleViewModel : ObservableObject, INavigationAware
{
    /// <summary>
    /// Rebuilds the cards from scratch in a fixed order: weekly allowance, daily limits, allowed
    /// hours, scheduled breaks. Clearing first keeps repeated calls from duplicating cards. The
    /// breaks card reads ScheduleConflicts as last filled by RefreshWeekOverview.
    /// </summary>
    private void RefreshEnforcementSummary()
    {
        EnforcementSummary.Clear();
        EnforcementSummary.Add(new(
            "Weekly allowance",
            DescribeEnforcement(WeeklyAllowanceEnabled, WeeklyEnforcement),
            ResolveTone(WeeklyAllowanceEnabled, WeeklyEnforcement),
            RulesTab.Limits));

        EnforcementSummary.Add(new(
            "Daily limits",
            DescribeEnforcement(DailyLimitsEnabled, DailyEnforcement),
            ResolveTone(DailyLimitsEnabled, DailyEnforcement),
            RulesTab.Limits));

        EnforcementSummary.Add(new(
            "Allowed hours",
            DescribeEnforcement(AllowedHoursEnabled, AllowedHoursEnforcement),
            ResolveTone(AllowedHoursEnabled, AllowedHoursEnforcement),
            RulesTab.AllowedHours));

        var enabled = ScheduledInterruptionRules.Count(r => r.Enabled);
        var total = ScheduledInterruptionRules.Count;
        var conflicts = ScheduleConflicts.Count;
        // Conflicts take priority over the on count. Two conflicts gives "2 conflicts" and one
        // gives "1 conflict". With no conflicts, zero rules gives "None", and three rules with two
        // enabled gives "2 of 3 on".
        var breakState = conflicts switch
        {
            > 1 => $"{conflicts} conflicts",
            1 => "1 conflict",
            _ when total == 0 => "None",
            _ => $"{enabled} of {total} on"
        };
        // This card is never Blocking. It is Warn when master limits are on and at least one rule
        // is enabled, and Off otherwise, even when conflicts exist.
        EnforcementSummary.Add(new(
            "Scheduled breaks",
            breakState,
            MasterLimitsEnabled && enabled > 0 ? EnforcementTone.Warn : EnforcementTone.Off,
            RulesTab.Breaks));
    }

    /// <summary>
    /// The master switch wins over the section's own flag. With limits paused, every section reads
    /// "Paused". Only an enabled section under active limits is split by its enforcement string
    /// into "Force stop" or "Warn".
    /// </summary>
    private string DescribeEnforcement(bool enabled, string? enforcement)
    {
        if (!MasterLimitsEnabled) return "Paused";
        if (!enabled) return "Off";
        return IsForceShutdown(enforcement) ? "Force stop" : "Warn";
    }

    /// <summary>
    /// Follows the same checks as DescribeEnforcement, but paused and off both map to the Off tone.
    /// </summary>
    private EnforcementTone ResolveTone(bool enabled, string? enforcement)
    {
        if (!MasterLimitsEnabled || !enabled) return EnforcementTone.Off;
        return IsForceShutdown(enforcement) ? EnforcementTone.Blocking : EnforcementTone.Warn;
    }

    public void OnAllowedHoursChanged()
    {
        // Returns early while values are being loaded, so populating the page does not mark it
        // dirty.
        if (_isPopulating)
            return;

        HasUnsavedChanges = true;
        UpdatePresetStatus();
        RefreshSummaries();
        RecountUnsavedChanges();
        RefreshWeekOverview();
        OnPropertyChanged(nameof(IsValid));
        OnPropertyChanged(nameof(CanSave));
    }

    public bool HasConflictFix => !string.IsNullOrEmpty(ConflictFixLabel);

    private void RefreshWeekOverview()
    {
        // Nested calls become no-ops while a rebuild is running. The finally block resets the flag
        // even if building the model throws, so later refreshes are not locked out.
        if (_refreshingWeek)
            return;

        _refreshingWeek = true;
        try
        {
            // Uses the effective rules, including any unsaved draft, so the lanes preview an edit
            // before it is saved.
            var breaks = EffectiveBreakRules();
            var model = ScheduleWeekBuilder.Build(Days, breaks, FamilyToday(),
                string.IsNullOrWhiteSpace(ChildName) ? "Your child" : ChildName);

            FamilyNowMinutes = FamilyMinutesPastMidnight();
            WeekLanes.Clear();
            foreach (var lane in model.Lanes) WeekLanes.Add(lane);

            ScheduleConflicts.Clear();
            foreach (var conflict in model.Conflicts) ScheduleConflicts.Add(conflict);

            HasScheduleConflicts = model.HasConflicts;
            // Only the first conflict drives the headline, detail and one-click fix. With no
            // conflicts all three become empty, which makes HasConflictFix false and clears
            // _conflictFix.
            var first = model.Conflicts.FirstOrDefault();
            ConflictHeadline = first?.Headline ?? string.Empty;
            ConflictDetail = first?.Detail ?? string.Empty;
            _conflictFix = first?.Fix;
            ConflictFixLabel = _conflictFix?.Label ?? string.Empty;

            // These run last because both read state set above. The upcoming list reads the
            // effective rules, and the summary reads the freshly filled ScheduleConflicts.
            RefreshNextUpToday();
            RefreshEnforcementSummary();
        }
        finally
        {
            _refreshingWeek = false;
        }
    }

    /// <summary>
    /// Returns the saved rules in order, swapping in a draft for the rule whose row is being
    /// edited. That rule is matched by reference, not by Id, and only the first editing row counts.
    /// A new unsaved break, if present, is appended at the end.
    /// </summary>
    private List<HouseRuleDTO> EffectiveBreakRules()
    {
        var editing = ScheduledBreakRows.FirstOrDefault(r => r.IsEditing);
        var list = new List<HouseRuleDTO>();
        foreach (var rule in ScheduledInterruptionRules)
            list.Add(editing is not null && ReferenceEquals(editing.Rule, rule) ? DraftRule(editing) : rule);
        if (DraftBreak is { } draft)
            list.Add(DraftRule(draft));
        return list;
    }

    /// <summary>
    /// Builds an unsaved rule from the row's editor values. A new row counts as enabled so its
    /// draft appears in previews, while an existing row keeps its saved Enabled flag. A null Id
    /// becomes an empty string.
    /// </summary>
    private static HouseRuleDTO DraftRule(ScheduledBreakRow row) => new()
    {
        Id = row.Rule.Id ?? string.Empty,
        Title = row.ResolvedEditTitle,
        Enabled = row.IsNew || row.Rule.Enabled,
        Parameters = new HouseRuleParametersDTO
        {
            ScheduledInterruption = new ScheduledInterruptionParametersDTO
            {
                Windows = row.BuildWindowDtos().ToList(),
                ReminderMinutesBefore = row.ResolvedReminderMinutes
            }
        }
    };

    /// <summary>
    /// Today is resolved in the family timezone from the current UTC time, not from the device's
    /// local zone.
    /// </summary>
    private DayOfWeek FamilyToday() =>
        PolicyClockFactory.ForFamilyTimeZone(_familyTimeZoneId).GetDayOfWeek(DateTime.UtcNow);

    private DateOnly FamilyTodayDate() =>
        PolicyClockFactory.ForFamilyTimeZone(_familyTimeZoneId).GetDay(DateTime.UtcNow);

    private void OnBreakEditorChanged(object? sender, EventArgs e)
    {
        // The week is rebuilt first because the editor preview below looks up the lane in
        // WeekLanes.
        RefreshWeekOverview();
        if (sender is ScheduledBreakRow row)
            RefreshEditorPreview(row);
    }

    private void RefreshEditorPreview(ScheduledBreakRow row)
    {
        // Only the first selected day is previewed. With no days selected, every preview field is
        // cleared and the lane set to null.
        var day = row.SelectedDayList().FirstOrDefault();
        if (row.SelectedDayList().Count == 0)
        {
            row.PreviewLane = null;
            row.PreviewDayLabel = string.Empty;
            row.PreviewAllowedText = string.Empty;
            row.EditConsequenceText = string.Empty;
            return;
        }

        var lane = WeekLanes.FirstOrDefault(l => l.Day == day);
        row.PreviewLane = lane;
        row.PreviewDayLabel = $"{day} preview";
        // Each allowed segment's start and end are formatted by AllowedHourWindow.Format and
        // joined with commas. A missing lane and a lane with no segments both read as no allowed
        // hours.
        row.PreviewAllowedText = lane is null || lane.AllowedSegments.Count == 0
            ? "no allowed hours that day"
            : "against allowed hours " + string.Join(", ", lane.AllowedSegments.Select(s => $"{AllowedHourWindow.Format(s.Item1)} – {AllowedHourWindow.Format(s.Item2)}"));
        // The day is shortened to the first three letters of its enum name, so Wednesday becomes
        // "Wed". The text is empty when no lane exists for that day.
        row.EditConsequenceText = lane is null
            ? string.Empty
            : $"Leaves {lane.PlayableText} of gaming on {day.ToString()[..3]}";
    }

    [RelayCommand]
    private async Task ApplyConflictFixAsync()
    {
        // Uses the fix captured by the last week rebuild. It does nothing when there is none, or
        // when no saved rule has the fix's rule Id.
        if (_conflictFix is not { } fix)
            return;

        var rule = ScheduledInterruptionRules.FirstOrDefault(r => r.Id == fix.Rule.Id);
        if (rule is null)
            return;

        // Copies every window into new objects. Windows whose start and end both match the fix
        // exactly (ordinal comparison) take the fix's new start and keep their day and end. Day is
        // not compared, so matching windows on every day are shifted.
        var windows = (rule.Parameters?.ScheduledInterruption?.Windows ?? new List<ScheduledTimeWindowDTO>())
            .Select(w => string.Equals(w.Start, fix.WindowStart, StringComparison.Ordinal)
                     && string.Equals(w.End, fix.WindowEnd, StringComparison.Ordinal)
                ? new ScheduledTimeWindowDTO { Day = w.Day, Start = fix.NewStart, End = w.End }
                : new ScheduledTimeWindowDTO { Day = w.Day, Start = w.Start, End = w.End })
            .ToList();

        // A blank title falls back to "Break", as in the upcoming list, and the rule's reminder
        // minutes are passed on unchanged.
        await UpdateScheduledBreakAsync(
            rule,
            string.IsNullOrWhiteSpace(rule.Title) ? "Break" : rule.Title,
            windows,
            rule.Parameters?.ScheduledInterruption?.ReminderMinutesBefore);
    }

    public bool HasNextUpToday => !HasNoUpcomingBreaks;

    /// <summary>
    /// Lists at most two upcoming break windows from the enabled effective rules, so an unsaved
    /// draft appears too.
    /// </summary>
    private void RefreshNextUpToday()
    {
        NextUpToday.Clear();

        var now = DateTime.UtcNow;
        var clock = PolicyClockFactory.ForFamilyTimeZone(_familyTimeZoneId);
        var windows = new List<(DateTime Start, string Title, string WindowStart, string WindowEnd)>();
        foreach (var rule in EffectiveBreakRules().Where(r => r.Enabled))
        {
            foreach (var window in rule.Parameters?.ScheduledInterruption?.Windows ?? new List<ScheduledTimeWindowDTO>())
            {
                var next = ScheduledInterruptionWindowMatcher.NextOccurrenceStartUtc(window, clock, now, 1440);
                // Skips windows with no next start or whose start is not after now.
                if (next is null || next <= now)
                    continue;
                windows.Add((next.Value,
                    string.IsNullOrWhiteSpace(rule.Title) ? "Break" : rule.Title,
                    window.Start,
                    window.End));
            }
        }

        // Grouping by title and window times keeps one entry per repeated window, such as the same
        // 19:00–19:30 break on several days, using its earliest start. The two soonest of those
        // are then taken.
        foreach (var item in windows
                     .GroupBy(w => (w.Title, w.WindowStart, w.WindowEnd))
                     .Select(g => g.OrderBy(u => u.Start).First())
                     .OrderBy(u => u.Start)
                     .Take(2))
        {
            // Rounds to whole minutes with a floor of one. A start 20 seconds away shows "in 1",
            // not "in 0", and 89.6 minutes shows as 90.
            var inMinutes = (int)Math.Max(1, Math.Round((item.Start - now).TotalMinutes));
            NextUpToday.Add(new(item.Title, ScheduledBreakRow.GlyphFor(item.Title), $"{item.WindowStart} – {item.WindowEnd} · in {FormatMinutes(inMinutes)}"));
        }

        // Derived from the list, so HasNextUpToday, its inverse, always matches what is shown.
        HasNoUpcomingBreaks = NextUpToday.Count == 0;
    }

    public bool CanSetDetectedTimeZone => HasDetectedTimeZone && !IsSavingFamilyTimeZone;

    private void RefreshFamilyTimeZoneDisplay()
    {
        var id = _familyTimeZoneId;
        // The clock shows only when the timezone comes from the family setting and is a non-blank,
        // non-UTC id. Otherwise it is hidden and its texts are cleared.
        if (_familyTimeZoneSource != FamilyPolicyTimeZoneSource.Family
            || string.IsNullOrWhiteSpace(id)
            || TimeZoneIds.IsUtcAlias(id))
        {
            HasFamilyTimeZone = false;
            FamilyTimeZoneCity = string.Empty;
            FamilyTimeZoneNowText = string.Empty;
            return;
        }

        FamilyTimeZoneCity = CityFromTimeZoneId(id);
        var clock = PolicyClockFactory.ForFamilyTimeZone(id);
        var now = clock.GetTimeOfDay(DateTime.UtcNow);
        FamilyTimeZoneNowText = now.ToString("HH:mm");
        HasFamilyTimeZone = true;
    }

    /// <summary>
    /// Takes the last slash-separated segment and turns underscores into spaces, so
    /// "America/New_York" becomes "New York". An id with no slash is returned whole.
    /// </summary>
    private static string CityFromTimeZoneId(string id) =>
        id.Split('/').Last().Replace('_', ' ');

    private void RefreshTimeZoneNudge()
    {
        // The nudge appears only when the family timezone is unconfigured and this user may edit
        // it. Otherwise every detection field is reset below.
        ShowUnconfiguredTimeZoneNudge =
            _familyTimeZoneSource == FamilyPolicyTimeZoneSource.Unconfigured
            && CanEditFamilyTimeZone;

        if (!ShowUnconfiguredTimeZoneNudge)
        {
            HasDetectedTimeZone = false;
            _detectedTimeZoneId = string.Empty;
            TimeZoneNudgeDetectedLabel = string.Empty;
            SetDetectedTimeZoneButtonLabel = string.Empty;
            return;
        }

        string? detected = null;
        try
        {
            // A detection failure is logged at debug level and treated as nothing detected, so the
            // nudge hides instead of the refresh failing.
            detected = _timeZoneDetector.Detect()?.CanonicalId;
        }
        catch (Exception ex)
        {
            _logger.LogDebug(ex, "Could not detect the device timezone for the schedule nudge.");
        }

        // UTC aliases count as undetected, matching the check in RefreshFamilyTimeZoneDisplay.
        if (string.IsNullOrWhiteSpace(detected) || TimeZoneIds.IsUtcAlias(detected))
        {
            HasDetectedTimeZone = false;
            _detectedTimeZoneId = string.Empty;
            TimeZoneNudgeDetectedLabel = string.Empty;
            SetDetectedTimeZoneButtonLabel = string.Empty;
            return;
        }

        _detectedTimeZoneId = detected;
        var city = TimeZonePresetCatalog.FormatCity(detected);
        var localTime = TimeZonePresetCatalog.FormatLocalTime(detected, DateTime.UtcNow);
        TimeZoneNudgeDetectedLabel = $"Detected from this PC: {city} ({localTime}).";
        SetDetectedTimeZoneButtonLabel = "Set to " + city;
        HasDetectedTimeZone = true;
    }

    [RelayCommand]
    private async Task SetDetectedFamilyTimeZoneAsync()
    {
        // Returns early unless editing is allowed, a family id exists, and the nudge currently
        // holds a detected id.
        if (!CanEditFamilyTimeZone
            || string.IsNullOrWhiteSpace(_familyId)
            || !HasDetectedTimeZone
            || string.IsNullOrWhiteSpace(_detectedTimeZoneId))
            return;

        // Copied before any await, because the local commit re-runs the nudge refresh, which
        // clears _detectedTimeZoneId once the source becomes Family.
        var timeZoneId = _detectedTimeZoneId;
        var city = TimeZonePresetCatalog.FormatCity(timeZoneId);

        try
        {
            IsSavingFamilyTimeZone = true;
            var result = await _settingsServiceV2.UpdateFamilyTimeZoneAsync(
                new UpdateFamilyTimeZoneDTO { TimeZoneId = timeZoneId },
                _familyId);

            // Prefers the id and configured flag returned by the server. When the result is null,
            // the detected id is stored as configured.
            await CommitFamilyTimeZoneLocallyAsync(
                result?.TimeZoneId ?? timeZoneId,
                result?.IsConfigured ?? true);

            ShowScheduleToast("Timezone set to " + city + ".", null);
            await LoadTopSummaryAsync();
            await LoadTodayUsageAsync();
        }
        catch (Core.Exceptions.OfflineRequestQueuedException)
        {
            // A request queued while offline is committed locally as if it succeeded. The summary
            // and usage reloads are skipped until it syncs.
            await CommitFamilyTimeZoneLocallyAsync(timeZoneId, true);
            ShowScheduleToast("Timezone set to " + city + ".", "Will sync when you're back online.");
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to set the family timezone from the schedule nudge.");
            ShowScheduleToast("Couldn't set the timezone.", "Try again, or choose one on the family page.");
        }
        finally
        {
            // The saving flag is cleared on every path, so CanSetDetectedTimeZone becomes true
            // again when a detection is still present.
            IsSavingFamilyTimeZone = false;
        }
    }

    /// <summary>
    /// Writes the timezone to local settings, the runtime cache and, when the card has a user id,
    /// the offline day store. It then updates the in-memory fields and refreshes the display.
    /// Without a family id it does nothing.
    /// </summary>
    private async Task CommitFamilyTimeZoneLocallyAsync(string timeZoneId, bool isConfigured)
    {
        if (string.IsNullOrWhiteSpace(_familyId))
            return;

        await _localSettingsService.SaveSettingAsync(ScheduledInterruptionCacheKeys.TimeZone(_familyId), timeZoneId);
        await _localSettingsService.SaveSettingAsync(ScheduledInterruptionCacheKeys.TimeZoneConfigured(_familyId), isConfigured);
        _scheduledInterruptionRuntimeCache.UpdateTimeZone(_familyId, timeZoneId, isConfigured);

        if (!string.IsNullOrWhiteSpace(_card?.UserId))
            _offlineOwningDayStore.UpdateFamilyTimeZone(_card.UserId, _familyId, timeZoneId, isConfigured);

        _familyTimeZoneId = timeZoneId;
        _familyTimeZoneSource = isConfigured
            ? FamilyPolicyTimeZoneSource.Family
            : FamilyPolicyTimeZoneSource.Unconfigured;
        // Once the source becomes Family, the nudge refresh hides the nudge and clears the
        // detected id.
        RefreshFamilyTimeZoneDisplay();
        RefreshTimeZoneNudge();
    }

    [RelayCommand]
    private void OpenFamilyTimeZoneSettings()
    {
        _navigationService.NavigateTo(typeof(FamilyManagementViewModel).FullName!,
            "open-timezone-picker");
    }

    private void StartClock()
    {
        // The display refreshes on every call, but the timer is created only once. If creation
        // throws, the field stays null, so a later call tries again.
        RefreshFamilyTimeZoneDisplay();
        if (_clockTimer is not null)
            return;
        try
        {
            _clockTimer = new DispatcherTimer { Interval = TimeSpan.FromMinutes(1) };
            _clockTimer.Tick += OnClockTick;
            _clockTimer.Start();
        }
        catch (Exception ex)
        {
            _clockTimer = null;
            _logger.LogDebug(ex, "No dispatcher for the schedule clock; the timezone anchor will not tick.");
        }
    }

    /// <summary>
    /// Runs once a minute and refreshes everything time-dependent except the week lanes.
    /// </summary>
    private void OnClockTick(object? sender, object e)
    {
        RefreshFamilyTimeZoneDisplay();
        RefreshTimeZoneNudge();
        FamilyNowMinutes = FamilyMinutesPastMidnight();
        RefreshNextUpToday();
    }

    /// <summary>
    /// Truncates to whole minutes in the family timezone, so 14:37:50 gives 877.
    /// </summary>
    private int FamilyMinutesPastMidnight()
    {
        var now = PolicyClockFactory.ForFamilyTimeZone(_familyTimeZoneId).GetTimeOfDay(DateTime.UtcNow).ToTimeSpan();
        return (int)now.TotalMinutes;
    }

    /// <summary>
    /// Unhooks Tick before dropping the timer, so a stopped timer cannot call back into this view
    /// model. A second call does nothing.
    /// </summary>
    public void StopClock()
    {
        if (_clockTimer is null)
            return;
        _clockTimer.Tick -= OnClockTick;
        _clockTimer.Stop();
        _clockTimer = null;
    }

    /// <summary>
    /// Used for on/off and enforcement toggles. Unlike OnAllowedHoursChanged, it does not rebuild
    /// the week overview or preset status.
    /// </summary>
    private void MarkControlStateChanged()
    {
        if (_isPopulating)
            return;
        RefreshEnforcementSummary();
        RefreshSummaries();
        RefreshEnforcementText();
        HasUnsavedChanges = true;
        RecountUnsavedChanges();
        OnPropertyChanged(nameof(IsValid));
        OnPropertyChanged(nameof(CanSave));
    }


    private void RefreshEnforcementText()
    {
        OnPropertyChanged(nameof(WeeklyEnforcementText));
        OnPropertyChanged(nameof(DailyEnforcementText));
        OnPropertyChanged(nameof(AllowedHoursEnforcementText));
    }

    public string WeeklyAllowanceSummary =>
        WeeklyScreenMinutes <= 0 && WeeklyGameMinutes <= 0
            ? "No weekly ceiling set"
            : $"{FormatAllowance(WeeklyScreenMinutes)} screen · {FormatAllowance(WeeklyGameMinutes)} gaming per week";

    public string DailyLimitsSummary
    {
        get
        {
            // Counts days where either limit is positive, for example "3 of 7 days have a limit".
            var days = Days.Count(d => d.ScreenTimeLimitMinutes > 0 || d.GameTimeLimitMinutes > 0);
            return days == 0 ? "No daily limits set" : $"{days} of {Days.Count} days have a limit";
        }
    }

    public string AllowedHoursSummary
    {
        get
        {
            // Sums screen and gaming windows over all days, and uses the singular "window" only
            // for a total of exactly one.
            var windows = Days.Sum(d => d.ScreenWindows.Count + d.GameWindows.Count);
            return windows == 0 ? "No windows set — every day unrestricted" : $"{windows} {(windows == 1 ? "window" : "windows")} across the week";
        }
    }

    private static string FormatAllowance(int minutes) => minutes <= 0 ? "none" : FormatMinutes(minutes);

    /// <summary>
    /// These summaries are computed getters, so change notifications must be raised for bindings to
    /// re-read them.
    /// </summary>
    private void RefreshSummaries()
    {
        OnPropertyChanged(nameof(WeeklyAllowanceSummary));
        OnPropertyChanged(nameof(DailyLimitsSummary));
        OnPropertyChanged(nameof(AllowedHoursSummary));
    }

}
