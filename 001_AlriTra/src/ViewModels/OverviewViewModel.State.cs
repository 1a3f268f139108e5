/*
 * Holds the overview screen's observable state: current-activity failure, family rail minutes,
 * triage count, the selected child card, week or today range, weekly average, and pending request
 * flags. Generated property change hooks raise notifications for values derived from these fields.
 * When the selected child changes, the code syncs the child scope and first shows any cached week
 * for that child. It then refreshes through the snapshot coordinator if one exists, or else loads
 * weekly usage directly.
 */
using System;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json.Serialization;
using Microsoft.Extensions.DependencyInjection;
using AlriTra.Core.Models;
using AlriTra.Core.Models.Family;
using AlriTra.Core.Contracts.Services;
using AlriTra.Contracts.Services;
using AlriTra.Contracts.ViewModels;
using AlriTra.Helpers;
using AlriTra.Models;
using AlriTra.Services;
using System.Diagnostics.CodeAnalysis;
using LiveChartsCore;
using LiveChartsCore.Defaults;
using LiveChartsCore.Geo;
using LiveChartsCore.Kernel.Sketches;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Painting;
using LiveChartsCore.VisualElements;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SkiaSharp;
using Newtonsoft.Json;

namespace AlriTra.ViewModels;

public partial class OverviewViewModel : ChartSeriesBaseModel, INavigationAware, IDisposable
{
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShowCurrentActivityEmpty))]
    private bool _currentActivityFailed;

    [ObservableProperty]
    private bool _hasFamilyRail;

    [ObservableProperty]
    private double _familyRailGamingMinutes;

    [ObservableProperty]
    private double _familyRailOtherMinutes;

    [ObservableProperty]
    private double _familyRailLeftMinutes;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasTriageItems))]
    private int _triageCount;

    /// <summary>
    /// Changing the selected card re-raises seven dependent properties, so titles, the selected
    /// week and the weekly empty state all re-evaluate together.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasSelectedChildCard), nameof(WeeklyUsageTitle), nameof(SelectedChildRequestsTitle), nameof(SelectedChildNoRequestsText), nameof(SelectedWeek), nameof(ShowWeeklyEmptyState), nameof(WeeklyEmptyText))]
    private FamilyMemberCard? _selectedChildCard;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsTodayRange))]
    [NotifyPropertyChangedFor(nameof(ChildrenTableTitle))]
    private bool _isWeekRange;

    [ObservableProperty]
    private double _weeklyAverageHours;

    [ObservableProperty]
    private int _selectedChildPendingRequestCount;

    [ObservableProperty]
    private bool _hasSelectedChildPendingRequests;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShowSelectedChildNoRequests))]
    private bool _hasSelectedChildRequestCards;

    /// <summary>
    /// ShowNoFamilyEmptyState depends on both IsLoading and HasFamily, so each of their change
    /// hooks must raise it.
    /// </summary>
    partial void OnIsLoadingChanged(bool value)
    {
        OnPropertyChanged(nameof(ShowNoFamilyEmptyState));
    }

    partial void OnHasFamilyChanged(bool value)
    {
        OnPropertyChanged(nameof(ShowNoFamilyEmptyState));
    }

    partial void OnSelectedChildChanged(FamilyMember? value)
    {
        // Runs before the null and suppression checks, so the scope stays in step even when the
        // selection is cleared or auto-load is suppressed.
        SyncSelectedChildScope();
        if (value is null || _suppressSelectedChildAutoLoad)
        {
            return;
        }

        TryShowCachedWeek(value.UserId);
        // When the coordinator is present, it owns the refresh and the direct weekly load is
        // skipped.
        if (_overviewSnapshotCoordinator is not null)
        {
            RefreshSelectedChildOverviewAsync(value.UserId);
            return;
        }

        LoadWeeklyUsageAsync(value, null);
    }
}
