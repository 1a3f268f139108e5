using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;

using AlriTra.Contracts.Services;
using ApplicationInsights.Core.Interfaces;
using AlriTra.Services.DTO.Notifications;

namespace AlriTra.Services;

/// <summary>
/// Polls the notification API every 60 seconds and raises events when the list is refreshed or the
/// unread count changes.
/// </summary>
public class NotificationBadgeService : INotificationBadgeService, IDisposable, IAsyncDisposable
{
    // Interval for polling notification count from API
    private static readonly TimeSpan PollingInterval = TimeSpan.FromSeconds(60);
    private static readonly TimeSpan DisposeTaskWaitTimeout = TimeSpan.FromSeconds(5);

    /*
        Synchronization flow overview:

        1. Foreground caller (Start/Stop/Dispose) -> _pollingLock -> cts/timer/task reference updates
        2. Polling loop task -> refresh -> RefreshUnreadCountAsync -> API call (outside _pollingLock)
        3. Stop/Dispose must cancel and null the references under _pollingLock before waiting for the old task

        Important detail: leaving _isPolling true when _cts/_timer/_pollingTask are already null
        can permanently disable polling and force a new service instance later.
        */
    /// <summary>
    /// Guards shared lifecycle state for polling/disposal.
    /// This lock should only protect short synchronous sections that read or swap the polling state.
    /// Long-running work such as API calls or task awaiting stays outside this lock.
    /// </summary>
    private readonly SemaphoreSlim _pollingLock = new(1, 1);

    /// <summary>
    /// Serializes unread-count refresh attempts so one background poll cannot race itself.
    /// TryWait is used so overlapping refreshes can be skipped instead of queued indefinitely.
    /// </summary>
    private readonly SemaphoreSlim _refreshLock = new(1, 1);

    /// <summary>
    /// Zero means live; set to 1 exactly once by Interlocked.Exchange in either dispose path.
    /// </summary>
    private int _disposedState;

    private readonly INotificationApiClient _apiClient;
    private readonly ILoggerService _logger;

    private int _unreadCount;
    public int UnreadCount => _unreadCount;

    public event Action<int>? UnreadCountChanged;
    public event Action<IReadOnlyList<ApiNotification>>? NotificationsRefreshed;

    // Runtime state owned by the service.
    // These fields are only in a valid pairing state while _pollingLock is held.
    private PeriodicTimer? _timer;
    private CancellationTokenSource? _cts;
    private Task? _pollingTask;
    private bool _isPolling;

    private bool IsDisposed => Volatile.Read(ref _disposedState) != 0;

    public NotificationBadgeService(
        INotificationApiClient apiClient,
        ILoggerService logger)
    {
        _apiClient = apiClient;
        _logger = logger;
    }

    /// <summary>
    /// Refresh unread count from API
    /// </summary>
    public Task RefreshUnreadCountAsync()
        => RefreshUnreadCountAsync(CancellationToken.None);

    public async Task RefreshUnreadCountAsync(CancellationToken cancellationToken)
    {
        if (IsDisposed || cancellationToken.IsCancellationRequested)
        {
            return;
        }

        // A zero timeout skips this refresh when another is running, so overlapping polls are
        // dropped, not queued.
        if (!_refreshLock.Wait(0))
        {
            return;
        }

        try
        {
            var notifications = await _apiClient.GetNotificationsAsync(cancellationToken).ConfigureAwait(false);
            if (cancellationToken.IsCancellationRequested)
            {
                return;
            }

            var items = notifications ?? new List<ApiNotification>();
            // Unread is every notification whose IsRead is false, e.g. three items with one read
            // give 2.
            var unread = items.Count(n => !n.IsRead);

            if (!cancellationToken.IsCancellationRequested)
            {
                // The event fires on the thread that completed the API call, not necessarily the
                // UI thread, because of ConfigureAwait(false).
                NotificationsRefreshed?.Invoke(items);
            }

            // The count changes only here under _refreshLock, so the change event fires once per
            // distinct value.
            if (unread != _unreadCount)
            {
                _unreadCount = unread;

                if (!cancellationToken.IsCancellationRequested)
                {
                    UnreadCountChanged?.Invoke(_unreadCount);
                }
            }
        }
        catch (OperationCanceledException)
        {
            return;
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
        }
        finally
        {
            // Released only on paths that acquired it; the early returns above never enter this
            // try.
            _refreshLock.Release();
        }
    }

    /// <summary>
    /// Start periodic polling for new notifications.
    ///
    /// Polling uses PeriodicTimer and a background execution loop.
    /// A new CancellationTokenSource is created for each session
    /// so that the polling task can be safely canceled when the
    /// service is stopped or disposed.
    ///
    /// The timer instance is passed explicitly to the polling loop
    /// to avoid race conditions with DisposeAsync, where the
    /// shared timer reference may be cleared while the loop is running.
    /// </summary>
    public void StartPolling()
    {
        if (IsDisposed)
        {
            return;
        }

        // All polling fields and _isPolling are assigned under the lock, which is then released immediately.
        // The important part is that StartPolling never publishes a half-initialized state.
        _pollingLock.Wait();
        CancellationToken token;
        try
        {
            // Rechecked under the lock because Dispose may have run between the first check and
            // acquiring it.
            if (IsDisposed || _isPolling)
            {
                return;
            }

            _cts = new CancellationTokenSource();
            _timer = new PeriodicTimer(PollingInterval);
            _isPolling = true;
            token = _cts.Token;
            // The loop gets the timer and token directly, so clearing the fields later cannot
            // affect a running session.
            _pollingTask = RunPollingLoopAsync(_timer, token);
        }
        finally
        {
            _pollingLock.Release();
        }

        // Perform the first refresh only after the polling loop has been published.
        // StopPolling/Dispose running immediately after StartPolling returns will observe
        // a fully initialized session and cancel RunPollingLoopAsync through the lock.
        _ = RefreshUnreadCountAsync(token);
    }

    /// <summary>
    /// Stop periodic polling for new notifications.
    ///
    /// This method is synchronous so foreground page lifecycle code does not block on
    /// async work. The actual timer/task cancellation and disposal still happen under
    /// <see cref="_pollingLock"/> to avoid races with StartPolling and DisposeAsync.
    /// </summary>
    public void StopPolling()
    {
        // Keep stop/dispose logic centralized in StopPollingCore so all cleanup paths
        // clear fields with the same rules. A future caller that only sets _isPolling=false
        // or only cancels _cts without clearing _timer/_pollingTask would create an
        // inconsistent state that cannot restart polling later.
        if (IsDisposed)
        {
            return;
        }

        _pollingLock.Wait();
        Task? stoppedPollingTask;
        try
        {
            // Cleanup stays inside the lock so StartPolling can never observe partly cleared
            // fields.
            stoppedPollingTask = StopPollingCore();
        }
        finally
        {
            _pollingLock.Release();
        }

        if (stoppedPollingTask is not null)
        {
            // StopPolling does not wait for the loop; this only logs any fault it ends with.
            _ = ObserveStoppedPollingTaskAsync(stoppedPollingTask);
        }
    }

    /// <summary>
    /// Stops the current polling session without disposing the service.
    /// It cancels the loop, disposes the shared timing resources,
    /// and clears all references under the same lock used by
    /// Start/Dispose so a later restart can create a fresh session.
    /// </summary>
    private Task? StopPollingCore()
    {
        if (!_isPolling)
        {
            return null;
        }

        var pollingTask = _pollingTask;

        try
        {
            // Cancel wakes WaitForNextTickAsync, which then throws OperationCanceledException
            // inside the loop.
            _cts?.Cancel();
        }
        catch (ObjectDisposedException)
        {
        }

        _cts?.Dispose();
        _cts = null;
        _timer?.Dispose();
        _timer = null;
        // All four fields are reset together so a later StartPolling passes its _isPolling check.
        _isPolling = false;
        _pollingTask = null;

        return pollingTask;
    }

    /// <summary>
    /// Runs the background polling loop.
    /// The loop uses the provided PeriodicTimer instance and
    /// CancellationToken created for this polling session.
    /// Passing the timer explicitly prevents race conditions with
    /// DisposeAsync, where the shared timer reference may be cleared
    /// while the loop is still running.
    /// </summary>
    private async Task RunPollingLoopAsync(
        PeriodicTimer timer,
        CancellationToken cancellationToken)
    {
        try
        {
            // Returns false once the timer is disposed, which also ends the loop.
            while (await timer.WaitForNextTickAsync(cancellationToken))
            {
                await RefreshUnreadCountAsync(cancellationToken);
            }
        }
        catch (OperationCanceledException)
        {
            // Expected during StopPolling/Dispose.
        }
        catch (Exception ex)
        {
            _logger.LogException(
                new Exception(
                    "Notification badge polling loop encountered an unexpected error.",
                    ex));
        }
    }

    /// <summary>
    /// Awaits the detached polling task after stop/dispose clears shared fields.
    /// This helper exists only to observe task faults and is not an awaiting contract for
    /// <see cref="StopPolling"/>.
    /// </summary>
    private async Task ObserveStoppedPollingTaskAsync(Task taskToObserve)
    {
        try
        {
            await taskToObserve.ConfigureAwait(false);
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
        }
    }

    public void Dispose()
    {
        // Only the first caller of either dispose path proceeds.
        if (Interlocked.Exchange(ref _disposedState, 1) != 0)
        {
            return;
        }

        _pollingLock.Wait();
        Task? stoppedPollingTask;
        try
        {
            stoppedPollingTask = StopPollingCore();
        }
        finally
        {
            _pollingLock.Release();
        }

        if (stoppedPollingTask is not null)
        {
            try
            {
                // Bounded to five seconds so synchronous shutdown cannot hang on a stuck API call;
                // on timeout the lock is disposed while the task may still run.
                stoppedPollingTask.Wait(DisposeTaskWaitTimeout);
            }
            catch (AggregateException ex) when (ex.InnerException is OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
            }
        }

        // Disposed last, after StopPollingCore no longer needs it.
        _pollingLock.Dispose();
    }

    /// <summary>
    /// Asynchronous disposal path for normal service shutdown.
    ///
    /// This method stops the polling loop, cancels the timer cleanly,
    /// and releases all shared resources under the polling lock.
    /// Unlike the synchronous path, this flow waits without a time limit
    /// for the polling task to finish before disposing the polling lock.
    /// </summary>
    public async ValueTask DisposeAsync()
    {
        // Make dispose idempotent so repeated calls do not race into disposing
        // the same semaphore/resources twice.
        if (Interlocked.Exchange(ref _disposedState, 1) != 0)
        {
            return;
        }

        // StopPollingCore still owns the actual cleanup rules. DisposeAsync only changes
        // when we wait for the detached polling task: asynchronous callers may await it,
        // while synchronous Dispose bounds that wait to avoid blocking UI/test shutdown forever.
        await _pollingLock.WaitAsync().ConfigureAwait(false);
        Task? stoppedPollingTask;
        try
        {
            stoppedPollingTask = StopPollingCore();
        }
        finally
        {
            _pollingLock.Release();
        }

        // Wait for the stopped polling loop to finish before disposing the polling lock.
        if (stoppedPollingTask is not null)
        {
            try
            {
                await stoppedPollingTask.ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
            }
        }

        _pollingLock.Dispose();
    }
}
