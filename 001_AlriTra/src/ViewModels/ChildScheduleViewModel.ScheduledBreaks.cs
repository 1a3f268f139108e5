/*
 * Handles a child's scheduled break rules from a non-child view. New rules are sent to the
 * scheduled interruption service, toggled and deleted through it, and then the list is reloaded.
 * Rule lists are also saved to local settings, to a runtime cache and to an offline store. Each
 * public action returns early in child mode, and also when there is no family id or no card where
 * one is needed.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using AlriTra.Contracts.ViewModels;
using AlriTra.Contracts.Services;
using AlriTra.Core.Exceptions;
using AlriTra.Core.Services.DTO.V2.Settings;
using AlriTra.Helpers;
using AlriTra.Models;
using AlriTra.Services;
using Microsoft.Extensions.Logging;

namespace AlriTra.ViewModels;

public partial class ChildScheduleViewModel : ObservableObject, INavigationAware
{

    /// <summary>
    /// Saves the list in three places, in this order. The runtime cache is updated before GetRules
    /// so that the saved snapshot holds the new list, and the snapshot's UpdatedAtUtc is then
    /// passed to the offline store. Without a family id nothing is written.
    /// </summary>
    private async Task PersistScheduledInterruptionRulesAsync(IReadOnlyList<HouseRuleDTO> ruleList)
    {
        if (string.IsNullOrWhiteSpace(_familyId))
        {
            return;
        }

        await _localSettingsService.SaveSettingAsync(ScheduledInterruptionCacheKeys.Rules(_familyId), ruleList.ToList());

        _scheduledInterruptionRuntimeCache.UpdateRules(_familyId, ruleList);

        var snapshot = _scheduledInterruptionRuntimeCache.GetRules(_familyId);
        await _localSettingsService.SaveSettingAsync(
            ScheduledInterruptionCacheKeys.Rules(_familyId) + "_snapshot",
            snapshot);

        // The offline store is keyed by the card's user, so without a card only the settings and
        // the runtime cache are written.
        if (_card == null || string.IsNullOrWhiteSpace(_card.UserId))
        {
            return;
        }

        _offlineOwningDayStore.UpdateScheduledInterruptionRules(_card.UserId, _familyId, ruleList, snapshot.UpdatedAtUtc);
    }

    public async Task<bool> CreateScheduledBreakAsync(
        string title,
        IReadOnlyList<ScheduledTimeWindowDTO> windows,
        int? reminderMinutesBefore = null)
    {
        if (IsChildMode || _card == null || string.IsNullOrWhiteSpace(_familyId))
        {
            return false;
        }

        // An empty window list is refused before any service call.
        if (windows.Count == 0)
        {
            return false;
        }

        // The summary is built once and used in both the rule description and the toast.
        var summary = DescribeWindows(windows);

        try
        {
            var created = await _scheduledInterruptionService.CreateAsync(
                new ScheduledInterruptionRuleCreateDTO
                {
                    Title = title,
                    Description = $"{title} ({summary}).",
                    Enforcement = EnforcementWarning,
                    Scope = "AllDeviceUse",
                    ReminderMinutesBefore = reminderMinutesBefore,
                    Windows = windows.ToList(),
                    TargetUserIds = [_card.UserId]
                },
                _familyId!);

            PopulateRuleWindowSummary(created);
            ScheduledInterruptionRules.Add(created);
            // The list is reloaded even after the local add, so the collection matches what the
            // load returns.
            await LoadScheduledInterruptionsAsync();

            ShowScheduleToast("Break saved", $"{title} runs {summary}.");
            return true;
        }
        catch (OfflineRequestQueuedException)
        {
            ShowScheduleToast("Break queued offline", "Action queued offline. It will sync when you're back online.");
            return true;
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to create scheduled break.");
            ShowScheduleToast("Could not save break", ex.Message);
            return false;
        }
    }

    /// <summary>
    /// Days are deduplicated ignoring case and time ranges exactly, so the pairing of day and time
    /// is lost. For example, Mon and mon at 08:00-09:00 plus Tue at 10:00-11:00 give "Mon, Tue
    /// 08:00-09:00, 10:00-11:00", assuming Start and End print that way.
    /// </summary>
    private static string DescribeWindows(IReadOnlyList<ScheduledTimeWindowDTO> windows)
    {
        if (windows.Count == 0)
        {
            return "no times";
        }

        var days = windows
            .Select(w => w.Day)
            .Distinct(StringComparer.OrdinalIgnoreCase)
            .ToList();
        var times = windows
            .Select(w => $"{w.Start}-{w.End}")
            .Distinct(StringComparer.Ordinal)
            .ToList();

        var dayPart = days.Count == 1 ? days[0] : string.Join(", ", days);
        var timePart = string.Join(", ", times);
        return $"{dayPart} {timePart}";
    }

    private static void PopulateRuleWindowSummary(HouseRuleDTO rule)
    {
        // Unlike DescribeWindows, this keeps each window's day paired with its times. A null
        // parameter chain or an empty list clears the summary.
        var windows = rule.Parameters?.ScheduledInterruption?.Windows;
        if (windows is not { Count: > 0 })
        {
            rule.WindowSummary = string.Empty;
            return;
        }

        rule.WindowSummary = string.Join(", ", windows.Select(w => $"{w.Day} {w.Start}-{w.End}"));
    }

    [RelayCommand]
    private async Task ToggleScheduledInterruptionAsync(HouseRuleDTO rule)
    {
        if (IsChildMode || rule == null || string.IsNullOrWhiteSpace(_familyId))
        {
            return;
        }

        try
        {
            // The requested state is the opposite of Enabled as the caller's copy shows it.
            var updated = await _scheduledInterruptionService.ToggleAsync(rule.Id, !rule.Enabled, _familyId!);
            // If the rule is no longer in the collection, the replacement is skipped, but the
            // reload still runs.
            var index = ScheduledInterruptionRules.IndexOf(rule);
            if (index >= 0)
            {
                ScheduledInterruptionRules[index] = updated;
            }
            await LoadScheduledInterruptionsAsync();
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to toggle scheduled interruption.");
        }
    }

    [RelayCommand]
    private async Task DeleteScheduledInterruptionAsync(HouseRuleDTO rule)
    {
        try
        {
            // Here failures are only logged. Callers that need to see the error should call
            // RemoveScheduledInterruptionRule directly.
            await RemoveScheduledInterruptionRule(rule);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to delete scheduled interruption.");
        }
    }

    /// <summary>
    /// Deletes the rule and reloads the list. Unlike the delete command, a failure is not caught
    /// here, so the page can show it.
    /// </summary>
    public async Task RemoveScheduledInterruptionRule(HouseRuleDTO rule)
    {
        if (IsChildMode || rule == null || string.IsNullOrWhiteSpace(_familyId))
        {
            return;
        }

        await _scheduledInterruptionService.DeleteAsync(rule.Id, _familyId!);
        ScheduledInterruptionRules.Remove(rule);
        await LoadScheduledInterruptionsAsync();
    }
}
