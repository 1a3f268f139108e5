/*
 * Reacts to the toolkit's generated property-change hooks. Break-reminder settings are saved in
 * the background unless _isInitializingBreakReminders is set, so loading values doesn't write them
 * back. Replacing the draft break moves the editor subscription and rebuilds DraftBreaks, and each
 * limit or enforcement change calls MarkControlStateChanged.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using AlriTra.Contracts.ViewModels;
using AlriTra.Models;

namespace AlriTra.ViewModels;

public partial class ChildScheduleViewModel : ObservableObject, INavigationAware
{
    partial void OnBreakRemindersEnabledChanged(bool value)
    {
        if (!_isInitializingBreakReminders)
        {
            // The task is discarded, not awaited, so the setter returns at once and any failure is
            // not observed here.
            _ = PersistBreakSettingsAsync();
        }
    }

    partial void OnBreakFrequencyMinutesChanged(int value)
    {
        if (!_isInitializingBreakReminders)
        {
            _ = PersistBreakSettingsAsync();
        }
    }

    partial void OnBreakStartAfterMinutesChanged(int value)
    {
        if (!_isInitializingBreakReminders)
        {
            _ = PersistBreakSettingsAsync();
            // Start-after is the only break setting that also goes through this second, local
            // save.
            _ = SaveBreakStartAfterLocalAsync();
        }
    }

    partial void OnBreakDurationMinutesChanged(int value)
    {
        if (!_isInitializingBreakReminders)
        {
            _ = PersistBreakSettingsAsync();
        }
    }

    partial void OnDraftBreakChanged(ScheduledBreakRow oldValue, ScheduledBreakRow newValue)
    {
        if (oldValue is not null)
        {
            // Unsubscribing the replaced row stops its edits from still reaching
            // OnBreakEditorChanged.
            oldValue.EditorChanged -= OnBreakEditorChanged;
        }

        // DraftBreaks holds at most the current draft, so a null draft leaves it empty.
        DraftBreaks.Clear();
        if (newValue is not null)
        {
            newValue.EditorChanged += OnBreakEditorChanged;
            DraftBreaks.Add(newValue);
        }

        // The week overview refreshes even when the draft is cleared, but the editor preview only
        // refreshes for a real row.
        RefreshWeekOverview();
        if (newValue is not null)
        {
            RefreshEditorPreview(newValue);
        }
    }

    partial void OnMasterLimitsEnabledChanged(bool value)
    {
        MarkControlStateChanged();
    }

    partial void OnDailyLimitsEnabledChanged(bool value)
    {
        MarkControlStateChanged();
    }

    partial void OnWeeklyAllowanceEnabledChanged(bool value)
    {
        MarkControlStateChanged();
    }

    partial void OnAllowedHoursEnabledChanged(bool value)
    {
        MarkControlStateChanged();
    }

    partial void OnDailyEnforcementChanged(string value)
    {
        MarkControlStateChanged();
    }

    partial void OnWeeklyEnforcementChanged(string value)
    {
        MarkControlStateChanged();
    }

    partial void OnAllowedHoursEnforcementChanged(string value)
    {
        MarkControlStateChanged();
    }

    partial void OnWeeklyScreenMinutesChanged(int value)
    {
        MarkControlStateChanged();
    }

    partial void OnWeeklyGameMinutesChanged(int value)
    {
        MarkControlStateChanged();
    }
}
