/*
 * Handles family-member role changes and removals, reacts to active-family switches and session
 * clears, and reconciles family membership after an overview load fails. Every member change calls
 * the family service first and only then updates the local card list, the `_children` list and the
 * `Children` selector, so a failed call leaves local state untouched. The asynchronous paths
 * compare the `loadVersion` they captured with `_navigationLoadVersion` after each await, so
 * results from a superseded navigation are dropped. Work that touches view state is sent to the UI
 * dispatcher, and runs inline when no dispatcher can be found.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using AlriTra.Contracts.ViewModels;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Exceptions;
using AlriTra.Core.Helpers;
using AlriTra.Core.Models.Family;
using AlriTra.Core.Services.DTO.V2.Family;
using AlriTra.Core.Services.DTO.V2.Usage;
using AlriTra.Helpers;
using AlriTra.Models;
using AlriTra.Services;
using Microsoft.Extensions.Logging;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;

namespace AlriTra.ViewModels;

public partial class OverviewViewModel : ChartSeriesBaseModel, INavigationAware, IDisposable
{
    /// <summary>
    /// The service call runs before any local change, so an exception leaves every list as it was;
    /// the failure is only logged, not rethrown.
    /// </summary>
    [RelayCommand]
    private async Task ChangeMemberRole((FamilyMember Member, FamilyRole NewRole) parameters)
    {
        var (member, newRole) = parameters;
        if (member == null || _currentFamilyData == null)
        {
            return;
        }

        try
        {
            await _familyServiceV2.UpdateMemberRoleAsync(
                _currentFamilyId,
                member.UserId,
                new UpdateMemberRoleDTO { NewRole = newRole.ToString() });

            member.Role = newRole;

            // Any role other than Child takes the member out of the card list, `_children` and the
            // selector; if that member was selected, selection moves to the first remaining child,
            // or to null when none remain.
            if (newRole != FamilyRole.Child)
            {
                var parentCard = FamilyMemberCards.FirstOrDefault(c => c.UserId == member.UserId);
                if (parentCard != null)
                {
                    FamilyMemberCards.Remove(parentCard);
                    HasFamilyMembers = FamilyMemberCards.Count > 0;
                }

                _children.RemoveAll(c => c.UserId == member.UserId);
                var selectorItem = Children.FirstOrDefault(c => c.UserId == member.UserId);
                if (selectorItem != null)
                {
                    Children.Remove(selectorItem);
                    if (SelectedChild?.UserId == member.UserId)
                    {
                        SelectedChild = Children.FirstOrDefault();
                    }
                }
            }
            else
            {
                // For Child, an existing card is found by index and updated in place. It is then
                // removed and reinserted at the same index so the collection raises change
                // notifications for that slot; if no card exists, nothing is added.
                var existingIndex = -1;
                for (var i = 0; i < FamilyMemberCards.Count; i++)
                {
                    if (FamilyMemberCards[i].UserId == member.UserId)
                    {
                        existingIndex = i;
                        break;
                    }
                }

                if (existingIndex >= 0)
                {
                    var existingCard = FamilyMemberCards[existingIndex];
                    existingCard.Role = newRole.GetDescription();
                    existingCard.Member = member;
                    FamilyMemberCards.RemoveAt(existingIndex);
                    FamilyMemberCards.Insert(existingIndex, existingCard);
                }
            }
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to change role for member {UserId}", member.UserId);
        }
    }

    /// <summary>
    /// Removal mirrors the non-child branch of a role change: the service call comes first, then
    /// the card, `_children` entry and selector item are dropped and selection falls back to the
    /// first remaining child.
    /// </summary>
    [RelayCommand]
    private async Task RemoveMember(FamilyMember member)
    {
        if (member == null || _currentFamilyData == null)
        {
            return;
        }

        try
        {
            await _familyServiceV2.RemoveMemberAsync(_currentFamilyId, member.UserId);

            var cardItem = FamilyMemberCards.FirstOrDefault(c => c.UserId == member.UserId);
            if (cardItem != null)
            {
                FamilyMemberCards.Remove(cardItem);
                HasFamilyMembers = FamilyMemberCards.Count > 0;
            }

            _children.RemoveAll(c => c.UserId == member.UserId);
            var selectorItem = Children.FirstOrDefault(c => c.UserId == member.UserId);
            if (selectorItem != null)
            {
                Children.Remove(selectorItem);
                if (SelectedChild?.UserId == member.UserId)
                {
                    SelectedChild = Children.FirstOrDefault();
                }
            }
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to remove member {UserId}", member.UserId);
        }
    }

    /// <summary>
    /// Cancellation and snapshot invalidation run right away on the calling thread so an in-flight
    /// load stops at once. The per-child caches are cleared on the UI thread, and a reload through
    /// `OnNavigatedTo(null)` happens only while `_isPageSelected` is nonzero.
    /// </summary>
    private void OnActiveFamilyChanged()
    {
        _overviewLoadCancellation?.Cancel();
        _overviewSnapshotCoordinator?.InvalidateAll();
        _retention.MarkContextRefreshPending();

        EnqueueOnUiThread(() =>
        {
            _lastKnownTodayGameUsageMinutesByChild.Clear();
            _lastKnownWeeklyPointsByChild.Clear();
            _latestChildUsageSnapshotsByChild.Clear();
            _lastKnownPendingQuestCountsByChild.Clear();
            _sessionsSyncedForCurrentLoad = false;
            _hasRenderedContent = false;
            _retention.Reset();

            if (Volatile.Read(ref _isPageSelected) == 0)
            {
                return;
            }

            OnNavigatedTo(null);
        });
    }

    /// <summary>
    /// The load version is checked right after the fetch, so a newer navigation wins. A null family
    /// or an Id that is not a Guid leads to the no-family state, and so does a 404 if the load is
    /// still current. Any other error is logged and the existing state is kept.
    /// </summary>
    private async Task TryReconcileFamilyMembershipAfterOverviewFailureAsync(int loadVersion, bool keepExistingContent)
    {
        try
        {
            GetFamilyDTO? family;
            try
            {
                family = await _familyServiceV2.GetFamilyAsync();
                if (loadVersion != Volatile.Read(ref _navigationLoadVersion))
                {
                    return;
                }

                if (family == null || !Guid.TryParse(family.Id, out _))
                {
                    ApplyNoFamilyState();
                    return;
                }

                HasFamily = true;
                // With existing content kept, only the title is refreshed, and only while it is
                // blank or still the literal placeholder "Overview"; otherwise the stored family
                // id, data, title and date are replaced.
                if (keepExistingContent)
                {
                    if (string.IsNullOrWhiteSpace(FamilyName) || string.Equals(FamilyName, "Overview", StringComparison.Ordinal))
                    {
                        FamilyName = FamilyDisplayNames.FormatFamilyTitle(family.FamilyName);
                    }
                }
                else
                {
                    var familyData = family.ToFamilyData();
                    _currentFamilyId = familyData.Id.ToString();
                    _currentFamilyData = familyData;
                    FamilyName = FamilyDisplayNames.FormatFamilyTitle(familyData.FamilyName);
                    CurrentDate = FormatDisplayDate(DateTime.Now);
                }

                return;
            }
            catch (RequestException ex) when (ex.HttpStatusCode == HttpStatusCode.NotFound)
            {
                if (loadVersion == Volatile.Read(ref _navigationLoadVersion))
                {
                    ApplyNoFamilyState();
                }
                return;
            }
            catch (Exception reconcileEx)
            {
                _logger.LogWarning(reconcileEx, "Failed to reconcile family membership after overview load declined.");
                return;
            }
        }
        finally
        {
            // The loading flags are cleared only for the current load, so a stale call cannot hide
            // the spinner of a newer one.
            if (loadVersion == Volatile.Read(ref _navigationLoadVersion))
            {
                IsLoading = false;
                IsRefreshing = false;
            }
        }
    }

    /// <summary>
    /// Cancellation happens on the calling thread, while the no-family state is applied on the UI
    /// thread.
    /// </summary>
    private void OnSessionCleared()
    {
        _overviewLoadCancellation?.Cancel();
        _overviewSnapshotCoordinator?.InvalidateAll();
        EnqueueOnUiThread(ApplyNoFamilyState);
    }

    /// <summary>
    /// `Interlocked.Exchange` takes the token source exactly once, so a second `Dispose` call sees
    /// null and does not cancel or dispose it again.
    /// </summary>
    public void Dispose()
    {
        var cancellation = Interlocked.Exchange(ref _overviewLoadCancellation, null);
        cancellation?.Cancel();
        cancellation?.Dispose();

        _currentUserService.InfoCleared -= OnSessionCleared;
        _currentUserService.ActiveFamilyChanged -= OnActiveFamilyChanged;
        WeakReferenceMessenger.Default.UnregisterAll(this);
    }

    /// <summary>
    /// Fire-and-forget: if there is no queue or `TryEnqueue` returns false, the action runs
    /// synchronously on the current thread.
    /// </summary>
    private void EnqueueOnUiThread(DispatcherQueueHandler action)
    {
        DispatcherQueue? dispatcherQueue = ResolveDispatcherQueue();
        if (dispatcherQueue != null && dispatcherQueue.TryEnqueue(action))
        {
            return;
        }

        action();
    }

    /// <summary>
    /// Without a dispatcher, or when already on the UI thread, the action runs inline and a
    /// completed task is returned. Otherwise the task finishes once the queued action has run, and
    /// the action's exceptions surface through the task.
    /// </summary>
    private Task RunOnUiThreadAsync(Action action)
    {
        var dispatcherQueue = ResolveDispatcherQueue();
        if (dispatcherQueue == null || dispatcherQueue.HasThreadAccess == true)
        {
            action();
            return Task.CompletedTask;
        }

        // RunContinuationsAsynchronously keeps awaiting code from resuming inline inside the
        // dispatcher callback.
        var tcs = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        var queued = dispatcherQueue.TryEnqueue(() =>
        {
            try
            {
                action();
                tcs.TrySetResult();
            }
            catch (Exception ex)
            {
                tcs.TrySetException(ex);
            }
        });

        // If enqueuing fails, the action runs on the calling thread, and an exception from it is
        // thrown from this method directly instead of through the task.
        if (!queued)
        {
            action();
            tcs.TrySetResult();
        }

        return tcs.Task;
    }

    /// <summary>
    /// The captured `_dispatcherQueue` is preferred; otherwise the main window's queue is used, and
    /// any exception while reading it yields null, which makes callers run their work inline.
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

    /// <summary>
    /// Returns null when the current thread has no dispatcher queue or when the lookup throws.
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

    /// <summary>
    /// The pattern gives the full weekday, the full month name, the day without a leading zero and
    /// a four-digit year, using `DisplayCulture` rather than the thread culture.
    /// </summary>
    private static string FormatDisplayDate(DateTime date)
    {
        return date.ToString("dddd, MMMM d, yyyy", DisplayCulture);
    }

    /// <summary>
    /// The CommunityToolkit generator turns each of these fields into a public property that raises
    /// change notifications.
    /// </summary>
    [ObservableProperty]
    private bool _isLoading;

    [ObservableProperty]
    private bool _isRefreshing;

    [ObservableProperty]
    private bool _hasError;

    [ObservableProperty]
    private string? _errorMessage;

    [ObservableProperty]
    private string? _pendingRequestsError;

    [ObservableProperty]
    private string? _weeklyUsageError;

    /// <summary>
    /// Changing this also notifies `ShowNoChildrenState` and `ShowChildSelectorSkeleton`, whose
    /// values depend on it.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShowNoChildrenState))]
    [NotifyPropertyChangedFor(nameof(ShowChildSelectorSkeleton))]
    private bool _isFamilyMembersLoading;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShowSelectedChildNoRequests))]
    private bool _isPendingRequestsLoading;

    [ObservableProperty]
    private bool _isWeeklyUsageLoading;

    [ObservableProperty]
    private bool _hasPendingRequests;

    [ObservableProperty]
    private int _pendingRequestCount;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShowNoChildrenState))]
    [NotifyPropertyChangedFor(nameof(ShowChildSelectorSkeleton))]
    private bool _hasFamilyMembers;

    /// <summary>
    /// Starts as true; reconciliation sets it to true again once it has found a family.
    /// </summary>
    [ObservableProperty]
    private bool _hasFamily = true;

    [ObservableProperty]
    private FamilyMember? _selectedChild;

    /// <summary>
    /// Changes to either this field or `_hasCurrentActivity` also notify
    /// `ShowCurrentActivityEmpty`.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShowCurrentActivityEmpty))]
    private bool _showCurrentActivityCard;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShowCurrentActivityEmpty))]
    private bool _hasCurrentActivity;
}
