/*
 * Supplies fixed day and option lists for the child schedule view model, updates an existing
 * scheduled break, and turns time ranges into allowed-hour windows. The update builds an update
 * DTO from the existing rule plus the new windows, sends it with the family id, refreshes the
 * summary from the returned rule, reloads the break list and reports the result in a toast.
 */
using CommunityToolkit.WinUI.Controls;
using CommunityToolkit.Mvvm.ComponentModel;
using AlriTra.Contracts.Services;
using CommunityToolkit.Mvvm.Input;
using AlriTra.Contracts.ViewModels;
using AlriTra.Core.Services.DTO;
using AlriTra.Core.Services.DTO.V2.Settings;
using AlriTra.Core.Models;
using AlriTra.Core.Exceptions;
using AlriTra.Core.Services;
using AlriTra.Models;
using Microsoft.Extensions.Logging;
using Microsoft.UI.Xaml.Data;
using Windows.System;
using AlriTra.Core.Contracts.Services;

namespace AlriTra.ViewModels;

public partial class ChildScheduleViewModel : ObservableObject, INavigationAware
{
    private static readonly string[] DayNames = ["Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday", "Sunday"];
    private static readonly string[] DayAbbreviations = ["Mon", "Tue", "Wed", "Thu", "Fri", "Sat", "Sun"];

    /// <summary>
    /// "Everyday" sits first, ahead of the seven day names in Monday-first order.
    /// </summary>
    public static IReadOnlyList<string> ScheduledBreakDayOptions { get; } =
    [
        "Everyday",
        "Monday",
        "Tuesday",
        "Wednesday",
        "Thursday",
        "Friday",
        "Saturday",
        "Sunday"
    ];

    public sealed record BreakStartAfterOption(string Label, int Minutes);
    public sealed record EnforcementOption(string Label, string Value);
    public sealed record PresetDaySelection(string PresetId, string DayName);
    public sealed record MinuteOption(string Label, int Minutes);

    /// <summary>
    /// Returns false without calling the service in child mode, with no card, with a blank family
    /// id or with no windows. Returns true after a successful update or after an offline queue.
    /// </summary>
    private async Task<bool> UpdateScheduledBreakAsync(
        HouseRuleDTO existing,
        string? title,
        IReadOnlyList<ScheduledTimeWindowDTO> windows,
        int? reminderMinutesBefore = null)
    {
        if (IsChildMode || _card is null || string.IsNullOrWhiteSpace(_familyId)) return false;
        if (windows.Count == 0) return false;

        // A rule with no interruption parameters falls back to the "AllDeviceUse" scope and an
        // empty target list.
        var interruption = existing.Parameters?.ScheduledInterruption;
        var windowSummary = DescribeWindows(windows);

        try
        {
            // The existing rule's id and enabled flag are carried over. A blank enforcement
            // becomes EnforcementWarning.
            var updated = await _scheduledInterruptionService.UpdateAsync(
                existing.Id,
                new ScheduledInterruptionRuleUpdateDTO
                {
                    Id = existing.Id,
                    IsEnabled = existing.Enabled,
                    Title = title,
                    Description = $"{title} ({windowSummary}).",
                    Enforcement = string.IsNullOrWhiteSpace(existing.Enforcement) ? EnforcementWarning : existing.Enforcement,
                    Scope = string.IsNullOrWhiteSpace(interruption?.Scope) ? "AllDeviceUse" : interruption.Scope,
                    TargetUserIds = interruption?.TargetUserIds?.ToList() ?? new List<string>(),
                    ReminderMinutesBefore = reminderMinutesBefore,
                    Windows = windows.ToList()
                },
                _familyId);

            PopulateRuleWindowSummary(updated);
            await LoadScheduledInterruptionsAsync();
            ShowScheduleToast("Break updated", $"{title} runs {windowSummary}.");
            return true;
        }
        catch (OfflineRequestQueuedException)
        {
            // A queued offline request counts as success, so the caller gets true even though no
            // refresh or reload ran.
            ShowScheduleToast("Break queued offline", "Action queued offline. It will sync when you're back online.");
            return true;
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to update scheduled break.");
            ShowScheduleToast("Could not update break", ex.Message);
            return false;
        }
    }
    /// <summary>
    /// Lazily yields one window per usable range, and a null array yields nothing.
    /// </summary>
    private static IEnumerable<AllowedHourWindow> ParseAllowedHours(TimeRangeDTO[]? ranges)
    {
        foreach (var range in ranges ?? [])
        {
            var start = AllowedHourWindow.TryParse(range?.Start);
            var end = AllowedHourWindow.TryParse(range?.End);
            // Drops a range when either end fails to parse, and drops a range whose start and end
            // parse to the same value.
            if (start.HasValue && end.HasValue && start != end)
                yield return new AllowedHourWindow(start.Value, end.Value);
        }
    }
}
