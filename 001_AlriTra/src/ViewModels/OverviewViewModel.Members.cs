using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using AlriTra.Contracts.Services;
using AlriTra.Contracts.ViewModels;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Contracts.Services.V2;
using AlriTra.Core.Models.Family;
using AlriTra.Core.Services.DTO.V2.Overview;
using AlriTra.Helpers;
using AlriTra.Models;
using Microsoft.Extensions.Logging;
using Microsoft.UI.Dispatching;

namespace AlriTra.ViewModels;

/// <summary>
/// The services, load state and derived values the other OverviewViewModel pieces share.
/// </summary>
public partial class OverviewViewModel : ChartSeriesBaseModel, INavigationAware, IDisposable
{
    /// <summary>How long an answered request stays in the outcome list before it is removed.</summary>
    private const int RequestOutcomeDisplayMs = 3000;

    private readonly IFamilyServiceV2 _familyServiceV2;
    private readonly IUsageServiceV2 _usageServiceV2;
    private readonly ISettingsServiceV2 _settingsServiceV2;
    private readonly IRequestMoreTimeService _requestMoreTimeService;
    private readonly IChoreRewardsService _choreRewardsService;
    private readonly IFamilyFeaturesService _familyFeaturesService;
    private readonly ICurrentUserService _currentUserService;
    private readonly IChildActiveFamilyResolver _childActiveFamilyResolver;
    private readonly ISessionSyncService _sessionSyncService;
    private readonly IUsageStorageService _usageStorageService;
    private readonly INavigationService _navigationService;
    private readonly INotificationBadgeService _notificationBadgeService;
    private readonly IUserServiceV2 _userServiceV2;
    private readonly IUsageLimitStatusService _usageLimitStatusService;
    private readonly ILandingPageCache _landingPageCache;
    private readonly IUserInfoStorageService _userInfoStorageService;
    private readonly IOverviewSnapshotCoordinator? _overviewSnapshotCoordinator;
    private readonly ITrustedTimeProvider? _trustedTimeProvider;
    private readonly ApplicationInsights.Core.Interfaces.ILoggerService _telemetryLogger;
    private readonly ILogger<OverviewViewModel> _logger;
    private readonly DispatcherQueue? _dispatcherQueue;

    private string? _currentFamilyId;
    private FamilyData? _currentFamilyData;
    private List<OverviewWeeklySummaryDTO>? _weeklySummaries;

    /// <summary>1 while the page is shown, 0 otherwise; read with Volatile from any thread.</summary>
    private int _isPageSelected;
    private int _navigationLoadVersion;
    private int _weeklyUsageLoadVersion;
    private int _familyCardsLoadVersion;
    private int _overviewRefreshInProgress;
    private CancellationTokenSource? _overviewLoadCancellation;

    private bool _sessionsSyncedForCurrentLoad;
    private bool _loggedFirstContentForNavigation;
    private bool _hasRenderedContent;
    private bool _suppressSelectedChildAutoLoad;
    private bool _hasLoadedFamilyMembersModule;
    private bool _hasLoadedPendingRequestsModule;
    private bool _hasLoadedWeeklyUsageModule;

    /// <summary>The family's policy day, which the weekly chart highlights as today.</summary>
    private DayOfWeek _familyToday = DateTime.Now.DayOfWeek;

    /// <summary>The request the page last resolved by id; the page acts on a card only when it is this one.</summary>
    [ObservableProperty]
    private PendingRequestCard? _selectedPendingRequest;

    public string HeaderSubtitleText => FamilyMemberCards.Count switch
    {
        0 => CurrentDate,
        1 => $"{CurrentDate} · 1 child",
        var count => $"{CurrentDate} · {count} children",
    };

    /// <summary>Only parents and family admins see and refresh the parent overview.</summary>
    public bool CanRefreshParentOverview => _currentFamilyData?.CurrentUserRole is FamilyRole.Parent or FamilyRole.FamilyAdmin;

    public bool CanUpdateRoles => _currentFamilyData?.CurrentUserRole == FamilyRole.FamilyAdmin;

    public bool CanRemoveMembers => _currentFamilyData?.CurrentUserRole == FamilyRole.FamilyAdmin;

    public bool HasMemberManagementPermissions => CanUpdateRoles || CanRemoveMembers;

    public bool ShowNoFamilyEmptyState => !IsLoading && !HasFamily;

    public bool ShowNoChildrenState => !IsFamilyMembersLoading && !HasFamilyMembers;

    public bool ShowChildSelectorSkeleton => IsFamilyMembersLoading && !HasFamilyMembers;

    public bool ShowSelectedChildNoRequests => !IsPendingRequestsLoading && !HasSelectedChildRequestCards;

    public bool ShowCurrentActivityEmpty => ShowCurrentActivityCard && !HasCurrentActivity && !CurrentActivityFailed;

    public bool HasTriageItems => TriageCount > 0;

    public bool HasSelectedChildCard => SelectedChildCard is not null;

    public WeeklySummaryView? SelectedWeek => SelectedChildCard?.Week;

    /// <summary>Shown only once the selected child's week has loaded and holds no usage.</summary>
    public bool ShowWeeklyEmptyState => SelectedWeek?.IsEmpty == true;

    public string WeeklyUsageTitle => SelectedChildCard is null ? "This week" : $"{SelectedChildCard.Name}'s week";

    public string WeeklyEmptyText => SelectedChildCard is null
        ? "No screen time this week"
        : $"No screen time for {SelectedChildCard.Name} this week";

    public string SelectedChildRequestsTitle => SelectedChildCard is null ? "Requests" : $"Requests from {SelectedChildCard.Name}";

    public string SelectedChildNoRequestsText => SelectedChildCard is null ? "No requests" : $"No requests from {SelectedChildCard.Name}";

    public bool IsTodayRange => !IsWeekRange;

    public string ChildrenTableTitle => IsWeekRange ? "This week" : "Today";

    /// <summary>Three-letter name of the family's today, e.g. "Mon", matching the bar labels.</summary>
    public string TodayDayLabel => _familyToday.ToString()[..3];

    /// <summary>
    /// Keeps a PropertyChanged subscription on exactly the cards in FamilyMemberCards, so usage
    /// changes on a card (for example after an approved request) update the family rail.
    /// </summary>
    private void ObserveFamilyCards()
    {
        foreach (var card in _observedFamilyCards.Except(FamilyMemberCards).ToList())
        {
            card.PropertyChanged -= OnFamilyCardPropertyChanged;
            _observedFamilyCards.Remove(card);
        }

        foreach (var card in FamilyMemberCards)
        {
            if (_observedFamilyCards.Add(card))
            {
                card.PropertyChanged += OnFamilyCardPropertyChanged;
            }
        }

        UpdateFamilyRail();
    }

    private void OnFamilyCardPropertyChanged(object? sender, PropertyChangedEventArgs e) => UpdateFamilyRail();

    /// <summary>The family rail is the children's day rails added together.</summary>
    private void UpdateFamilyRail()
    {
        FamilyRailGamingMinutes = FamilyMemberCards.Sum(card => card.RailGamingMinutes);
        FamilyRailOtherMinutes = FamilyMemberCards.Sum(card => card.RailOtherMinutes);
        FamilyRailLeftMinutes = FamilyMemberCards.Sum(card => card.RailLeftMinutes);
        HasFamilyRail = FamilyRailGamingMinutes + FamilyRailOtherMinutes + FamilyRailLeftMinutes > 0;
        FamilyUsedText = ChildOverviewHeroFormatter.Compact(TimeSpan.FromMinutes(FamilyMemberCards.Sum(card => card.ScreenUsageMinutes)));
        FamilyUsedCaption = $"Gaming {ChildOverviewHeroFormatter.LegendDuration(TimeSpan.FromMinutes(FamilyRailGamingMinutes))} · " +
            $"Other screen {ChildOverviewHeroFormatter.LegendDuration(TimeSpan.FromMinutes(FamilyRailOtherMinutes))} · " +
            $"Left {ChildOverviewHeroFormatter.LegendDuration(TimeSpan.FromMinutes(FamilyRailLeftMinutes))}";
        FamilyChildrenText = FamilyMemberCards.Count switch
        {
            0 => "No children yet",
            1 => "1 child",
            var count => $"{count} children",
        };
    }

    /// <summary>
    /// Never throws: a failed read returns no minutes and a false success flag, so callers can
    /// fall back to other sources.
    /// </summary>
    private async Task<TryUsageResult> GetTodayUsageResultAsync(string childUserId, string limitType, string? familyId)
    {
        try
        {
            var todayUsage = await _usageServiceV2.GetTodayUsageAsync(childUserId, limitType, familyId);
            return new TryUsageResult(todayUsage.TotalMinutes, true);
        }
        catch (Exception ex)
        {
            _logger.LogDebug(ex, "Today {LimitType} usage unavailable for child {ChildUserId}.", limitType, childUserId);
            return new TryUsageResult(null, false);
        }
    }

    /// <summary>Today's minutes, or 0 when the read fails.</summary>
    private async Task<double> GetTodayUsageMinutesSafelyAsync(string childUserId, string limitType, string? familyId)
    {
        var result = await GetTodayUsageResultAsync(childUserId, limitType, familyId);
        return result.Minutes ?? 0;
    }

    /// <summary>
    /// Selects the child a request belongs to, so the request shows in the selected child's list,
    /// and returns it from that list; null when no pending list holds it.
    /// </summary>
    public async Task<PendingRequestCard?> SyncSelectedChildAndFindPendingRequestAsync(string requestId)
    {
        var request = PendingRequests.FirstOrDefault(r => r.RequestId == requestId);
        if (request is null)
        {
            return null;
        }

        await RunOnUiThreadAsync(() => SelectChild(request.ChildUserId));
        return SelectedChildPendingRequests.FirstOrDefault(r => r.RequestId == requestId);
    }

    public void SelectPendingRequest(string requestId)
    {
        SelectedPendingRequest = SelectedChildPendingRequests.FirstOrDefault(r => r.RequestId == requestId);
    }

    [RelayCommand]
    private Task ApproveRequestFromPage(PendingRequestCard request) => ApproveRequest(request);

    [RelayCommand]
    private Task DenyRequestFromPage(PendingRequestCard request) => DenyRequest(request);
}
