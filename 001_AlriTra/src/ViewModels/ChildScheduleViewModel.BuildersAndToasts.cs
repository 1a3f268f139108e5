/*
 * Turns the per-day schedule models into the limits, weekly allowance and allowed-hours DTOs, and
 * checks whether the current days match one of the weekly presets. It also copies break timer
 * settings into per-user keyed usage settings and keeps a three-second schedule toast that the
 * next toast replaces. It loads the family time zone and the scheduled interruption rules, storing
 * each in local settings and the runtime cache. If the rules request fails, it falls back to the
 * newest cached snapshot of those rules. State is shared through fields: _card identifies the
 * child, _familyId gates every family load, and _familyTimeZoneId is written by the service load
 * and then overwritten by the resolver.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using AlriTra.Contracts.Services;
using AlriTra.Contracts.ViewModels;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Models.Usage.OwningDay;
using AlriTra.Core.Services;
using AlriTra.Core.Services.DTO.V2.Settings;
using AlriTra.Core.Services.DTO.V2.SchedulePresets;
using AlriTra.Services;
using AlriTra.Models;
using Microsoft.Extensions.Logging;

namespace AlriTra.ViewModels;

public partial class ChildScheduleViewModel : ObservableObject, INavigationAware
{
    /// <summary>
    /// Writes five settings whose keys start with the child's id. The id is Member.Id when a member
    /// is present and UserId otherwise. Without the early return on an empty id, the keys would
    /// have no user prefix.
    /// </summary>
    private void SyncLegacyBreakSettings(UpdateBreakTimerSettingsDTO settings)
    {
        var userId = _card?.Member?.Id.ToString() ?? _card?.UserId ?? string.Empty;
        if (string.IsNullOrWhiteSpace(userId))
            return;

        // Clamps the interval to 1..480 minutes, so 0 becomes 1 and 600 becomes 480. 480 is also
        // the largest frequency option.
        var intervalMinutes = Math.Clamp(settings.IntervalMinutes, 1, 480);
        // A positive warning value is used as it is, with no clamp. Otherwise the remembered
        // warning from when notifications were on is clamped to 1..30, so a remembered 0 becomes
        // 1.
        var leadTimeMinutes = settings.WarningMinutesBefore > 0
            ? settings.WarningMinutesBefore
            : Math.Clamp(_warningMinutesWhenNotificationsWereOn, 1, 30);
        // Clamps the duration to 1..60, which matches the largest duration option, 12 × 5 = 60.
        var durationMinutes = Math.Clamp(settings.BreakDurationMinutes, 1, 60);

        // The enabled flag depends on whether the settings apply to the card's UserId, even when
        // the key prefix came from Member.Id. A null enforcement is stored as EnforcementWarning.
        _usageSettingsService.SetSettingsBool($"{userId}IsBreakEnabled", settings.AppliesTo(_card?.UserId));
        _usageSettingsService.SetSettings($"{userId}BreakEnforcement", settings.Enforcement ?? EnforcementWarning);
        _usageSettingsService.SetSettingsInt($"{userId}BreakInterval", intervalMinutes);
        _usageSettingsService.SetSettingsInt($"{userId}BreakLeadTime", leadTimeMinutes);
        _usageSettingsService.SetSettingsInt($"{userId}BreakDuration", durationMinutes);
    }

    /// <summary>
    /// A cached value is accepted only if it equals one of the offered options. A missing key reads
    /// as null, and both that case and an unknown value such as 45 fall back to 60.
    /// </summary>
    private async Task LoadBreakStartAfterLocalAsync()
    {
        var key = GetBreakStartAfterCacheKey();
        var minutes = await _localSettingsService.ReadSettingAsync<int?>(key);
        if (minutes is { } cached && BreakStartAfterOptions.Any(option => option.Minutes == cached))
        {
            BreakStartAfterMinutes = cached;
            return;
        }

        BreakStartAfterMinutes = 60;
    }

    private async Task SaveBreakStartAfterLocalAsync()
    {
        var key = GetBreakStartAfterCacheKey();
        await _localSettingsService.SaveSettingAsync(key, BreakStartAfterMinutes);
    }

    /// <summary>
    /// Resolves the id the same way as SyncLegacyBreakSettings. With no id at all, the key is just
    /// the prefix, and every such case shares it.
    /// </summary>
    private string GetBreakStartAfterCacheKey()
    {
        var userId = _card?.Member?.Id.ToString() ?? _card?.UserId ?? string.Empty;
        return $"break_start_after_{userId}";
    }

    /// <summary>
    /// Compact form: 90 gives "1h 30m", 120 gives "2h", 45 gives "45m", and zero or negative gives
    /// "0m".
    /// </summary>
    private static string FormatMinutes(int minutes)
    {
        if (minutes <= 0) return "0m";
        var h = minutes / 60;
        var m = minutes % 60;
        if (h > 0 && m > 0) return $"{h}h {m}m";
        if (h > 0) return $"{h}h";
        return $"{m}m";
    }

    /// <summary>
    /// Always shows both parts, with minutes padded to two digits. 90 gives "1h 30min", 5 gives "0h
    /// 05min", and negative input is treated as 0, giving "0h 00min".
    /// </summary>
    private static string FormatMinutesVerbose(int minutes)
    {
        var safeMinutes = Math.Max(0, minutes);
        var hours = safeMinutes / 60;
        var remainingMinutes = safeMinutes % 60;
        return $"{hours}h {remainingMinutes:00}min";
    }

    /// <summary>
    /// Cancels the previous hide timer so it cannot close this toast early. The new source is
    /// stored before the fire-and-forget hide starts, so the hide can recognise itself as the
    /// current toast.
    /// </summary>
    private void ShowScheduleToast(string title, string? detail = null)
    {
        _scheduleToastCancellationTokenSource?.Cancel();
        var cancellationTokenSource = new CancellationTokenSource();
        _scheduleToastCancellationTokenSource = cancellationTokenSource;
        ScheduleToastTitle = title;
        ScheduleToastDetail = detail ?? string.Empty;
        IsScheduleToastVisible = true;
        _ = HideScheduleToastAfterDelayAsync(cancellationTokenSource);
    }

    private async Task HideScheduleToastAfterDelayAsync(CancellationTokenSource cancellationTokenSource)
    {
        try
        {
            await Task.Delay(TimeSpan.FromSeconds(3), cancellationTokenSource.Token);
            // Only the toast that still owns the field hides the banner. If the delay ends just as
            // a newer toast takes over, the newer toast stays visible.
            if (ReferenceEquals(_scheduleToastCancellationTokenSource, cancellationTokenSource))
                IsScheduleToastVisible = false;
        }
        catch (OperationCanceledException)
        {
            // A newer toast replaced this one.
        }
    }

    /// <summary>
    /// Exact, case-sensitive names of the day properties that count as schedule values. Any other
    /// property name returns false.
    /// </summary>
    private static bool IsScheduleValueProperty(string? propertyName) =>
        propertyName is "GameTimeLimitMinutes" or "ScreenTimeLimitMinutes"
            or "GameTimeWindowStart" or "GameTimeWindowEnd"
            or "ScreenTimeWindowStart" or "ScreenTimeWindowEnd";

    /// <summary>
    /// Editing either end of a window gives the same message, which shows both ends. Limit messages
    /// use DailyLimitOption.FormatDuration, and unknown names give an empty string.
    /// </summary>
    private static string GetScheduleChangeDetail(DayScheduleItem day, string? propertyName) =>
        propertyName switch
        {
            "GameTimeLimitMinutes" => $"Gaming limit set to {DailyLimitOption.FormatDuration(day.GameTimeLimitMinutes)}.",
            "ScreenTimeLimitMinutes" => $"Screen time limit set to {DailyLimitOption.FormatDuration(day.ScreenTimeLimitMinutes)}.",
            "GameTimeWindowStart" or "GameTimeWindowEnd" => $"Gaming window set to {day.GameTimeWindowStart} to {day.GameTimeWindowEnd}.",
            "ScreenTimeWindowStart" or "ScreenTimeWindowEnd" => $"Screen time window set to {day.ScreenTimeWindowStart} to {day.ScreenTimeWindowEnd}.",
            _ => string.Empty
        };

    /// <summary>
    /// The first preset in WeeklyPresets order that matches wins. With no match, the preset flag is
    /// cleared and the status reads "Custom schedule".
    /// </summary>
    private void UpdatePresetStatus()
    {
        var match = WeeklyPresets.FirstOrDefault(IsPresetMatch);
        IsPresetScheduleEnabled = match != null;
        PresetScheduleStatusText = match?.Name ?? "Custom schedule";
    }

    private bool IsPresetMatch(WeeklySchedulePresetDTO preset)
    {
        // A preset with no slots, or a view model with no days, never matches.
        if (preset.Slots == null || preset.Slots.Length == 0 || Days.Count == 0)
            return false;

        foreach (var model in Days)
        {
            // Slots are found by day name, ignoring case. Every model day needs a slot, while
            // slots for days not in Days are ignored.
            var slot = preset.Slots.FirstOrDefault(s => s.Day.Equals(model.DayName, StringComparison.OrdinalIgnoreCase));
            if (slot == null) return false;
            var definition = ResolveSlotDefinition(slot);
            if (definition == null) return false;

            // Missing values get the same defaults as RevertSchedule: a limit of 0 and a
            // 00:00–23:59 window. A preset with no Game section therefore matches a day with a 0
            // game limit and a full-day window. Times are compared as exact strings, so "0:00"
            // does not equal "00:00".
            var gameLimit = definition.Game?.TimeLimitMinutes ?? 0;
            var screenLimit = definition.ScreenTime?.TimeLimitMinutes ?? 0;
            var gameStart = definition.Game?.TimeRange?.Start ?? "00:00";
            var gameEnd = definition.Game?.TimeRange?.End ?? "23:59";
            var screenStart = definition.ScreenTime?.TimeRange?.Start ?? "00:00";
            var screenEnd = definition.ScreenTime?.TimeRange?.End ?? "23:59";
            if (gameLimit != model.GameTimeLimitMinutes
                || screenLimit != model.ScreenTimeLimitMinutes
                || gameStart != model.GameTimeWindowStart
                || gameEnd != model.GameTimeWindowEnd
                || screenStart != model.ScreenTimeWindowStart
                || screenEnd != model.ScreenTimeWindowEnd)
                return false;
        }

        return true;
    }

    /// <summary>
    /// The per-day entries always carry a full-day 00:00–23:59 range, and the day's window start
    /// and end fields are not sent here. Allowed hours come from each day's ScreenWindows and
    /// GameWindows lists through BuildAllowedHoursDTO. UserId is taken from _card.UserId, not from
    /// Member.Id.
    /// </summary>
    private UsageLimitsDTO BuildUsageLimitsDTO()
    {
        return new UsageLimitsDTO
        {
            UserId = _card?.UserId ?? string.Empty,
            IsEnabled = MasterLimitsEnabled,
            Enforcement = DailyEnforcement,
            DailyLimitIsEnabled = DailyLimitsEnabled,
            UsageLimitByDay = Days.Select(d => new UsageLimitByDayDTO
            {
                Day = d.DayName,
                Game = new TimeQuotaDTO { TimeLimitMinutes = d.GameTimeLimitMinutes, TimeRange = new TimeRangeDTO { Start = "00:00", End = "23:59" } },
                ScreenTime = new TimeQuotaDTO { TimeLimitMinutes = d.ScreenTimeLimitMinutes, TimeRange = new TimeRangeDTO { Start = "00:00", End = "23:59" } }
            }).ToArray(),
            WeeklyAllowance = BuildWeeklyAllowanceDTO(),
            AllowedHours = BuildAllowedHoursDTO()
        };
    }

    /// <summary>
    /// A weekly amount of zero or less is sent as null rather than 0.
    /// </summary>
    private WeeklyAllowanceDTO BuildWeeklyAllowanceDTO()
    {
        return new WeeklyAllowanceDTO
        {
            IsEnabled = WeeklyAllowanceEnabled,
            Enforcement = WeeklyEnforcement,
            ScreenTimeMinutes = WeeklyScreenMinutes > 0 ? WeeklyScreenMinutes : null,
            GameTimeMinutes = WeeklyGameMinutes > 0 ? WeeklyGameMinutes : null
        };
    }

    private AllowedHoursDTO BuildAllowedHoursDTO()
    {
        return new AllowedHoursDTO
        {
            IsEnabled = AllowedHoursEnabled,
            Enforcement = AllowedHoursEnforcement,
            Days = Days.Select(d => new AllowedHoursDayDTO
            {
                Day = d.DayName,
                ScreenTime = ToRanges(d.ScreenWindows),
                Game = ToRanges(d.GameWindows)
            }).ToArray()
        };
    }

    /// <summary>
    /// Drops zero-length windows and sorts the rest by start, without merging overlaps. For
    /// example, 18:00–20:00, 08:00–08:00 and 07:00–09:00 become [07:00–09:00, 18:00–20:00].
    /// </summary>
    private static TimeRangeDTO[] ToRanges(IEnumerable<AllowedHourWindow> windows)
    {
        return windows
            .Where(w => w.StartMinutes != w.EndMinutes)
            .OrderBy(w => w.StartMinutes)
            .Select(w => new TimeRangeDTO { Start = w.StartText, End = w.EndText })
            .ToArray();
    }

    /// <summary>
    /// Returns true if the game time limit is within bounds (i.e. not greater than screen time limit).
    /// </summary>
    public static bool ValidateDaySchedule(int gameMinutes, int screenMinutes)
    {
        // Equal values pass, so 60/60 is true and 90/60 is false.
        return gameMinutes <= screenMinutes;
    }

    private static IReadOnlyList<BreakStartAfterOption> BuildBreakStartAfterOptions()
    {
        return
        [
            new BreakStartAfterOption("Immediately", 0),
            new BreakStartAfterOption("30 minutes of play", 30),
            new BreakStartAfterOption("1 hour of play", 60),
            new BreakStartAfterOption("1 hour 30 minutes of play", 90),
            new BreakStartAfterOption("2 hours of play", 120)
        ];
    }

    private static IReadOnlyList<MinuteOption> BuildFrequencyOptions()
    {
        return
        [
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
        ];
    }

    private static IReadOnlyList<MinuteOption> BuildDurationOptions()
    {
        // Gives 12 options from 5 to 60 minutes in steps of 5.
        return [.. Enumerable.Range(1, 12).Select(i => i * 5).Select(m => new MinuteOption($"{m} min break", m))];
    }

    /// <summary>
    /// Returns the option nearest to the value by absolute difference. Because the test is a strict
    /// less-than, a tie keeps the earlier option, so 45 with [30, 60] gives 30. An empty list
    /// returns the value unchanged.
    /// </summary>
    private static int SnapToOption(int value, IReadOnlyList<int> options)
    {
        if (options.Count == 0)
            return value;

        var best = options[0];
        var bestDiff = Math.Abs(value - best);
        for (var i = 1; i < options.Count; i++)
        {
            var diff = Math.Abs(value - options[i]);
            if (diff < bestDiff)
            {
                bestDiff = diff;
                best = options[i];
            }
        }

        return best;
    }

    /// <summary>
    /// Same nearest-match rule applied to the Minutes of each option. For example, 100 against the
    /// frequency options gives 90 (difference 10, against 20 for 120).
    /// </summary>
    private static int SnapToOption(int value, IReadOnlyList<MinuteOption> options)
    {
        if (options.Count == 0)
            return value;

        var best = options[0].Minutes;
        var bestDiff = Math.Abs(value - best);
        for (var i = 1; i < options.Count; i++)
        {
            var diff = Math.Abs(value - options[i].Minutes);
            if (diff < bestDiff)
            {
                bestDiff = diff;
                best = options[i].Minutes;
            }
        }

        return best;
    }

    /// <summary>
    /// Applies the source day's limits and windows to every other day in the list.
    /// </summary>
    public static void ApplySetAllDays(IList<DayScheduleItem> days, int sourceIndex)
    {
        // An out-of-range source index does nothing.
        if (sourceIndex < 0 || sourceIndex >= days.Count)
            return;

        var source = days[sourceIndex];
        for (var i = 0; i < days.Count; i++)
        {
            if (i == sourceIndex)
                continue;

            // Copies only the two limits and the four window strings. The ScreenWindows and
            // GameWindows lists of the other days are left as they were.
            days[i].GameTimeLimitMinutes = source.GameTimeLimitMinutes;
            days[i].ScreenTimeLimitMinutes = source.ScreenTimeLimitMinutes;
            days[i].GameTimeWindowStart = source.GameTimeWindowStart;
            days[i].GameTimeWindowEnd = source.GameTimeWindowEnd;
            days[i].ScreenTimeWindowStart = source.ScreenTimeWindowStart;
            days[i].ScreenTimeWindowEnd = source.ScreenTimeWindowEnd;
        }
    }

    /// <summary>
    /// Resets the day models back to the values stored in the saved settings DTO.
    /// Days without explicit configuration fall back to defaults (0 / "00:00" / "23:59").
    /// </summary>
    public static void RevertSchedule(UsageLimitsDTO saved, IList<DayScheduleItem> days)
    {
        // Days are paired with DayNames by position, not by each item's DayName, and the loop
        // stops at the shorter of the two. A null UsageLimitByDay, or a day with no saved entry,
        // resets that day to the defaults.
        for (var i = 0; i < days.Count && i < DayNames.Length; i++)
        {
            var dayName = DayNames[i];
            var limitEntry = saved.UsageLimitByDay?.FirstOrDefault(d =>
                d.Day.Equals(dayName, StringComparison.OrdinalIgnoreCase));

            days[i].GameTimeLimitMinutes = limitEntry?.Game?.TimeLimitMinutes ?? 0;
            days[i].ScreenTimeLimitMinutes = limitEntry?.ScreenTime?.TimeLimitMinutes ?? 0;
            days[i].GameTimeWindowStart = limitEntry?.Game?.TimeRange?.Start ?? "00:00";
            days[i].GameTimeWindowEnd = limitEntry?.Game?.TimeRange?.End ?? "23:59";
            days[i].ScreenTimeWindowStart = limitEntry?.ScreenTime?.TimeRange?.Start ?? "00:00";
            days[i].ScreenTimeWindowEnd = limitEntry?.ScreenTime?.TimeRange?.End ?? "23:59";
        }
    }

    private async Task LoadFamilyTimeZoneAsync()
    {
        // With no family id, nothing is loaded and the clock is not started.
        if (string.IsNullOrWhiteSpace(_familyId))
            return;

        try
        {
            // A null response only logs a warning and leaves the previous _familyTimeZoneId in
            // place. Exceptions are logged and swallowed, so resolution and the clock still run
            // afterwards.
            var timeZone = await _settingsServiceV2.GetFamilyTimeZoneAsync(_familyId);
            if (timeZone is null)
            {
                _logger.LogWarning("Family timezone response was empty for the schedule page.");
            }
            else
            {
                // A null id is stored as an empty string. The value is written to local settings
                // and the runtime cache before resolution, and the resolver is built on that same
                // runtime cache.
                _familyTimeZoneId = timeZone.TimeZoneId ?? string.Empty;
                await _localSettingsService.SaveSettingAsync(ScheduledInterruptionCacheKeys.TimeZone(_familyId), _familyTimeZoneId);
                await _localSettingsService.SaveSettingAsync(
                    ScheduledInterruptionCacheKeys.TimeZoneConfigured(_familyId),
                    timeZone.IsConfigured);
                _scheduledInterruptionRuntimeCache.UpdateTimeZone(_familyId, _familyTimeZoneId, timeZone.IsConfigured);
            }
        }
        catch (Exception exception)
        {
            _logger.LogWarning(exception, "Failed to load family timezone for schedule page.");
        }

        ResolveFamilyTimeZoneSource();
        StartClock();
    }

    private void ResolveFamilyTimeZoneSource()
    {
        if (string.IsNullOrWhiteSpace(_familyId))
            return;

        // Offline owning-day state is loaded only when the card has a user id; otherwise the
        // resolver gets null.
        var offlineOwningDayState = string.IsNullOrWhiteSpace(_card?.UserId)
            ? null
            : _offlineOwningDayStore.Load(_card.UserId, _familyId);
        var resolvedTimeZone = new FamilyPolicyTimeZoneResolver(_scheduledInterruptionRuntimeCache)
            .Resolve(offlineOwningDayState, _familyId);

        _familyTimeZoneSource = resolvedTimeZone.Source;
        // An unconfigured result replaces any loaded id with "UTC", and the nudge is refreshed
        // from the new source.
        _familyTimeZoneId = resolvedTimeZone.IsConfigured ? resolvedTimeZone.TimeZoneId : "UTC";
        RefreshTimeZoneNudge();
    }

    private async Task LoadScheduledInterruptionsAsync()
    {
        if (string.IsNullOrWhiteSpace(_familyId))
            return;

        try
        {
            var rules = await _scheduledInterruptionService.GetRulesAsync(_familyId);
            // The full family rule list is persisted before filtering, so the caches hold every
            // child's rules, not only the selected child's.
            var rulesList = rules.ToList();
            await PersistScheduledInterruptionRulesAsync(rulesList);

            // The list is cleared in both paths, so rules shown for an earlier load do not remain.
            // Each kept rule gets its window summary before it is added.
            ScheduledInterruptionRules.Clear();
            foreach (var rule in rules.Where(RuleTargetsSelectedChild))
            {
                PopulateRuleWindowSummary(rule);
                ScheduledInterruptionRules.Add(rule);
            }
        }
        catch (Exception exception)
        {
            _logger.LogWarning(exception, "Failed to load scheduled interruptions.");

            // When nothing is cached, the list stays empty. A cached snapshot is merged back into
            // the runtime cache with no time zone.
            var cachedSnapshot = await LoadCachedScheduledInterruptionRulesAsync();
            ScheduledInterruptionRules.Clear();
            if (cachedSnapshot != null)
            {
                _scheduledInterruptionRuntimeCache.MergeSnapshot(_familyId, cachedSnapshot, timeZone: null);
                foreach (var rule in cachedSnapshot.Rules.Where(RuleTargetsSelectedChild))
                {
                    PopulateRuleWindowSummary(rule);
                    ScheduledInterruptionRules.Add(rule);
                }
            }
        }

        // Scheduled breaks are refreshed after both the success path and the fallback.
        RefreshScheduledBreaks();
    }

    /// <summary>
    /// Collects up to three snapshots: the runtime cache, the offline owning-day state, and the
    /// local "_snapshot" key. The newest UpdatedAtUtc wins, and because OrderByDescending is
    /// stable, a tie goes to the earliest of those three sources. The plain rules list is read only
    /// when none of them exists, and it is wrapped with DateTime.MinValue.
    /// </summary>
    private async Task<ScheduledInterruptionRulesSnapshot?> LoadCachedScheduledInterruptionRulesAsync()
    {
        var candidates = new List<ScheduledInterruptionRulesSnapshot>();
        var runtimeSnapshot = _scheduledInterruptionRuntimeCache.GetRules(_familyId);
        if (runtimeSnapshot != null)
            candidates.Add(runtimeSnapshot);

        var offlineOwningDayState = _card == null ? null : _offlineOwningDayStore.Load(_card.UserId, _familyId);
        if (offlineOwningDayState != null)
        {
            candidates.Add(new ScheduledInterruptionRulesSnapshot(
                offlineOwningDayState.ScheduledInterruptionRules,
                offlineOwningDayState.RulesRefreshedAtUtc));
        }

        var localRulesSnapshot = await _localSettingsService.ReadSettingAsync<ScheduledInterruptionRulesSnapshot?>(
            ScheduledInterruptionCacheKeys.Rules(_familyId) + "_snapshot");
        if (localRulesSnapshot != null)
            candidates.Add(localRulesSnapshot);

        if (candidates.Count > 0)
            return candidates.OrderByDescending(candidate => candidate.UpdatedAtUtc).First();

        var cachedRulesList = await _localSettingsService.ReadSettingAsync<List<HouseRuleDTO>>(
            ScheduledInterruptionCacheKeys.Rules(_familyId));
        return cachedRulesList is null
            ? null
            : new ScheduledInterruptionRulesSnapshot(cachedRulesList, DateTime.MinValue);
    }

    /// <summary>
    /// A rule with a null or empty target list applies to every child. Otherwise it applies only
    /// when it lists the card's UserId, ignoring case. With no card, only untargeted rules pass.
    /// </summary>
    private bool RuleTargetsSelectedChild(HouseRuleDTO rule)
    {
        var targetUserIds = rule.Parameters?.ScheduledInterruption?.TargetUserIds;
        return targetUserIds is null
            || targetUserIds.Count == 0
            || (_card is not null && targetUserIds.Contains(_card.UserId, StringComparer.OrdinalIgnoreCase));
    }
}
