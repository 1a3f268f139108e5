/*
 * View model for the parent overview page, which shows the family, its children, member cards,
 * pending time requests, triage items and the selected child's weekly usage. OnNavigatedTo picks
 * one of three ways to show content: keep what is already on screen, show a cached snapshot while
 * refreshing, or do a full cold load. It then loads live data either through the snapshot
 * coordinator or, when none was injected, through a chain of direct service calls. Each load
 * carries a version number so a load that finishes after a newer navigation cannot overwrite the
 * newer state. Messenger registrations and collection-change handlers set up in the constructor
 * keep derived lists and counters in step with the bound collections.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using AlriTra.Contracts.ViewModels;
using AlriTra.Core.Contracts.Services.V2;
using AlriTra.Core.Exceptions;
using AlriTra.Contracts.Services;
using System.Linq;
using AlriTra.Core.Models.Family;
using AlriTra.Core.Models.LandingCache;
using AlriTra.Helpers;
using Microsoft.Extensions.Logging;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Helpers;
using AlriTra.Core.Services.DTO.V2.Family;
using AlriTra.Core.Services.DTO.V2.Overview;
using AlriTra.Core.Services.DTO.V2.User;
using Microsoft.UI.Dispatching;
using AlriTra.Core.Models;
using AlriTra.Messages;
using AlriTra.Models;
using System.Net;
using System.Net.Http;
using WinUIEx;

namespace AlriTra.ViewModels;

public partial class OverviewViewModel : ChartSeriesBaseModel, INavigationAware, IDisposable
{
    /// <summary>
    /// Records which cache partition was last rendered and when the last live load finished;
    /// OnNavigatedTo asks it whether content can be reused and whether a live refresh is due.
    /// </summary>
    private readonly NavigationRetentionCoordinator _retention = new();
    /// <summary>
    /// These per-child maps use ordinal comparison, so child IDs that differ only by letter case
    /// are separate keys.
    /// </summary>
    private readonly Dictionary<string, double> _lastKnownTodayGameUsageMinutesByChild = new(StringComparer.Ordinal);
    private readonly Dictionary<string, List<WeeklyBarPoint>> _lastKnownWeeklyPointsByChild = new(StringComparer.Ordinal);
    private readonly Dictionary<string, ChildUsageSnapshot> _latestChildUsageSnapshotsByChild = new(StringComparer.Ordinal);
    private readonly Dictionary<string, int> _lastKnownPendingQuestCountsByChild = new(StringComparer.Ordinal);
    /// <summary>
    /// HashSet&lt;T&gt; is not thread-safe on its own; _weeklyLoadsLock is the object declared to
    /// guard it.
    /// </summary>
    private readonly HashSet<string> _weeklyLoadsInFlight = new(StringComparer.Ordinal);
    private readonly object _weeklyLoadsLock = new();
    
    [ObservableProperty]
    private string _familyName = string.Empty;

    /// <summary>
    /// Changing the date also raises a change notification for HeaderSubtitleText, so the header is
    /// redrawn along with it.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HeaderSubtitleText))]
    private string _currentDate = string.Empty;

    public ObservableCollection<CurrentActivityItem> CurrentActivityItems { get; } = new();
    public ObservableCollection<PendingRequestCard> PendingRequests { get; } = new();
    
    [ObservableProperty]
    private string _familyUsedText = "0m";

    [ObservableProperty]
    private string _familyUsedCaption = string.Empty;

    [ObservableProperty]
    private string _familyChildrenText = string.Empty;
    private readonly HashSet<FamilyMemberCard> _observedFamilyCards = new();

    public ObservableCollection<TriageItem> TriageItems { get; } = new();

    /// <summary>
    /// Starts with the title for zero items, so the header has text before any triage items exist.
    /// </summary>
    [ObservableProperty]
    private string _triageTitleText = ParentTriageFormatter.TitleText(0);

    [ObservableProperty]
    private string _triageOldestText = string.Empty;
    public ObservableCollection<PendingRequestCard> PendingRequestOutcomes { get; } = new();
    public ObservableCollection<FamilyMemberCard> FamilyMemberCards { get; } = new();
    public ObservableCollection<FamilyMember> Children { get; } = new();
    public ObservableCollection<WeeklyBarPoint> WeeklyBarPoints { get; } = new();
    public ObservableCollection<PendingRequestCard> SelectedChildPendingRequests { get; } = new();
    public ObservableCollection<PendingRequestCard> SelectedChildPendingRequestOutcomes { get; } = new();

    [ObservableProperty]
    private string _weeklyAverageText = string.Empty;

    [ObservableProperty]
    private string _weeklyAverageLegendText = string.Empty;

    /// <summary>
    /// Plain list of Child-role members that the loaders read; Children is the bound copy that
    /// OnNavigatedTo rebuilds from it.
    /// </summary>
    private List<FamilyMember> _children = new();

    /// <summary>
    /// The last five services are optional and stay null when not registered; the constructor
    /// stores the dependencies, subscribes to session events, captures the dispatcher queue,
    /// registers messenger handlers and hooks collection changes.
    /// </summary>
    public OverviewViewModel(
        IFamilyServiceV2 familyServiceV2,
        IUsageServiceV2 usageServiceV2,
        ISettingsServiceV2 settingsServiceV2,
        IRequestMoreTimeService requestMoreTimeService,
        IChoreRewardsService choreRewardsService,
        IFamilyFeaturesService familyFeaturesService,
        ICurrentUserService currentUserService,
        IChildActiveFamilyResolver childActiveFamilyResolver,
        ISessionSyncService sessionSyncService,
        IUsageStorageService usageStorageService,
        INavigationService navigationService,
        ILogger<OverviewViewModel> logger,
        ILandingPageCache landingPageCache,
        IUserInfoStorageService userInfoStorageService,
        ApplicationInsights.Core.Interfaces.ILoggerService telemetryLogger,
        INotificationBadgeService? notificationBadgeService = null,
        IUserServiceV2? userServiceV2 = null,
        IUsageLimitStatusService? usageLimitStatusService = null,
        IOverviewSnapshotCoordinator? overviewSnapshotCoordinator = null,
        ITrustedTimeProvider? trustedTimeProvider = null)
    {
        _familyServiceV2 = familyServiceV2;
        _usageServiceV2 = usageServiceV2;
        _settingsServiceV2 = settingsServiceV2;
        _requestMoreTimeService = requestMoreTimeService;
        _choreRewardsService = choreRewardsService;
        _familyFeaturesService = familyFeaturesService;
        _currentUserService = currentUserService;
        _childActiveFamilyResolver = childActiveFamilyResolver;
        _sessionSyncService = sessionSyncService;
        _usageStorageService = usageStorageService;
        _navigationService = navigationService;
        // The null-forgiving operator only silences compiler warnings; these three fields still
        // hold null at runtime when the caller passes nothing.
        _notificationBadgeService = notificationBadgeService!;
        _userServiceV2 = userServiceV2!;
        _usageLimitStatusService = usageLimitStatusService!;
        _landingPageCache = landingPageCache;
        _userInfoStorageService = userInfoStorageService;
        _overviewSnapshotCoordinator = overviewSnapshotCoordinator;
        _trustedTimeProvider = trustedTimeProvider;
        _telemetryLogger = telemetryLogger;
        _logger = logger;
        _currentUserService.InfoCleared += OnSessionCleared;
        _currentUserService.ActiveFamilyChanged += OnActiveFamilyChanged;

        // Captured on construction — OverviewPage instantiates this VM on the UI thread
        // via DI, so this is the right place to get the dispatcher queue without
        // needing Window.DispatcherQueue during navigation.
        _dispatcherQueue = TryGetDispatcherQueue();

        // The handler uses the recipient argument instead of capturing this, so the weak messenger
        // registration never keeps the view model alive.
        WeakReferenceMessenger.Default.Register<TimeRequestActionedMessage>(this, (recipient, message) =>
        {
            var vm = (OverviewViewModel)recipient;
            // The lookup runs on whatever thread sent the message, and only the removal is
            // marshaled to the UI thread; a card that is no longer pending is left in place.
            var match = vm.PendingRequests.FirstOrDefault(r => r.RequestId == message.RequestId);
            if (match != null && match.IsPending)
            {
                vm.EnqueueOnUiThread(() =>
                {
                    vm.PendingRequests.Remove(match);
                    vm.UpdatePendingRequestMetrics();
                });
            }
        });

        WeakReferenceMessenger.Default.Register<TimeRequestCreatedMessage>(this, (recipient, _) =>
        {
            var vm = (OverviewViewModel)recipient;
            // _isPageSelected is set with Volatile.Write in OnNavigatedTo, so reloads triggered by
            // new requests happen only after the page has been navigated to.
            if (Volatile.Read(ref vm._isPageSelected) == 0)
            {
                return;
            }

            // Nothing awaits this async lambda, so failures must be caught inside it; otherwise
            // they would escape unobserved.
            vm.EnqueueOnUiThread(async () =>
            {
                try
                {
                    await vm.LoadPendingRequestsAsync(vm._children);
                }
                catch (System.Exception ex)
                {
                    vm._logger.LogWarning(ex, "Failed to reload pending requests after TimeRequestCreatedMessage.");
                }
            });
        });

        WeakReferenceMessenger.Default.Register<FamilySwitchActionedMessage>(this, (recipient, _) =>
        {
            var vm = (OverviewViewModel)recipient;
            // With no children loaded there are no rows to update, so the reload is skipped.
            if (Volatile.Read(ref vm._isPageSelected) == 0 || vm._children.Count == 0)
            {
                return;
            }

            // Family switch only affects family-based status rows.
            vm.EnqueueOnUiThread(async () =>
            {
                try
                {
                    await vm.LoadActiveFamilyIndicatorsAsync(vm._children);
                }
                catch (System.Exception ex)
                {
                    vm._logger.LogWarning(ex, "Failed to reload active-family indicators after FamilySwitchActionedMessage.");
                }
            });
        });

        // Any change to the member cards rescopes the selected child, rebuilds triage, re-attaches
        // card observers and refreshes the header subtitle, in that order.
        FamilyMemberCards.CollectionChanged += (_, _) =>
        {
            SyncSelectedChildScope();
            RebuildTriageItems();
            ObserveFamilyCards();
            OnPropertyChanged(nameof(HeaderSubtitleText));
        };

        // Recalculate the weekly average whenever the bars collection changes. Without this,
        // the numerator updates only on explicit reloads while the date-range denominator updates independently,
        // so the displayed ratio becomes inconsistent with the bars actually rendered in the chart.
        WeeklyBarPoints.CollectionChanged += (_, _) => UpdateWeeklyAverage();
        // Both the request list and the outcome list feed the selected child's filtered lists, so
        // a change to either one triggers a resync.
        PendingRequests.CollectionChanged += (_, _) => SyncSelectedChildRequests();
        PendingRequestOutcomes.CollectionChanged += (_, _) => SyncSelectedChildRequests();
    }

    /// <summary>
    /// This is async void, so every exception has to be handled inside; the catch blocks below are
    /// the only place load failures are reported.
    /// </summary>
    public async void OnNavigatedTo(object parameter)
    {
        // Each navigation takes a new version: if two navigations get 1 and 2, the first load's
        // end-of-load marking and flag clearing are skipped because 1 no longer equals the current
        // value.
        var loadVersion = Interlocked.Increment(ref _navigationLoadVersion);
        _sessionsSyncedForCurrentLoad = false;
        _loggedFirstContentForNavigation = false;
        var loadStartedUtc = DateTime.UtcNow;

        // A pending context refresh throws away retained content, coordinator snapshots and the
        // cached overview, so the checks below treat this visit as cold.
        if (_retention.ConsumeContextRefreshPending())
        {
            _hasRenderedContent = false;
            _retention.Reset();
            _overviewSnapshotCoordinator?.InvalidateAll();
            _landingPageCache.ClearParentOverview();
        }

        var partitionKey = CachePartition.BuildRetentionKey(_userInfoStorageService);
        // Warm rendering requires content already rendered for this same partition key, so
        // switching account or family forces a cold path.
        var canRenderWarm = _retention.CanRenderWarm(_hasRenderedContent, partitionKey);
        var cachedSnapshot = _landingPageCache.TryGetParentOverview();
        var appliedDiskCache = false;
        Volatile.Write(ref _isPageSelected, 1);

        // Content is retained and still fresh, so all flags and errors are reset and no network
        // call is made.
        if (canRenderWarm && !_retention.ShouldRefreshLive(PageFreshnessPolicy.ParentOverview, DateTimeOffset.UtcNow))
        {
            IsRefreshing = false;
            IsLoading = false;
            IsFamilyMembersLoading = false;
            IsPendingRequestsLoading = false;
            IsWeeklyUsageLoading = false;
            HasError = false;
            ErrorMessage = null;
            PendingRequestsError = null;
            WeeklyUsageError = null;
            LogTimeToFirstContent(loadStartedUtc, "retained");
            return;
        }

        // On a cold load, data from a previous partition is cleared before anything new is shown.
        if (!canRenderWarm)
        {
            ClearOverviewCollectionsForColdLoad();
            _hasRenderedContent = false;
        }

        // Three cases: a cached snapshot is shown with IsRefreshing set; warm content stays while
        // a background refresh runs; or nothing can be shown, so every loading flag goes up.
        if (!canRenderWarm && cachedSnapshot?.HasAnyModule == true)
        {
            ApplyParentOverviewSnapshot(cachedSnapshot);
            appliedDiskCache = true;
            IsLoading = false;
            IsRefreshing = true;
            UpdateModuleLoadingFlagsFromSnapshot(cachedSnapshot);
            LogTimeToFirstContent(loadStartedUtc, "cache");
        }
        else if (canRenderWarm)
        {
            IsRefreshing = true;
            IsLoading = false;
            IsFamilyMembersLoading = false;
            IsPendingRequestsLoading = false;
            IsWeeklyUsageLoading = false;
        }
        else
        {
            IsLoading = true;
            IsRefreshing = false;
            IsFamilyMembersLoading = true;
            IsPendingRequestsLoading = true;
            IsWeeklyUsageLoading = true;
        }

        HasError = false;
        ErrorMessage = null;
        PendingRequestsError = null;
        WeeklyUsageError = null;

        try
        {
            // When the coordinator is present, every path returns from this block; the direct
            // service calls after it run only when no coordinator was injected.
            if (_overviewSnapshotCoordinator != null)
            {
                // Keeps the current selection and falls back to the cached snapshot's child, so a
                // refresh does not reset which child is shown.
                var selectedChildUserId = SelectedChild?.UserId ?? cachedSnapshot?.SelectedChildUserId;
                var cancellationToken = BeginOverviewLoad();
                var loaded = await LoadParentOverviewSnapshotAsync(loadVersion, partitionKey, selectedChildUserId, cancellationToken, false, false);
                if (loaded && !appliedDiskCache)
                {
                    LogTimeToFirstContent(loadStartedUtc, "network");
                }

                // A successful load is committed only if it is still the newest load for the same
                // partition with an uncancelled token; only then is it marked rendered and saved.
                if (loaded && CanApplyOverviewResult(loadVersion, partitionKey, cancellationToken, null))
                {
                    _hasRenderedContent = true;
                    _retention.MarkRendered(partitionKey);
                    _retention.MarkLiveCompleted(DateTimeOffset.UtcNow);
                    SaveParentOverviewSnapshot();
                    return;
                }

                // Only a failed load tries to reconcile family membership; a load that succeeded
                // but was superseded just returns.
                if (!loaded)
                {
                    await TryReconcileFamilyMembershipAfterOverviewFailureAsync(loadVersion, appliedDiskCache);
                }

                return;
            }

            var familyDto = await _familyServiceV2.GetFamilyAsync();
            // A missing family or an Id that is not a GUID is handled like having no family, not
            // as an error.
            if (familyDto == null || !Guid.TryParse(familyDto.Id, out _))
            {
                ApplyNoFamilyState();
                return;
            }

            HasFamily = true;
            var familyData = familyDto.ToFamilyData();
            _currentFamilyId = familyData.Id.ToString();

            // The current user's role is taken from the members list, and the permission
            // properties notified below depend on it.
            var currentUserId = _currentUserService.GetUserId();
            var currentMember = familyData.Members?.FirstOrDefault(m => m.UserId == currentUserId);
            if (currentMember != null)
            {
                familyData.CurrentUserRole = currentMember.Role;
            }

            _currentFamilyData = familyData;
            OnPropertyChanged(nameof(CanUpdateRoles));
            OnPropertyChanged(nameof(CanRemoveMembers));
            OnPropertyChanged(nameof(HasMemberManagementPermissions));
            OnPropertyChanged(nameof(CanRefreshParentOverview));

            FamilyName = FamilyDisplayNames.FormatFamilyTitle(familyData.FamilyName);
            CurrentDate = FormatDisplayDate(DateTime.Now);

            // Only members with the Child role go into the child lists; a null member list gives
            // an empty list.
            _children = (familyData.Members ?? Enumerable.Empty<FamilyMember>())
                .Where(m => m.Role == FamilyRole.Child)
                .ToList();

            Children.Clear();
            foreach (var child in _children)
            {
                Children.Add(child);
            }

            // If the cached snapshot was applied, time to first content was already logged as
            // "cache", so it is not logged again here.
            if (!appliedDiskCache && !string.IsNullOrWhiteSpace(FamilyName))
            {
                LogTimeToFirstContent(loadStartedUtc, "network");
            }

            // Sessions are synced before member cards and usage are read, so those reads see
            // current session data.
            await SyncSessionsBeforeUsageReadAsync();
            await LoadFamilyMemberCardsAsync(_children, loadVersion);
            IsFamilyMembersLoading = false;

            var selectedChild = ResolveSelectedChildForRender(_children);
            if (selectedChild != null)
            {
                // The flag is raised only around this assignment; this child's weekly usage is
                // loaded explicitly in the Task.WhenAll below.
                _suppressSelectedChildAutoLoad = true;
                SelectedChild = selectedChild;
                _suppressSelectedChildAutoLoad = false;
            }

            // The four loads run at the same time; if any of them fails, the await rethrows into
            // the catch below, and the two loading flags after it are then cleared in finally.
            await Task.WhenAll(
                LoadPendingRequestsAsync(_children),
                LoadPendingQuestApprovalsAsync(_children),
                LoadActiveFamilyIndicatorsAsync(_children),
                LoadWeeklyUsageAsync(selectedChild, loadVersion));
            IsPendingRequestsLoading = false;
            IsWeeklyUsageLoading = false;

            // Only the newest navigation marks content as rendered and saves the snapshot.
            if (loadVersion == Volatile.Read(ref _navigationLoadVersion))
            {
                _hasRenderedContent = true;
                _retention.MarkRendered(partitionKey);
                _retention.MarkLiveCompleted(DateTimeOffset.UtcNow);
                SaveParentOverviewSnapshot();
            }
        }
        catch (OperationCanceledException) when (_overviewSnapshotCoordinator != null)
        {
        }
        catch (Exception ex)
        {
            // A 404 from the service means the user has no family, so the empty state is shown
            // without logging an error.
            if (ex is RequestException { HttpStatusCode: HttpStatusCode.NotFound })
            {
                ApplyNoFamilyState();
                return;
            }

            _logger.LogError(ex, "Failed to load family data for Overview page");

            // A transient failure while something is already on screen (members, family data or
            // the cached snapshot) keeps that content and shows no error banner.
            if (IsTransientFailure(ex) && (HasFamilyMembers || _currentFamilyData != null || appliedDiskCache))
            {
                HasError = false;
                ErrorMessage = null;
                return;
            }

            HasError = true;
            ErrorMessage = "Failed to load family data: " + ex.Message;
        }
        finally
        {
            // Flags are cleared only by the newest load, and only while the partition key is
            // unchanged (compared case-insensitively), so a superseded load cannot hide the
            // spinners of a newer one.
            if (loadVersion == Volatile.Read(ref _navigationLoadVersion)
                && string.Equals(partitionKey, CachePartition.BuildRetentionKey(_userInfoStorageService), StringComparison.OrdinalIgnoreCase))
            {
                IsLoading = false;
                IsRefreshing = false;
                IsFamilyMembersLoading = false;
                IsPendingRequestsLoading = false;
                IsWeeklyUsageLoading = false;
            }
        }
    }

    /// <summary>
    /// Treats offline queuing, connection errors, a missing status code, timeouts, 429 and the
    /// listed 5xx codes as transient; any other status, such as 401 or 403, is treated as a real
    /// error.
    /// </summary>
    private static bool IsTransientFailure(Exception ex)
    {
        if (ex is OfflineRequestQueuedException)
        {
            return true;
        }

        if (ex is RequestException requestException)
        {
            return requestException.HttpStatusCode is null
                or HttpStatusCode.RequestTimeout
                or HttpStatusCode.TooManyRequests
                or HttpStatusCode.InternalServerError
                or HttpStatusCode.BadGateway
                or HttpStatusCode.ServiceUnavailable
                or HttpStatusCode.GatewayTimeout;
        }

        // Only TaskCanceledException counts here, so a bare OperationCanceledException on the
        // direct-call path is reported as an error.
        return ex is HttpRequestException || ex is TaskCanceledException;
    }

    /// <summary>
    /// Resets the family, child, card, request, activity and weekly state, together with the
    /// module-loaded flags, to empty, then recomputes request metrics and re-raises the permission
    /// properties, which now read from null family data.
    /// </summary>
    private void ClearOverviewCollectionsForColdLoad()
    {
        _currentFamilyId = null;
        _currentFamilyData = null;
        FamilyName = string.Empty;
        _children.Clear();
        Children.Clear();
        FamilyMemberCards.Clear();
        PendingRequests.Clear();
        ClearCurrentActivity();
        PendingRequestOutcomes.Clear();
        WeeklyBarPoints.Clear();
        _weeklySummaries = null;
        HasFamilyMembers = false;
        // Clearing the selected child also empties the child-scoped views that depend on it,
        // before the module flags are reset.
        SelectedChild = null;
        _hasLoadedFamilyMembersModule = false;
        _hasLoadedPendingRequestsModule = false;
        _hasLoadedWeeklyUsageModule = false;
        UpdatePendingRequestMetrics();
        OnPropertyChanged(nameof(CanUpdateRoles));
        OnPropertyChanged(nameof(CanRemoveMembers));
        OnPropertyChanged(nameof(HasMemberManagementPermissions));
        OnPropertyChanged(nameof(CanRefreshParentOverview));
    }
}
