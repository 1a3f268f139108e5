/*
 * Keeps a pending count loaded through the quest data loader and raises CountChanged on the UI
 * dispatcher whenever the value changes. New chore-submission notifications, committed approval
 * decisions, chore-actioned messages and family switches request a refresh, unless the current
 * user service reports a child. RefreshAsync runs at most one load loop at a time and folds
 * overlapping requests into one extra pass. A version number, bumped by Report, session clearing
 * and family changes, makes a load already in flight drop its result.
 */
using System.Collections.Generic;
using System.Threading;
using CommunityToolkit.Mvvm.Messaging;
using AlriTra.Contracts.Services;
using AlriTra.Core.Contracts.Services;
using AlriTra.Messages;
using AlriTra.Services.DTO.Notifications;
using AlriTra.ViewModels;
namespace AlriTra.Services;
public sealed class QuestInboxCounter : IQuestInboxCounter
{
    private readonly IQuestDataLoader _loader;
    private readonly ICurrentUserService _currentUserService;
    private readonly IUiDispatcher _uiDispatcher;

    private readonly object _lock = new();
    /// <summary>
    /// Ids of chore-submission notifications already seen, so a repeated notification list triggers
    /// a reload only for new ids; cleared only when the session is cleared.
    /// </summary>
    private readonly HashSet<string> _seenSubmissions = new(StringComparer.Ordinal);

    private int _count;
    private int _version;
    private bool _isRunning;
    private bool _runAgain;
    private Task _running = Task.CompletedTask;

    public QuestInboxCounter(
        IQuestDataLoader loader,
        ICurrentUserService currentUserService,
        INotificationBadgeService notificationBadge,
        IApprovalCommitQueue approvalQueue,
        IUiDispatcher uiDispatcher,
        IMessenger? messenger = null)
    {
        _loader = loader;
        _currentUserService = currentUserService;
        _uiDispatcher = uiDispatcher;

        notificationBadge.NotificationsRefreshed += OnNotificationsRefreshed;
        approvalQueue.Committed += OnDecisionCommitted;
        currentUserService.InfoCleared += OnSessionCleared;
        currentUserService.ActiveFamilyChanged += OnActiveFamilyChanged;
        (messenger ?? WeakReferenceMessenger.Default).Register<QuestInboxCounter, ChoreActionedMessage>(this, static (counter, _) => counter.RefreshIfParent());
    }

    public int Count => Volatile.Read(ref _count);
    public event Action<int>? CountChanged;

    public Task RefreshAsync()
    {
        TaskCompletionSource completion;
        lock (_lock)
        {
            // A loop is already running, so flag one more pass and return the running task; that
            // task completes only after the extra pass, so overlapping callers all await the same
            // completion.
            if (_isRunning)
            {
                _runAgain = true;
                return _running;
            }
            _isRunning = true;
            completion = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            _running = completion.Task;
        }
        _ = RunAsync(completion);
        return completion.Task;
    }

    public void Report(int count)
    {
        lock (_lock)
        {
            // Example: a load starts under version 3, and Report(5) makes it 4 and sets the count
            // to 5; the load returns 7 and is dropped because 3 differs from 4, and the flagged
            // pass reloads under version 4.
            _version++;
            if (_isRunning) _runAgain = true;
        }
        Set(count);
    }

    private async Task RunAsync(TaskCompletionSource done)
    {
        try { await RunLoopAsync().ConfigureAwait(false); }
        finally { done.TrySetResult(); }
    }

    private async Task RunLoopAsync()
    {
        while (true)
        {
            int version;
            lock (_lock) { version = _version; _runAgain = false; }

            try
            {
                int count = await _loader.LoadPendingCountAsync().ConfigureAwait(false);
                bool current;
                lock (_lock) { current = version == _version; }
                if (current) Set(count);
            }
            catch { /* Ignored. The pending count keeps the last known value. */ }

            lock (_lock)
            {
                // _runAgain is checked under the same lock RefreshAsync uses, so a request
                // arriving after this check starts a new loop instead of being lost.
                if (!_runAgain) { _isRunning = false; return; }
            }
        }
    }

    private void Set(int count)
    {
        // Exchange returns the previous value, so an unchanged count raises no event; handlers
        // receive Count as read when the dispatched action runs, which may already be newer than
        // this argument.
        if (Interlocked.Exchange(ref _count, count) == count) return;
        _uiDispatcher.Run(() => CountChanged?.Invoke(Count));
    }

    private void RefreshIfParent()
    {
        if (!_currentUserService.IsChild()) RefreshAsync();
    }

    private void OnNotificationsRefreshed(IReadOnlyList<ApiNotification> notifications)
    {
        if (_currentUserService.IsChild()) return;
        bool refresh = false;
        lock (_lock)
        {
            foreach (var notification in notifications)
            {
                if (!NotificationItemViewModel.IsChoreSubmissionNotification(notification)) continue;
                if (_seenSubmissions.Add(notification.Id)) refresh = true;
            }
        }
        if (refresh) RefreshAsync();
    }

    private void OnDecisionCommitted(object? sender, QuestDecisionCommittedEventArgs e) => RefreshIfParent();

    private void OnSessionCleared()
    {
        lock (_lock) { _version++; _seenSubmissions.Clear(); }
        Set(0);
    }

    private void OnActiveFamilyChanged()
    {
        lock (_lock) _version++;
        Set(0);
        RefreshIfParent();
    }
}
