/*
 * Keeps the signed-in user's unread notifications in a master list and shows a filtered,
 * ten-per-page slice of them as item view models. RefreshNotificationsAsync loads the
 * notifications and a family profile-picture lookup at the same time, collects the child's pending
 * limit types, and recomputes the per-filter counts before ApplyFilterAndPaginate rebuilds the
 * visible page. Approve, deny, modify, dismiss and request-more-time events raised by the items
 * are routed to handlers that call the matching service and then drop the notification. Messenger
 * messages from other views remove matching notifications by request or chore id. InitializeAsync
 * must run first, because it sets the mode, attaches the UI and turns on messenger registration.
 */
using System.ComponentModel;
using System.Windows.Input;
using System.Text.Json;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.UI.Dispatching;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using AlriTra.Contracts.Services;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Contracts.Services.V2;
using AlriTra.Core.Services.DTO.V2.Family;
using AlriTra.Core.Services.DTO.V2.TimeExtensionRequests;
using AlriTra.Helpers;
using AlriTra.Messages;
using AlriTra.Models;
using AlriTra.Services;
using AlriTra.Services.DTO.Notifications;

namespace AlriTra.ViewModels;

public partial class NotificationCenterViewModel : ObservableRecipient
{
    private readonly INotificationApiClient _apiClient;
    private readonly INavigationService _navigationService;
    private readonly ICurrentUserService _currentUserService;
    private readonly INotificationBadgeService _badgeService;
    /// <summary>
    /// Optional services. Each handler that needs one returns without doing anything when it is
    /// null, so leaving one out silently disables the matching action.
    /// </summary>
    private readonly IRequestMoreTimeService? _requestMoreTimeService;
    private readonly IFamilyServiceV2? _familyServiceV2;
    private readonly IChoreRewardsService? _choreRewardsService;
    private readonly IActiveFamilyRequestService? _activeFamilyRequestService;
    /// <summary>
    /// Checked by the chore handler so that a chore already queued for approval elsewhere is not
    /// approved or rejected a second time.
    /// </summary>
    private readonly IApprovalCommitQueue? _approvalQueue;
    /// <summary>
    /// Used only by EnqueueOnUiThread, which takes this lock and runs the action inline when no
    /// dispatcher accepts it.
    /// </summary>
    private readonly object _notificationMutationLock = new();
    /// <summary>
    /// Captured from the constructing thread. It is null when the constructor runs off a UI thread,
    /// and ResolveDispatcherQueue then falls back to the main window's queue.
    /// </summary>
    private readonly DispatcherQueue? _dispatcherQueue;
    /// <summary>
    /// While false, ApplyFilterAndPaginate still updates counts and flags but leaves Notifications
    /// untouched, and the dismiss path reads HasNotifications from the master list instead.
    /// </summary>
    private bool _isUiAttached;

    /// <summary>
    /// Holds only the current page: at most PageSize item view models built from the filtered
    /// master list. The collection is cleared and refilled on every paginate while the UI is
    /// attached.
    /// </summary>
    public ObservableCollection<NotificationItemViewModel> Notifications { get; } = new();

    /// <summary>
    /// Changing this, HasNotifications or HasError re-raises ShowEmptyState, so the empty view
    /// hides during loading and when an error is shown.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShowEmptyState))]
    private bool _isLoading;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShowEmptyState))]
    private bool _hasNotifications;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShowEmptyState))]
    private bool _hasError;

    /// <summary>
    /// Replaced with a connection message when a refresh fails.
    /// </summary>
    [ObservableProperty]
    private string _errorMessage = "Something went wrong. Please try again.";

    /// <summary>
    /// ApplyFilterAndPaginate sets this to an empty string when the filtered list has items and to
    /// the filter-specific text from GetEmptyMessage otherwise.
    /// </summary>
    [ObservableProperty]
    private string _emptyMessage = "No notifications yet";

    [ObservableProperty]
    private string _pageSubtitle = "Review activity, requests and alerts from your family.";

    /// <summary>
    /// Set once in InitializeAsync and passed to every item. Only when this is false does a refresh
    /// look up pending time requests.
    /// </summary>
    [ObservableProperty]
    private bool _isParentMode;

    /// <summary>
    /// Plain string key compared literally by ApplyFilterAndPaginate, GetEmptyMessage and the
    /// Is...FilterActive properties. Any value not listed there behaves as "All" for filtering and
    /// empty text.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsAllFilterActive))]
    [NotifyPropertyChangedFor(nameof(IsTimeRequestsFilterActive))]
    [NotifyPropertyChangedFor(nameof(IsLimitReachedFilterActive))]
    [NotifyPropertyChangedFor(nameof(IsQuestsFilterActive))]
    [NotifyPropertyChangedFor(nameof(IsFamilyFilterActive))]
    private string _activeFilter = "All";

    public bool IsAllFilterActive => ActiveFilter == "All";
    public bool IsTimeRequestsFilterActive => ActiveFilter == "TimeRequests";
    public bool IsLimitReachedFilterActive => ActiveFilter == "LimitReached";
    public bool IsQuestsFilterActive => ActiveFilter == "Quests";
    public bool IsFamilyFilterActive => ActiveFilter == "Family";

    /// <summary>
    /// One-based page index. SetFilter resets it to 1, but a refresh keeps the current value.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasPreviousPage))]
    [NotifyPropertyChangedFor(nameof(HasNextPage))]
    [NotifyPropertyChangedFor(nameof(TotalPages))]
    private int _currentPage = 1;

    /// <summary>
    /// Size of the filtered list before paging. TotalPages and the previous/next flags derive from
    /// it.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasPreviousPage))]
    [NotifyPropertyChangedFor(nameof(HasNextPage))]
    [NotifyPropertyChangedFor(nameof(TotalPages))]
    private int _totalFilteredCount;

    private const int PageSize = 10;

    /// <summary>
    /// True only when nothing is loading, the filtered list is empty and no error is shown.
    /// </summary>
    public bool ShowEmptyState => !IsLoading && !HasNotifications && !HasError;

    /// <summary>
    /// Rounds up and never goes below one. For example, 23 items give ceil(2.3) = 3 pages, and 0
    /// items give max(1, 0) = 1, so both paging directions are disabled on an empty list.
    /// </summary>
    public int TotalPages => Math.Max(1, (int)Math.Ceiling(TotalFilteredCount / (double)PageSize));
    public bool HasPreviousPage => CurrentPage > 1;
    public bool HasNextPage => CurrentPage < TotalPages;

    public ICommand RefreshCommand { get; }
    public ICommand MarkAllAsReadCommand { get; }
    public ICommand ClearAllCommand { get; }
    public ICommand FilterAllCommand { get; }
    public ICommand FilterTimeRequestsCommand { get; }
    public ICommand FilterLimitReachedCommand { get; }
    public ICommand FilterQuestsCommand { get; }
    public ICommand FilterFamilyCommand { get; }
    public ICommand PreviousPageCommand { get; }
    public ICommand NextPageCommand { get; }

    /// <summary>
    /// Recomputed from the master list after each change. Because a refresh keeps only unread
    /// items, it equals the master list count right after a refresh.
    /// </summary>
    [ObservableProperty]
    private int _unreadCount;

    /// <summary>
    /// This and the three counts below are taken over the whole unread master list, not the visible
    /// page. They are recomputed on refresh and after messenger-driven removals, but not when an
    /// item is dismissed.
    /// </summary>
    [ObservableProperty]
    private int _timeRequestFilterCount;

    [ObservableProperty]
    private int _limitReachedFilterCount;

    [ObservableProperty]
    private int _questFilterCount;

    [ObservableProperty]
    private int _familyFilterCount;

    /// <summary>
    /// Master list of unread notifications, newest first. Filtering, counts and message matching
    /// all read from it, and handlers remove actioned entries from it.
    /// </summary>
    private List<ApiNotification> _allNotifications = new();
    /// <summary>
    /// Case-insensitive set of limit types that already have a pending time request for the current
    /// child. The same instance is handed to every item view model. A refresh replaces it before
    /// building items, and OnRequestMoreTimeRequested adds to it in place.
    /// </summary>
    private HashSet<string> _pendingLimitTypes = new(StringComparer.OrdinalIgnoreCase);
    /// <summary>
    /// Maps user id to profile picture URL using ordinal comparison. LoadProfilePictureLookupAsync
    /// replaces it with an empty dictionary and then fills that dictionary in place.
    /// </summary>
    private IReadOnlyDictionary<string, string> _profilePictureUrlsByUserId = new Dictionary<string, string>(StringComparer.Ordinal);

    /// <summary>
    /// Only the first four dependencies are required. The rest default to null, and the handlers
    /// that need them return early without them.
    /// </summary>
    public NotificationCenterViewModel(
        INotificationApiClient apiClient,
        INavigationService navigationService,
        ICurrentUserService currentUserService,
        INotificationBadgeService badgeService,
        IRequestMoreTimeService? requestMoreTimeService = null,
        IFamilyServiceV2? familyServiceV2 = null,
        IChoreRewardsService? choreRewardsService = null,
        IActiveFamilyRequestService? activeFamilyRequestService = null,
        IApprovalCommitQueue? approvalQueue = null)
    {
        _approvalQueue = approvalQueue;

        _apiClient = apiClient;
        _navigationService = navigationService;
        _currentUserService = currentUserService;
        _badgeService = badgeService;
        _requestMoreTimeService = requestMoreTimeService;
        _familyServiceV2 = familyServiceV2;
        _choreRewardsService = choreRewardsService;
        _activeFamilyRequestService = activeFamilyRequestService;

        // Read before any command can run, so every UI-thread hop uses the queue of the thread
        // that built this view model when that thread has one.
        _dispatcherQueue = TryGetDispatcherQueue();
        // The refresh, mark-all and clear commands are asynchronous. The five filter commands all
        // go through SetFilter with their literal key.
        RefreshCommand = new AsyncRelayCommand(RefreshNotificationsAsync);
        MarkAllAsReadCommand = new AsyncRelayCommand(MarkAllAsReadAsync);
        ClearAllCommand = new AsyncRelayCommand(ClearAllAsync);
        FilterAllCommand = new RelayCommand(() => SetFilter("All"));
        FilterTimeRequestsCommand = new RelayCommand(() => SetFilter("TimeRequests"));
        FilterLimitReachedCommand = new RelayCommand(() => SetFilter("LimitReached"));
        FilterQuestsCommand = new RelayCommand(() => SetFilter("Quests"));
        FilterFamilyCommand = new RelayCommand(() => SetFilter("Family"));
        PreviousPageCommand = new RelayCommand(GoToPreviousPage);
        NextPageCommand = new RelayCommand(GoToNextPage);
    }

    /// <summary>
    /// Order matters. IsParentMode must be set before the refresh because the refresh uses it to
    /// decide the pending-limit lookup and to build items. AttachUi must come before it so the
    /// first paginate fills Notifications. Setting IsActive to true makes ObservableRecipient call
    /// OnActivated, which registers the messenger handlers.
    /// </summary>
    public async Task InitializeAsync()
    {
        IsParentMode = !_currentUserService.IsChild();
        AttachUi();
        IsActive = true;
        await RefreshNotificationsAsync();
    }

    /// <summary>
    /// Only sets the flag. The visible items appear on the next ApplyFilterAndPaginate.
    /// </summary>
    public void AttachUi()
    {
        _isUiAttached = true;
    }

    /// <summary>
    /// Unhooks the handlers from the visible items but keeps the collection contents and the
    /// messenger registrations. IsActive is left unchanged.
    /// </summary>
    public void DetachUi()
    {
        _isUiAttached = false;
        UnsubscribeFromNotificationEvents();
    }

    /// <summary>
    /// Each handler casts the recipient argument instead of capturing this, so the weak-reference
    /// messenger does not hold this view model alive through the lambdas.
    /// </summary>
    protected override void OnActivated()
    {
        base.OnActivated();
        WeakReferenceMessenger.Default.Register<TimeRequestActionedMessage>(this, (r, msg) =>
            ((NotificationCenterViewModel)r).OnTimeRequestActioned(msg));
        WeakReferenceMessenger.Default.Register<Messages.ChoreActionedMessage>(this, (r, msg) =>
            ((NotificationCenterViewModel)r).OnChoreActioned(msg));
        WeakReferenceMessenger.Default.Register<Messages.FamilySwitchActionedMessage>(this, (r, msg) =>
            ((NotificationCenterViewModel)r).OnFamilySwitchActioned(msg));
    }

    /// <summary>
    /// Drops all three registrations at once. Messages sent after this no longer update the master
    /// list.
    /// </summary>
    protected override void OnDeactivated()
    {
        base.OnDeactivated();
        WeakReferenceMessenger.Default.UnregisterAll(this);
    }

    /// <summary>
    /// Rebuilds all state from the server. Any failure in the notification fetch, the counting or
    /// the badge refresh leaves HasError set. The loading flag is cleared on every path.
    /// </summary>
    private async Task RefreshNotificationsAsync()
    {
        try
        {
            IsLoading = true;
            HasError = false;

            // Both tasks start before either is awaited, so the two requests run concurrently. The
            // picture lookup catches its own errors, so a failure there does not abort the
            // refresh.
            var notificationsTask = _apiClient.GetNotificationsAsync();
            var pictureLookupTask = LoadProfilePictureLookupAsync();
            await Task.WhenAll(notificationsTask, pictureLookupTask);

            var notifications = await notificationsTask;

            // Read notifications returned by the server are discarded here and never shown. The
            // rest are ordered newest first.
            _allNotifications = notifications
                .Where(n => !n.IsRead)
                .OrderByDescending(n => n.CreatedAt)
                .ToList();

            // A fresh set on each refresh keeps limit types whose requests were handled since the
            // last load from lingering. It stays empty in parent mode.
            _pendingLimitTypes = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            if (!IsParentMode && _requestMoreTimeService != null)
            {
                try
                {
                    var childUserId = _currentUserService.GetFamilyMemberUserId();
                    var familyId = _currentUserService.GetFamilyId();
                    // Fetches up to 200 pending requests. If the call fails, the empty catch below
                    // leaves the set empty and the refresh continues.
                    var pendingRequests = await _requestMoreTimeService.GetRequestsAsync(childUserId, familyId, "Pending", 200);
                    if (pendingRequests != null)
                    {
                        foreach (var request in pendingRequests)
                        {
                            if (!string.IsNullOrWhiteSpace(request.LimitType))
                                _pendingLimitTypes.Add(request.LimitType);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            // Computed from the whole master list with the same predicates ApplyFilterAndPaginate
            // uses, so each badge matches the size of its filter.
            TimeRequestFilterCount = _allNotifications.Count(n =>
                n.Type == NotificationType.TimeRequest || IsLegacyTimeRequest(n));
            LimitReachedFilterCount = _allNotifications.Count(IsLimitReachedNotification);
            QuestFilterCount = _allNotifications.Count(IsChoreNotification);
            FamilyFilterCount = _allNotifications.Count(IsFamilyNotification);

            // Runs after the counts and the pending set are ready, because each built item
            // receives the new pending set.
            ApplyFilterAndPaginate();

            UnreadCount = _allNotifications.Count(n => !n.IsRead);
            // The badge service refreshes its own count. Nothing from this list is passed to it.
            await _badgeService.RefreshUnreadCountAsync();
        }
        catch (Exception)
        {
            // With HasError true and HasNotifications false, ShowEmptyState is false, so the error
            // is shown instead of the empty message. Notifications is not cleared.
            HasError = true;
            ErrorMessage = "Unable to load notifications. Please check your connection.";
            HasNotifications = false;
        }
        finally
        {
            IsLoading = false;
        }
    }

    /// <summary>
    /// Returns to page one so that a shorter filtered list is never paged past its end.
    /// </summary>
    private void SetFilter(string filter)
    {
        ActiveFilter = filter;
        CurrentPage = 1;
        ApplyFilterAndPaginate();
    }

    /// <summary>
    /// Filters the master list, records the filtered size, and sets HasNotifications and
    /// EmptyMessage. When the UI is attached, it also replaces the visible items with the current
    /// page. The default branch uses the master list itself rather than a copy.
    /// </summary>
    private void ApplyFilterAndPaginate()
    {
        var filtered = ActiveFilter switch
        {
            "TimeRequests" => _allNotifications.Where(n => n.Type == NotificationType.TimeRequest || IsLegacyTimeRequest(n)).ToList(),
            "LimitReached" => _allNotifications.Where(IsLimitReachedNotification).ToList(),
            "Quests" => _allNotifications.Where(IsChoreNotification).ToList(),
            "Family" => _allNotifications.Where(IsFamilyNotification).ToList(),
            _ => _allNotifications
        };

        TotalFilteredCount = filtered.Count;

        // Example: with 23 filtered items and CurrentPage 3, this skips 20 and takes the remaining
        // 3.
        var paginated = filtered
            .Skip((CurrentPage - 1) * PageSize)
            .Take(PageSize)
            .ToList();

        // Reflects the whole filtered list, not the page, so an out-of-range page can be empty
        // while this stays true.
        HasNotifications = filtered.Count > 0;
        EmptyMessage = HasNotifications ? "" : GetEmptyMessage();

        if (!_isUiAttached)
        {
            return;
        }

        // Handlers are removed from the old items before they are discarded, so the discarded
        // items can no longer call back into this view model.
        UnsubscribeFromNotificationEvents();
        Notifications.Clear();
        foreach (var notification in paginated)
        {
            // Each item receives the shared pending set and picture lookup by reference, along
            // with the current user's member id.
            var itemVm = new NotificationItemViewModel(
                notification, _apiClient, IsParentMode, _pendingLimitTypes, _profilePictureUrlsByUserId, _currentUserService.GetFamilyMemberUserId());
            SubscribeToNotificationEvents(itemVm);
            Notifications.Add(itemVm);
        }
    }

    private string GetEmptyMessage() => ActiveFilter switch
    {
        "TimeRequests" => "No time requests to review.",
        "LimitReached" => "No limit alerts to review.",
        "Quests" => "No quest notifications to review.",
        "Family" => "No family notifications to review.",
        _ => "All caught up! No new notifications."
    };

    /// <summary>
    /// The guard uses TotalPages, so CurrentPage stays between 1 and TotalPages when moving through
    /// the pages.
    /// </summary>
    private void GoToPreviousPage()
    {
        if (!HasPreviousPage) return;
        CurrentPage--;
        ApplyFilterAndPaginate();
    }

    private void GoToNextPage()
    {
        if (!HasNextPage) return;
        CurrentPage++;
        ApplyFilterAndPaginate();
    }

    /// <summary>
    /// Marks every unread notification concurrently. Each entry's IsRead is set only after its own
    /// API call completes. If any call fails, WhenAll throws, the exception is swallowed and
    /// UnreadCount is not recomputed. Entries stay in the master list and the page is not rebuilt.
    /// </summary>
    private async Task MarkAllAsReadAsync()
    {
        try
        {
            var unread = _allNotifications.Where(n => !n.IsRead).ToList();
            await Task.WhenAll(unread.Select(async n =>
            {
                await _apiClient.MarkNotificationAsReadAsync(n.Id);
                n.IsRead = true;
            }));
            UnreadCount = _allNotifications.Count(n => !n.IsRead);
            await _badgeService.RefreshUnreadCountAsync();
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Marks the entries one at a time, so the first failure stops the loop and leaves the master
    /// list intact, with the earlier entries already flagged read. Only when every call succeeds is
    /// the list emptied, the page rebuilt and a zero count broadcast.
    /// </summary>
    private async Task ClearAllAsync()
    {
        try
        {
            var unread = _allNotifications.Where(n => !n.IsRead).ToList();
            foreach (var n in unread)
            {
                await _apiClient.MarkNotificationAsReadAsync(n.Id);
                n.IsRead = true;
            }
            _allNotifications.Clear();
            ApplyFilterAndPaginate();
            UnreadCount = 0;
            await _badgeService.RefreshUnreadCountAsync();
            WeakReferenceMessenger.Default.Send(new NotificationCountChangedMessage(0));
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Only IsRead changes matter here. The count is taken from the master list, not from the item
    /// view models.
    /// </summary>
    private void OnNotificationItemChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(NotificationItemViewModel.IsRead))
        {
            UnreadCount = _allNotifications.Count(n => !n.IsRead);
        }
    }

    /// <summary>
    /// Treats a ChildUsage notification as a time request when its content or title contains the
    /// phrase, ignoring case. A null content or title counts as no match.
    /// </summary>
    private static bool IsLegacyTimeRequest(ApiNotification n) =>
        n.Type == NotificationType.ChildUsage &&
        ((n.Content?.Contains("Time extension request", StringComparison.OrdinalIgnoreCase) ?? false) ||
         (n.Title?.Contains("Time extension request", StringComparison.OrdinalIgnoreCase) ?? false));

    /// <summary>
    /// Limit alerts exclude the ones NotificationItemViewModel classifies as security
    /// notifications.
    /// </summary>
    private static bool IsLimitReachedNotification(ApiNotification n) =>
        n.Type == NotificationType.LimitReached && !NotificationItemViewModel.IsSecurityNotification(n);

    /// <summary>
    /// The metadata test is a plain substring search on the raw JSON text, not a parse. Any
    /// metadata that mentions either key anywhere counts, so one notification can also fall under
    /// another filter.
    /// </summary>
    private static bool IsChoreNotification(ApiNotification n)
    {
        if (IsChoreSubmissionNotification(n))
            return true;

        if (string.IsNullOrEmpty(n.Metadata))
            return false;

        return n.Metadata.Contains("choreTitle", StringComparison.OrdinalIgnoreCase) ||
               n.Metadata.Contains("choreId", StringComparison.OrdinalIgnoreCase);
    }

    private static bool IsChoreSubmissionNotification(ApiNotification n) =>
        NotificationItemViewModel.IsChoreSubmissionNotification(n);

    /// <summary>
    /// Finds the submission notification whose chore id matches. If none matches, it accepts the
    /// single submission from the same child that has no chore id, and ignores the message when
    /// there are zero or several such candidates. While active, this also receives the message
    /// HandleChoreActionAsync sends.
    /// </summary>
    private void OnChoreActioned(Messages.ChoreActionedMessage message)
    {
        var match = _allNotifications.FirstOrDefault(n =>
            IsChoreSubmissionNotification(n) &&
            !string.IsNullOrEmpty(n.Metadata) &&
            NotificationItemViewModel.TryExtractChoreId(n.Metadata) == message.Value.ChoreId);

        // The fallback covers older notifications whose metadata carries only the child id.
        // Requiring exactly one candidate avoids resolving the wrong notification.
        if (match == null)
        {
            var candidates = _allNotifications
                .Where(n =>
                    IsChoreSubmissionNotification(n) &&
                    !string.IsNullOrEmpty(n.Metadata) &&
                    TryExtractChildUserId(n.Metadata) == message.Value.ChildUserId &&
                    NotificationItemViewModel.TryExtractChoreId(n.Metadata) == null)
                .ToList();
            if (candidates.Count == 1)
                match = candidates[0];
        }

        if (match == null)
            return;

        var actionStatus = message.Value.IsApproved
            ? NotificationActionStatus.Approved
            : NotificationActionStatus.Denied;

        // The mutation runs on the UI thread because it changes Notifications and bound
        // properties. The matching above runs on the messenger's calling thread.
        EnqueueOnUiThread(() =>
        {
            var vm = Notifications.FirstOrDefault(v => v.Id == match.Id);
            if (vm != null)
                vm.ActionStatus = actionStatus;

            // The entry is removed before the counts are recomputed, so every badge drops by the
            // removed notification.
            _allNotifications.Remove(match);

            TimeRequestFilterCount = _allNotifications.Count(n =>
                n.Type == NotificationType.TimeRequest || IsLegacyTimeRequest(n));
            LimitReachedFilterCount = _allNotifications.Count(IsLimitReachedNotification);
            QuestFilterCount = _allNotifications.Count(IsChoreNotification);
            FamilyFilterCount = _allNotifications.Count(IsFamilyNotification);

            ApplyFilterAndPaginate();

            // Replaces the value ApplyFilterAndPaginate just set. When attached, it reflects only
            // the rebuilt visible page.
            HasNotifications = _isUiAttached ? Notifications.Any() : _allNotifications.Count > 0;
            UnreadCount = _allNotifications.Count(n => !n.IsRead);
            // Broadcasts the new count to other listeners. Unlike the time-request and
            // family-switch paths, this path does not refresh the badge service.
            WeakReferenceMessenger.Default.Send(new NotificationCountChangedMessage(UnreadCount));
        });
    }

    private static bool IsFamilyNotification(ApiNotification n) =>
        n.Type == NotificationType.FamilyRequest;

    /// <summary>
    /// Uses the same two-step matching as OnChoreActioned, keyed on the request id in the metadata
    /// and falling back to a single id-less request from the same child. Action strings other than
    /// the three listed are ignored after matching.
    /// </summary>
    private void OnTimeRequestActioned(TimeRequestActionedMessage message)
    {
        var match = _allNotifications.FirstOrDefault(n =>
        {
            if (n.Type != NotificationType.TimeRequest && !IsLegacyTimeRequest(n))
                return false;
            if (string.IsNullOrEmpty(n.Metadata))
                return false;
            var reqId = NotificationItemViewModel.TryExtractRequestId(n.Metadata);
            return reqId == message.RequestId;
        });

        if (match == null)
        {
            var candidates = _allNotifications
                .Where(n =>
                {
                    if (n.Type != NotificationType.TimeRequest && !IsLegacyTimeRequest(n))
                        return false;
                    if (string.IsNullOrEmpty(n.Metadata))
                        return false;
                    if (TryExtractChildUserId(n.Metadata) != message.ChildUserId)
                        return false;
                    var reqId = NotificationItemViewModel.TryExtractRequestId(n.Metadata);
                    return reqId == null;
                })
                .ToList();
            if (candidates.Count == 1)
                match = candidates[0];
        }

        if (match == null)
            return;

        // An unrecognized action maps to None, and the method returns without removing anything.
        var actionStatus = message.Action switch
        {
            "Approved" => NotificationActionStatus.Approved,
            "Denied" => NotificationActionStatus.Denied,
            "Modified" => NotificationActionStatus.Modified,
            _ => NotificationActionStatus.None
        };

        if (actionStatus == NotificationActionStatus.None)
            return;

        EnqueueOnUiThread(() =>
        {
            var vm = Notifications.FirstOrDefault(v => v.Id == match.Id);
            if (vm != null)
            {
                vm.ActionStatus = actionStatus;
            }

            _allNotifications.Remove(match);

            TimeRequestFilterCount = _allNotifications.Count(n =>
                n.Type == NotificationType.TimeRequest || IsLegacyTimeRequest(n));
            LimitReachedFilterCount = _allNotifications.Count(IsLimitReachedNotification);
            QuestFilterCount = _allNotifications.Count(IsChoreNotification);
            FamilyFilterCount = _allNotifications.Count(IsFamilyNotification);

            ApplyFilterAndPaginate();

            UnreadCount = _allNotifications.Count(n => !n.IsRead);
            _ = _badgeService.RefreshUnreadCountAsync();
        });
    }

    /// <summary>
    /// Matches a pending family-switch request either by the request id in the metadata or by
    /// RelatedEntityId, compared ordinally. There is no child-based fallback here.
    /// </summary>
    private void OnFamilySwitchActioned(Messages.FamilySwitchActionedMessage message)
    {
        var match = _allNotifications.FirstOrDefault(n =>
            FamilySwitchNotificationHelper.IsPendingFamilySwitchRequest(n, true) &&
            (FamilySwitchNotificationHelper.TryExtractRequestId(n.Metadata) == message.RequestId ||
             string.Equals(n.RelatedEntityId, message.RequestId, StringComparison.Ordinal)));

        if (match == null)
            return;

        // "Manual" is treated as an approval. Any other unknown action is ignored.
        var actionStatus = message.Action switch
        {
            "Approved" or "Manual" => NotificationActionStatus.Approved,
            "Denied" => NotificationActionStatus.Denied,
            _ => NotificationActionStatus.None
        };

        if (actionStatus == NotificationActionStatus.None)
            return;

        EnqueueOnUiThread(() =>
        {
            var vm = Notifications.FirstOrDefault(v => v.Id == match.Id);
            if (vm != null)
                vm.ActionStatus = actionStatus;

            _allNotifications.Remove(match);

            TimeRequestFilterCount = _allNotifications.Count(n =>
                n.Type == NotificationType.TimeRequest || IsLegacyTimeRequest(n));
            LimitReachedFilterCount = _allNotifications.Count(IsLimitReachedNotification);
            QuestFilterCount = _allNotifications.Count(IsChoreNotification);
            FamilyFilterCount = _allNotifications.Count(IsFamilyNotification);

            ApplyFilterAndPaginate();

            UnreadCount = _allNotifications.Count(n => !n.IsRead);
            _ = _badgeService.RefreshUnreadCountAsync();
        });
    }

    /// <summary>
    /// Publishes a new empty dictionary before the first await, then fills that same instance. A
    /// member is added only when both its user id and URL are non-blank, and a repeated user id
    /// keeps the last URL seen.
    /// </summary>
    private async Task LoadProfilePictureLookupAsync()
    {
        var lookup = new Dictionary<string, string>(StringComparer.Ordinal);
        _profilePictureUrlsByUserId = lookup;

        if (_familyServiceV2 == null)
        {
            return;
        }

        try
        {
            var family = await _familyServiceV2.GetFamilyAsync();
            // A null family or member list leaves the lookup empty, so items get no pictures.
            if (family?.Members == null)
            {
                return;
            }

            foreach (var member in family.Members)
            {
                if (!string.IsNullOrWhiteSpace(member.UserId) && !string.IsNullOrWhiteSpace(member.ProfilePictureUrl))
                {
                    lookup[member.UserId] = member.ProfilePictureUrl;
                }
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Returns null for malformed JSON or a missing childUserId property. Callers compare the
    /// result with message ids, so null matches only a null id.
    /// </summary>
    private static string? TryExtractChildUserId(string metadata)
    {
        try
        {
            using var doc = JsonDocument.Parse(metadata);
            if (doc.RootElement.TryGetProperty("childUserId", out var idProp))
            {
                return idProp.GetString();
            }
        }
        catch (JsonException)
        {
        }
        return null;
    }

    /// <summary>
    /// Marks the item read without awaiting, removes every master entry with its id, and unhooks
    /// it. The visible item is removed without re-paging, so the page can hold fewer than PageSize
    /// items until the next paginate. The filter counts and TotalFilteredCount are not updated
    /// here.
    /// </summary>
    private void OnDismissRequested(NotificationItemViewModel item)
    {
        _ = item.MarkAsReadAsync();
        _allNotifications.RemoveAll(n => n.Id == item.Id);

        UnsubscribeFromNotificationEvents(item);

        if (_isUiAttached)
        {
            Notifications.Remove(item);
            HasNotifications = Notifications.Any();
        }
        else
        {
            HasNotifications = _allNotifications.Count > 0;
        }

        UnreadCount = _allNotifications.Count(n => !n.IsRead);
        // The broadcast carries the recount, so other views update without a refresh.
        WeakReferenceMessenger.Default.Send(new NotificationCountChangedMessage(UnreadCount));
    }

    /// <summary>
    /// Every hook added here must be removed in the single-item overload below, otherwise discarded
    /// items keep calling back.
    /// </summary>
    private void SubscribeToNotificationEvents(NotificationItemViewModel vm)
    {
        vm.PropertyChanged += OnNotificationItemChanged;
        vm.DismissRequested += OnDismissRequested;
        vm.ApproveRequested += OnApproveRequested;
        vm.DenyRequested += OnDenyRequested;
        vm.ModifyRequested += OnModifyRequested;
        vm.RequestMoreTimeRequested += OnRequestMoreTimeRequested;
    }

    /// <summary>
    /// Iterates over a snapshot of the visible items.
    /// </summary>
    private void UnsubscribeFromNotificationEvents()
    {
        foreach (var vm in Notifications.ToList())
        {
            UnsubscribeFromNotificationEvents(vm);
        }
    }

    private void UnsubscribeFromNotificationEvents(NotificationItemViewModel vm)
    {
        vm.PropertyChanged -= OnNotificationItemChanged;
        vm.DismissRequested -= OnDismissRequested;
        vm.ApproveRequested -= OnApproveRequested;
        vm.DenyRequested -= OnDenyRequested;
        vm.ModifyRequested -= OnModifyRequested;
        vm.RequestMoreTimeRequested -= OnRequestMoreTimeRequested;
    }

    /// <summary>
    /// Checks chore first, then family switch, and otherwise treats the item as a time request.
    /// Each handler catches its own exceptions and clears IsActioning.
    /// </summary>
    private async void OnApproveRequested(NotificationItemViewModel item)
    {
        if (item.IsChoreActionable)
        {
            await HandleChoreActionAsync(item, true);
            return;
        }
        if (item.IsFamilySwitchActionable)
        {
            await HandleFamilySwitchActionAsync(item, NotificationActionStatus.Approved, async (childUserId, requestId, toFamilyId) =>
            {
                // The null-forgiving use is reached only after HandleFamilySwitchActionAsync has
                // returned early when this service is null.
                await _activeFamilyRequestService!.ApproveAsync(childUserId, requestId);
                // Sent after the service call succeeds, so other views drop the request. While
                // active, this view model's own handler also receives it.
                WeakReferenceMessenger.Default.Send(new Messages.FamilySwitchActionedMessage(requestId, childUserId, "Approved", toFamilyId));
            });
            return;
        }

        await HandleTimeRequestActionAsync(item, NotificationActionStatus.Approved, async (childUserId, requestId) =>
        {
            await _requestMoreTimeService!.ApproveAsync(childUserId, requestId, null);
            WeakReferenceMessenger.Default.Send(new TimeRequestActionedMessage(requestId, childUserId, "Approved"));
        });
    }

    private async void OnDenyRequested(NotificationItemViewModel item)
    {
        if (item.IsChoreActionable)
        {
            await HandleChoreActionAsync(item, false);
            return;
        }
        if (item.IsFamilySwitchActionable)
        {
            await HandleFamilySwitchActionAsync(item, NotificationActionStatus.Denied, async (childUserId, requestId, toFamilyId) =>
            {
                await _activeFamilyRequestService!.DenyAsync(childUserId, requestId);
                WeakReferenceMessenger.Default.Send(new Messages.FamilySwitchActionedMessage(requestId, childUserId, "Denied", toFamilyId));
            });
            return;
        }

        await HandleTimeRequestActionAsync(item, NotificationActionStatus.Denied, async (childUserId, requestId) =>
        {
            await _requestMoreTimeService!.DenyAsync(childUserId, requestId, null);
            WeakReferenceMessenger.Default.Send(new TimeRequestActionedMessage(requestId, childUserId, "Denied"));
        });
    }

    /// <summary>
    /// The minutes are truncated toward zero before sending, so 22.7 becomes 22 approved minutes.
    /// </summary>
    private async void OnModifyRequested(NotificationItemViewModel item, double minutes)
    {
        await HandleTimeRequestActionAsync(item, NotificationActionStatus.Modified, async (childUserId, requestId) =>
        {
            var approvedMinutes = (int)minutes;
            var dto = new ApproveTimeExtensionRequestDTO { ApprovedMinutes = approvedMinutes };
            await _requestMoreTimeService!.ApproveAsync(childUserId, requestId, dto);
            WeakReferenceMessenger.Default.Send(new TimeRequestActionedMessage(requestId, childUserId, "Modified", approvedMinutes));
        });
    }

    /// <summary>
    /// Child-side request for more time against the limit named in the item's metadata. It always
    /// asks for 15 minutes. On success it marks the item read and shows it as pending without
    /// removing it. On failure it shows the exception message on the item.
    /// </summary>
    private async void OnRequestMoreTimeRequested(NotificationItemViewModel item)
    {
        if (_requestMoreTimeService == null) return;

        try
        {
            var childUserId = _currentUserService.GetFamilyMemberUserId();
            var familyId = _currentUserService.GetFamilyId();

            var limitType = TryExtractCanonicalLimitType(item.Metadata);
            if (limitType == null)
            {
                item.IsActioning = false;
                item.ErrorMessage = "This notification cannot be used to request more time.";
                return;
            }

            var dto = new CreateTimeExtensionRequestDTO
            {
                FamilyId = familyId,
                LimitType = limitType,
                RequestedMinutes = 15,
                Reason = "Requested from notification center"
            };

            await _requestMoreTimeService.CreateAsync(childUserId, dto);
            await item.MarkAsReadAsync();
            item.IsActioning = false;
            // Added to the shared set, so items built on the next paginate see the pending request
            // until a refresh replaces the set.
            _pendingLimitTypes.Add(limitType);
            item.ActionStatus = NotificationActionStatus.Pending;
            item.CanRequestMoreTime = false;
        }
        catch (Exception ex)
        {
            item.IsActioning = false;
            item.ErrorMessage = ex.Message;
        }
    }

    /// <summary>
    /// Prefers limitType over usageType. A limitType property that is present but blank yields null
    /// without falling back. For example, {"usageType":"screen"} gives "ScreenTime". Malformed JSON
    /// gives null.
    /// </summary>
    private static string? TryExtractCanonicalLimitType(string? metadata)
    {
        if (string.IsNullOrWhiteSpace(metadata))
            return null;

        try
        {
            using var doc = JsonDocument.Parse(metadata);
            if (doc.RootElement.TryGetProperty("limitType", out var limitTypeProp))
                return NormalizeLimitType(limitTypeProp.GetString());
            if (doc.RootElement.TryGetProperty("usageType", out var usageTypeProp))
                return NormalizeLimitType(usageTypeProp.GetString());
        }
        catch (JsonException)
        {
        }

        return null;
    }

    /// <summary>
    /// Accepts both the long and short names, ignoring case. Other non-blank values pass through
    /// unchanged, so "Social" stays "Social".
    /// </summary>
    private static string? NormalizeLimitType(string? raw)
    {
        if (string.IsNullOrWhiteSpace(raw))
            return null;

        if (string.Equals(raw, "GameTime", StringComparison.OrdinalIgnoreCase) ||
            string.Equals(raw, "Game", StringComparison.OrdinalIgnoreCase))
        {
            return "GameTime";
        }

        if (string.Equals(raw, "ScreenTime", StringComparison.OrdinalIgnoreCase) ||
            string.Equals(raw, "Screen", StringComparison.OrdinalIgnoreCase))
        {
            return "ScreenTime";
        }

        return raw;
    }

    /// <summary>
    /// Resolves the pending request behind a time-request notification, then runs the supplied
    /// service call. It returns without acting when either service is missing, the metadata lacks a
    /// child id, or no pending request fits. Every exception is swallowed without setting an error
    /// message.
    /// </summary>
    private async Task HandleTimeRequestActionAsync(
        NotificationItemViewModel item,
        NotificationActionStatus resultStatus,
        Func<string, string, Task> action)
    {
        if (_requestMoreTimeService == null || _familyServiceV2 == null) return;

        try
        {
            if (string.IsNullOrEmpty(item.Metadata))
                return;

            var doc = JsonDocument.Parse(item.Metadata);
            if (!doc.RootElement.TryGetProperty("childUserId", out var childIdProp))
                return;
            var childUserId = childIdProp.GetString();
            if (string.IsNullOrEmpty(childUserId))
                return;

            string? requestId = null;
            // requestId is read only when it is a JSON string. Any other kind leaves it null and
            // sends matching to the heuristic path.
            if (doc.RootElement.TryGetProperty("requestId", out var requestIdProp) &&
                requestIdProp.ValueKind == JsonValueKind.String)
            {
                requestId = requestIdProp.GetString();
            }

            var familyId = _currentUserService.GetFamilyId();
            TimeExtensionRequestDTO? matchedRequest = null;

            // An explicit request id must match a current pending request. If that request is
            // gone, for example already handled elsewhere, the method stops instead of guessing.
            if (!string.IsNullOrEmpty(requestId))
            {
                var pendingRequests = await _requestMoreTimeService.GetRequestsAsync(childUserId, familyId, "Pending", 200);
                matchedRequest = pendingRequests?.FirstOrDefault(r => r.RequestId == requestId);
                if (matchedRequest == null)
                    return;
            }

            if (matchedRequest == null)
            {
                var pendingRequests = await _requestMoreTimeService.GetRequestsAsync(childUserId, familyId, "Pending", 200);
                if (pendingRequests == null || !pendingRequests.Any())
                    return;

                string? limitType = null;
                if (doc.RootElement.TryGetProperty("limitType", out var limitTypeProp) &&
                    limitTypeProp.ValueKind == JsonValueKind.String)
                {
                    limitType = limitTypeProp.GetString();
                }

                // A missing requestedMinutes becomes 0, which then matches only pending requests
                // that asked for zero minutes.
                var requestedMinutes = doc.RootElement.TryGetProperty("requestedMinutes", out var minutesProp)
                    ? minutesProp.GetInt32()
                    : 0;

                // Tries limit type and minutes together, then limit type alone, then minutes
                // alone, then the first pending request. Example: pending [ScreenTime 30, GameTime
                // 15] and metadata limitType "gametime" with 20 minutes: the first step fails and
                // the second picks GameTime 15. Limit types are compared ignoring case and without
                // normalization.
                matchedRequest = (limitType != null
                           ? pendingRequests.FirstOrDefault(r =>
                               string.Equals(r.LimitType, limitType, StringComparison.OrdinalIgnoreCase) &&
                               r.RequestedMinutes == requestedMinutes)
                           : null)
                       ?? (limitType != null
                           ? pendingRequests.FirstOrDefault(r =>
                               string.Equals(r.LimitType, limitType, StringComparison.OrdinalIgnoreCase))
                           : null)
                       ?? pendingRequests.FirstOrDefault(r => r.RequestedMinutes == requestedMinutes)
                       ?? pendingRequests.First();
            }

            if (matchedRequest == null)
            {
                return;
            }

            // The action performs the service call and the broadcast. The status change and
            // dismissal run only if it succeeds.
            await action(childUserId, matchedRequest.RequestId);

            item.ActionStatus = resultStatus;
            OnDismissRequested(item);
        }
        catch (Exception)
        {
            return;
        }
        finally
        {
            // Runs on every path, including the early returns, so the item never stays in its
            // actioning state.
            item.IsActioning = false;
        }
    }

    /// <summary>
    /// Takes the child and request ids from the metadata, falling back to RelatedEntityId for the
    /// request id. toFamilyId is optional, so malformed or absent values are passed to the action
    /// as null.
    /// </summary>
    private async Task HandleFamilySwitchActionAsync(
        NotificationItemViewModel item,
        NotificationActionStatus resultStatus,
        Func<string, string, string, Task> action)
    {
        if (_activeFamilyRequestService == null) return;

        try
        {
            if (string.IsNullOrEmpty(item.Metadata))
                return;

            var childUserId = FamilySwitchNotificationHelper.TryExtractChildUserId(item.Metadata);
            var requestId = FamilySwitchNotificationHelper.TryExtractRequestId(item.Metadata)
                            ?? item.RelatedEntityId;
            if (string.IsNullOrEmpty(childUserId) || string.IsNullOrEmpty(requestId))
                return;

            string? toFamilyId = null;
            try
            {
                using var doc = JsonDocument.Parse(item.Metadata);
                if (doc.RootElement.TryGetProperty("toFamilyId", out var toFamilyIdProp)
                    && toFamilyIdProp.ValueKind == JsonValueKind.String)
                {
                    toFamilyId = toFamilyIdProp.GetString();
                }
            }
            catch (JsonException)
            {
            }

            await action(childUserId, requestId, toFamilyId!);

            item.ActionStatus = resultStatus;
            OnDismissRequested(item);
        }
        catch (Exception)
        {
            return;
        }
        finally
        {
            item.IsActioning = false;
        }
    }

    /// <summary>
    /// Approves or rejects a submitted chore. The chore id comes from the metadata, or is resolved
    /// from the pending chores when the metadata lacks one. Service errors are shown on the item.
    /// </summary>
    private async Task HandleChoreActionAsync(NotificationItemViewModel item, bool isApproved)
    {
        if (_choreRewardsService == null) return;

        try
        {
            if (string.IsNullOrEmpty(item.Metadata))
                return;

            using var doc = JsonDocument.Parse(item.Metadata);
            if (!doc.RootElement.TryGetProperty("childUserId", out var childIdProp))
                return;
            var childUserId = childIdProp.GetString();
            if (string.IsNullOrEmpty(childUserId))
                return;

            var familyId = _currentUserService.GetFamilyId();
            var choreId = NotificationItemViewModel.TryExtractChoreId(item.Metadata);
            if (string.IsNullOrEmpty(choreId))
            {
                choreId = await ResolvePendingChoreIdAsync(childUserId, familyId, item.Metadata, item.Message);
                if (string.IsNullOrEmpty(choreId))
                    return;
            }

            // A chore already queued by the approval queue is not sent again. The item shows a
            // note and stays in the list.
            if (_approvalQueue?.IsQueued(choreId) == true)
            {
                item.ErrorMessage = "Already handled on the Quests page.";
                return;
            }

            // Blank feedback sends no DTO at all. Otherwise the trimmed text becomes the approval
            // feedback or the rejection reason.
            var feedback = string.IsNullOrWhiteSpace(item.FeedbackText) ? null : item.FeedbackText.Trim();

            if (isApproved)
            {
                var approveDto = feedback == null ? null : new Core.Services.DTO.V2.ChoreRewards.ApproveChoreRewardRequestDTO
                {
                    Feedback = feedback
                };
                await _choreRewardsService.ApproveAsync(childUserId, choreId, familyId, approveDto);
            }
            else
            {
                var rejectDto = feedback == null ? null : new Core.Services.DTO.V2.ChoreRewards.RejectChoreRewardRequestDTO
                {
                    Reason = feedback
                };
                await _choreRewardsService.RejectAsync(childUserId, choreId, familyId, rejectDto);
            }

            item.ActionStatus = isApproved ? NotificationActionStatus.Approved : NotificationActionStatus.Denied;
            // Sent before the local dismissal. Other views drop the chore, and this view model's
            // own handler also receives the message while active.
            WeakReferenceMessenger.Default.Send(new Messages.ChoreActionedMessage(choreId, childUserId, isApproved));
            OnDismissRequested(item);
        }
        catch (Exception ex)
        {
            item.ErrorMessage = ex.Message;
        }
        finally
        {
            item.IsActioning = false;
        }
    }

    /// <summary>
    /// Uses the chore title from the metadata, or else parses it from the message text. It matches
    /// an exact title ignoring case. Without a title match, it returns an id only when exactly one
    /// chore is pending approval, so an ambiguous set yields null and the action is skipped.
    /// </summary>
    private async Task<string?> ResolvePendingChoreIdAsync(string childUserId, string familyId, string? metadata, string message)
    {
        var choreTitle = NotificationItemViewModel.TryExtractChoreTitle(metadata);
        if (string.IsNullOrWhiteSpace(choreTitle))
        {
            choreTitle = TryExtractChoreTitleFromMessage(message);
        }

        var pendingChores = await _choreRewardsService!.GetChoresAsync(childUserId, familyId, "PendingApproval");
        if (pendingChores == null || pendingChores.Count == 0)
            return null;

        if (!string.IsNullOrWhiteSpace(choreTitle))
        {
            var titleMatch = pendingChores.FirstOrDefault(c =>
                string.Equals(c.Title, choreTitle, StringComparison.OrdinalIgnoreCase));
            if (titleMatch != null)
                return titleMatch.Id;
        }

        return pendingChores.Count == 1 ? pendingChores[0].Id : null;
    }

    /// <summary>
    /// Tries the quest prefix first, then the chore prefix. The title runs to ". Reward:" or to the
    /// end. Example: "Quest submitted for approval: Feed the cat. Reward: 5" gives "Feed the cat".
    /// A message without either prefix gives null.
    /// </summary>
    private static string? TryExtractChoreTitleFromMessage(string message)
    {
        var idx = message.IndexOf("Quest submitted for approval: ", StringComparison.OrdinalIgnoreCase);
        var prefix = "Quest submitted for approval: ";
        if (idx < 0)
        {
            idx = message.IndexOf("Chore submitted for approval: ", StringComparison.OrdinalIgnoreCase);
            prefix = "Chore submitted for approval: ";
        }
        if (idx < 0)
            return null;

        var start = idx + prefix.Length;
        var end = message.IndexOf(". Reward:", start, StringComparison.OrdinalIgnoreCase);
        return end < 0 ? message[start..].Trim() : message[start..end].Trim();
    }

    /// <summary>
    /// TryEnqueue schedules the action to run later on the UI thread. Only when no queue exists or
    /// it refuses the action does the action run inline on the caller's thread, under the lock.
    /// </summary>
    private void EnqueueOnUiThread(DispatcherQueueHandler action)
    {
        var dispatcher = ResolveDispatcherQueue();
        if (dispatcher != null && dispatcher.TryEnqueue(action))
            return;

        lock (_notificationMutationLock)
        {
            action();
        }
    }

    /// <summary>
    /// Prefers the queue captured at construction. Otherwise it falls back to the main window's
    /// queue, and any exception while reading it yields null.
    /// </summary>
    private DispatcherQueue? ResolveDispatcherQueue()
    {
        if (_dispatcherQueue != null)
            return _dispatcherQueue;

        try
        {
            return App.MainWindow?.DispatcherQueue;
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Returns null instead of throwing when the current thread has no dispatcher queue or the
    /// lookup fails.
    /// </summary>
    private static DispatcherQueue? TryGetDispatcherQueue()
    {
        try
        {
            return DispatcherQueue.GetForCurrentThread();
        }
        catch
        {
            return null;
        }
    }
}
