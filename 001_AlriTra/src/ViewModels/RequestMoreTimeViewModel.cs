/*
 * Drives a screen for requests for extra time, in one of two modes chosen on each navigation: a
 * child user sees their own pending and answered requests and can submit new ones, while any other
 * user sees one group per child member and can approve or deny. OnNavigatedTo resets all state,
 * loads the family, stores its id for the commands, and then loads data for the chosen mode. Each
 * command calls the request service and then reloads the affected lists from the server. A
 * messenger subscription moves an actioned request from pending to history, running the change on
 * the UI dispatcher. FilteredChildren mirrors either every group or only the selected one.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using AlriTra.Contracts.ViewModels;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Contracts.Services.V2;
using AlriTra.Core.Services.DTO.V2.TimeExtensionRequests;
using AlriTra.Messages;
using AlriTra.Models;
using Microsoft.UI.Dispatching;

namespace AlriTra.ViewModels;

public partial class RequestMoreTimeViewModel : ObservableObject, INavigationAware, IDisposable
{
    private readonly IRequestMoreTimeService _requestMoreTimeService;
    private readonly IFamilyServiceV2 _familyServiceV2;
    private readonly ICurrentUserService _currentUserService;

    /// <summary>
    /// Set only by OnNavigatedTo; every command returns early while it is null or empty, so nothing
    /// is sent before a family has loaded.
    /// </summary>
    private string? _familyId;
    /// <summary>
    /// Captured on the constructing thread; it stays null when that thread has no dispatcher, and
    /// ResolveDispatcherQueue then falls back to the main window's queue.
    /// </summary>
    private readonly DispatcherQueue? _dispatcherQueue;

    [ObservableProperty]
    private bool _isLoading;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasError))]
    private string? _errorMessage;

    public bool HasError => !string.IsNullOrEmpty(ErrorMessage);

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsParentMode))]
    private bool _isChildMode;


    public bool IsParentMode => !IsChildMode;

    /// <summary>
    /// Rebuilds FilteredChildren from scratch on every call. A selected child gives a one-item
    /// list; with no selection every group is copied in Children order. Callers run it after any
    /// change to Children, the groups or the selection.
    /// </summary>
    private void ApplyChildFilter()
    {
        FilteredChildren.Clear();
        if (SelectedChild != null)
        {
            FilteredChildren.Add(SelectedChild);
            return;
        }

        foreach (var child in Children)
        {
            FilteredChildren.Add(child);
        }
    }

    [ObservableProperty]
    private TimeExtensionChildGroup? _selectedChild;

    partial void OnSelectedChildChanged(TimeExtensionChildGroup? value)
    {
        ApplyChildFilter();
    }

    /// <summary>
    /// Sent unchanged as LimitType by CreateRequest.
    /// </summary>
    [ObservableProperty]
    private string _selectedLimitType = "ScreenTime";

    [ObservableProperty]
    private int _requestedMinutes;

    [ObservableProperty]
    private string? _requestReason;

    public ObservableCollection<TimeExtensionChildGroup> Children { get; } = new();

    public ObservableCollection<TimeExtensionChildGroup> FilteredChildren { get; } = new();

    public ObservableCollection<TimeExtensionRequestItem> ChildPendingRequests { get; } = new();

    public ObservableCollection<TimeExtensionRequestItem> ChildHistoryRequests { get; } = new();

    /// <summary>
    /// These are computed from the counts, and collection changes do not raise them, so each method
    /// that edits the child lists raises both by hand.
    /// </summary>
    public bool HasChildPendingRequests => ChildPendingRequests.Count > 0;

    public bool HasChildHistoryRequests => ChildHistoryRequests.Count > 0;

    public RequestMoreTimeViewModel(
        IRequestMoreTimeService requestMoreTimeService,
        IFamilyServiceV2 familyServiceV2,
        ICurrentUserService currentUserService)
    {
        _requestMoreTimeService = requestMoreTimeService;
        _familyServiceV2 = familyServiceV2;
        _currentUserService = currentUserService;
        _dispatcherQueue = TryGetDispatcherQueue();

        // The static lambda receives the recipient as vm and captures no instance. The lookups run
        // on the thread that sends the message, while every edit to the collections is queued onto
        // the UI thread.
        WeakReferenceMessenger.Default.Register<RequestMoreTimeViewModel, TimeRequestActionedMessage>(this, static (vm, message) =>
        {
            var childMatch = vm.ChildPendingRequests.FirstOrDefault(r => r.RequestId == message.RequestId);
            if (childMatch != null)
            {
                vm.EnqueueOnUiThread(() =>
                {
                    // "Modified" counts as Approved. An unknown action keeps the current status,
                    // but the item still moves to history.
                    childMatch.Status = message.Action switch
                    {
                        "Approved" => "Approved",
                        "Denied" => "Denied",
                        "Modified" => "Approved",
                        _ => childMatch.Status
                    };
                    vm.ChildPendingRequests.Remove(childMatch);
                    // Inserting at index 0 keeps history newest first, matching the RespondedAt
                    // descending order used when loading.
                    vm.ChildHistoryRequests.Insert(0, childMatch);
                    vm.OnPropertyChanged(nameof(HasChildPendingRequests));
                    vm.OnPropertyChanged(nameof(HasChildHistoryRequests));
                });
            }

            // Parent-mode lookup: the first group holding the request id handles it, and the
            // return stops the search there.
            foreach (var group in vm.Children)
            {
                var groupMatch = group.PendingRequests.FirstOrDefault(r => r.RequestId == message.RequestId);
                if (groupMatch == null)
                {
                    continue;
                }

                var captured = groupMatch;
                var capturedGroup = group;
                vm.EnqueueOnUiThread(() =>
                {
                    captured.Status = message.Action switch
                    {
                        "Approved" => "Approved",
                        "Denied" => "Denied",
                        "Modified" => "Approved",
                        _ => captured.Status
                    };
                    capturedGroup.PendingRequests.Remove(captured);
                    capturedGroup.HistoryRequests.Insert(0, captured);
                    // Rebuilding the filter re-raises the list for bound views after the group's
                    // collections change.
                    vm.ApplyChildFilter();
                });
                return;
            }
        });
    }

    /// <summary>
    /// Uses async void to match the navigation callback, so every failure is caught inside and
    /// reported through ErrorMessage.
    /// </summary>
    public async void OnNavigatedTo(object parameter)
    {
        IsLoading = true;
        ErrorMessage = null;
        Children.Clear();
        ChildPendingRequests.Clear();
        ChildHistoryRequests.Clear();
        _familyId = null;
        IsChildMode = false;
        // Clearing the selection runs ApplyChildFilter over the now-empty Children, which empties
        // FilteredChildren before any await.
        SelectedChild = null;

        try
        {
            var family = await _familyServiceV2.GetFamilyAsync();
            // A missing family leaves empty lists with no error message.
            if (family == null)
            {
                IsLoading = false;
                return;
            }

            _familyId = family.Id;
            // A null Members list becomes an empty list. Only members with the Child role are
            // kept.
            var members = family.ToFamilyData().Members?
                .Where(m => m.Role == AlriTra.Core.Models.Family.FamilyRole.Child)
                .ToList() ?? new List<AlriTra.Core.Models.Family.FamilyMember>();

            IsChildMode = _currentUserService.IsChild();
            if (IsChildMode)
            {
                var childUserId = _currentUserService.GetFamilyMemberUserId();
                // A child without a member user id stops here with nothing loaded; the finally
                // block still clears IsLoading.
                if (string.IsNullOrWhiteSpace(childUserId))
                {
                    return;
                }

                await LoadChildRequestsAsync(childUserId);
                return;
            }

            // Children load one after another in family order, and each group appears as soon as
            // it is added. An exception stops the remaining loads but keeps the groups added so
            // far.
            foreach (var member in members)
            {
                await LoadChildGroupAsync(member.UserId, member.Name);
            }
        }
        catch (AlriTra.Core.Exceptions.RequestException ex) when (string.Equals(ex.ErrorCode, "entitlement_missing", StringComparison.OrdinalIgnoreCase)
                                                             || ex.HttpStatusCode == System.Net.HttpStatusCode.Forbidden)
        {
            // Reached when the error code is "entitlement_missing" in any letter case, or when the
            // status is HTTP 403. Other exceptions show their own message.
            ErrorMessage = "This feature is not available on your family's current plan. Ask your parent to upgrade.";
        }
        catch (Exception ex)
        {
            ErrorMessage = ex.Message;
        }
        finally
        {
            IsLoading = false;
        }
    }

    public void OnNavigatedFrom()
    {
    }

    /// <summary>
    /// Fetches up to 200 requests and splits them by IsPending. History is then sorted by
    /// RespondedAt, newest first.
    /// </summary>
    private async Task LoadChildRequestsAsync(string childUserId)
    {
        var requests = await _requestMoreTimeService.GetRequestsAsync(childUserId, _familyId, take: 200);
        ChildPendingRequests.Clear();
        ChildHistoryRequests.Clear();

        foreach (var request in requests)
        {
            var item = TimeExtensionRequestItem.FromDTO(request);
            if (item.IsPending)
            {
                ChildPendingRequests.Add(item);
            }
            else
            {
                ChildHistoryRequests.Add(item);
            }
        }

        // ToList materialises the lazy ordering before the collection is cleared; clearing first
        // would leave nothing to sort.
        var sortedHistory = ChildHistoryRequests.OrderByDescending(r => r.RespondedAt).ToList();
        ChildHistoryRequests.Clear();
        foreach (var item in sortedHistory)
        {
            ChildHistoryRequests.Add(item);
        }

        OnPropertyChanged(nameof(HasChildPendingRequests));
        OnPropertyChanged(nameof(HasChildHistoryRequests));
    }

    /// <summary>
    /// Builds a group completely before adding it to Children, so bound views never see it
    /// half-filled.
    /// </summary>
    private async Task LoadChildGroupAsync(string userId, string name)
    {
        var requests = await _requestMoreTimeService.GetRequestsAsync(userId, _familyId, take: 200);
        var group = new TimeExtensionChildGroup { UserId = userId, Name = name };

        // Here the split tests the raw Status string against "Pending". Both queries are lazy and
        // are enumerated once in the loops below.
        var pending = requests.Where(r => r.Status == "Pending")
            .Select(TimeExtensionRequestItem.FromDTO);
        var history = requests.Where(r => r.Status != "Pending")
            .Select(TimeExtensionRequestItem.FromDTO)
            .OrderByDescending(r => r.RespondedAt);

        foreach (var item in pending)
        {
            group.PendingRequests.Add(item);
        }

        foreach (var item in history)
        {
            group.HistoryRequests.Add(item);
        }

        Children.Add(group);
        ApplyChildFilter();
    }

    [RelayCommand]
    private async Task CreateRequest()
    {
        // Only a child user with a loaded family can create a request.
        if (!IsChildMode || string.IsNullOrEmpty(_familyId))
        {
            return;
        }
        // Zero or negative minutes are rejected with a message; this code sets no upper bound.
        if (RequestedMinutes < 1)
        {
            ErrorMessage = "Please enter at least 1 minute.";
            return;
        }

        IsLoading = true;
        ErrorMessage = null;

        try
        {
            var childUserId = _currentUserService.GetFamilyMemberUserId();
            // A blank or whitespace reason is sent as null.
            var dto = new CreateTimeExtensionRequestDTO
            {
                FamilyId = _familyId,
                LimitType = SelectedLimitType,
                RequestedMinutes = RequestedMinutes,
                Reason = string.IsNullOrWhiteSpace(RequestReason) ? null : RequestReason
            };
            await _requestMoreTimeService.CreateAsync(childUserId, dto);
            // The inputs are reset only after CreateAsync succeeds, so a failed request keeps them
            // for a retry. The reload then shows the new pending item.
            RequestedMinutes = 0;
            RequestReason = null;
            await LoadChildRequestsAsync(childUserId);
        }
        catch (Exception ex)
        {
            ErrorMessage = ex.Message;
        }
        finally
        {
            IsLoading = false;
        }
    }

    [RelayCommand]
    private async Task ApproveRequest((TimeExtensionRequestItem Item, int? ApprovedMinutes) parameter)
    {
        var item = parameter.Item;
        var approvedMinutes = parameter.ApprovedMinutes;
        if (IsChildMode || item == null || string.IsNullOrEmpty(_familyId))
        {
            return;
        }

        IsLoading = true;
        ErrorMessage = null;

        try
        {
            var dto = approvedMinutes.HasValue
                ? new ApproveTimeExtensionRequestDTO { ApprovedMinutes = approvedMinutes.Value }
                : null;
            await _requestMoreTimeService.ApproveAsync(item.ChildUserId, item.RequestId, dto);
            // Reloads every group from the server instead of moving the single item.
            await RefreshParentRequestsAsync();
        }
        catch (Exception ex)
        {
            ErrorMessage = ex.Message;
        }
        finally
        {
            IsLoading = false;
        }
    }

    [RelayCommand]
    private async Task DenyRequest((TimeExtensionRequestItem Item, string? Reason) parameter)
    {
        var item = parameter.Item;
        var reason = parameter.Reason;
        if (IsChildMode || item == null || string.IsNullOrEmpty(_familyId))
        {
            return;
        }

        IsLoading = true;
        ErrorMessage = null;

        try
        {
            // A blank reason sends a null DTO.
            var dto = string.IsNullOrWhiteSpace(reason)
                ? null
                : new DenyTimeExtensionRequestDTO { Reason = reason };
            await _requestMoreTimeService.DenyAsync(item.ChildUserId, item.RequestId, dto);
            await RefreshParentRequestsAsync();
        }
        catch (Exception ex)
        {
            ErrorMessage = ex.Message;
        }
        finally
        {
            IsLoading = false;
        }
    }

    /// <summary>
    /// Refills each existing group in place, so the group objects, including SelectedChild, stay
    /// the same instances. The service is called once per child, in sequence.
    /// </summary>
    private async Task RefreshParentRequestsAsync()
    {
        foreach (var child in Children)
        {
            var requests = await _requestMoreTimeService.GetRequestsAsync(child.UserId, _familyId, take: 200);
            child.PendingRequests.Clear();
            child.HistoryRequests.Clear();

            foreach (var request in requests)
            {
                var item = TimeExtensionRequestItem.FromDTO(request);
                if (item.IsPending)
                {
                    child.PendingRequests.Add(item);
                }
                else
                {
                    child.HistoryRequests.Add(item);
                }
            }

            var sortedHistory = child.HistoryRequests.OrderByDescending(r => r.RespondedAt).ToList();
            child.HistoryRequests.Clear();
            foreach (var item in sortedHistory)
            {
                child.HistoryRequests.Add(item);
            }
        }

        ApplyChildFilter();
    }

    public void Dispose()
    {
        // Removes the message registration made in the constructor.
        WeakReferenceMessenger.Default.UnregisterAll(this);
    }

    private void EnqueueOnUiThread(DispatcherQueueHandler action)
    {
        // The action is dropped silently when no queue resolves, or when enqueueing fails off the
        // owning thread.
        var queue = ResolveDispatcherQueue();
        if (queue != null && queue.TryEnqueue(action))
        {
            return;
        }

        // TryEnqueue can return false on WinUI during shutdown or when the queue is being torn
        // down; never treat that as success, but on the owning thread fall through and run inline.
        if (queue?.HasThreadAccess == true)
        {
            action();
        }
    }

    /// <summary>
    /// Prefers the queue captured at construction. Otherwise it uses the main window's queue, and
    /// returns null if reading that queue throws.
    /// </summary>
    private DispatcherQueue? ResolveDispatcherQueue()
    {
        if (_dispatcherQueue != null)
        {
            return _dispatcherQueue;
        }

        try
        {
            return App.MainWindow?.DispatcherQueue;
        }
        catch
        {
            return null;
        }
    }

    private static DispatcherQueue? TryGetDispatcherQueue()
    {
        try
        {
            // Returns null on a thread that has no dispatcher queue, and the catch turns a thrown
            // failure into null as well.
            return DispatcherQueue.GetForCurrentThread();
        }
        catch
        {
            return null;
        }
    }
}
