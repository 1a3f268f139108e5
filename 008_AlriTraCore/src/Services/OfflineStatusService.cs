/*
 * Tracks whether the app is offline and a cached count of queued offline entries, and raises an
 * event when either one changes. It subscribes to the connectivity monitor in the constructor and
 * unsubscribes in Dispose. The cached count changes only through RefreshPendingCount, which also
 * runs after each connectivity notification.
 */
using ApplicationInsights.Core.Interfaces;
using AlriTra.Core.Contracts.Services;

namespace AlriTra.Core.Services;

public class OfflineStatusService : IOfflineStatusService, IDisposable
{
    private readonly IConnectivityMonitor _connectivityMonitor;
    private readonly IOfflineQueueStore _queueStore;
    private readonly ILoggerService _logger;

    private readonly object _lock = new();
    private bool _isOffline;
    /// <summary>
    /// This cached queue size lags the store until RefreshPendingCount is called.
    /// </summary>
    private int _lastKnownCount;
    private bool _disposed;

    public OfflineStatusService(
        IConnectivityMonitor connectivityMonitor,
        IOfflineQueueStore queueStore,
        ILoggerService logger)
    {
        _connectivityMonitor = connectivityMonitor ?? throw new ArgumentNullException(nameof(connectivityMonitor));
        _queueStore = queueStore ?? throw new ArgumentNullException(nameof(queueStore));
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));

        _isOffline = !_connectivityMonitor.IsOnline;
        _lastKnownCount = _queueStore.Count;

        _connectivityMonitor.ConnectivityChanged += OnConnectivityChanged;
    }

    public bool IsOffline
    {
        get
        {
            lock (_lock)
            {
                return _isOffline;
            }
        }
    }

    public int PendingQueueCount
    {
        get
        {
            lock (_lock)
            {
                return _lastKnownCount;
            }
        }
    }

    public event Action? OfflineStatusChanged;

    public event Action? PendingCountChanged;

    /// <summary>
    /// Compares and stores the count under the lock, then logs and raises the event after releasing
    /// it, so handlers never run while the lock is held. A cached 3 with a store count of 5 logs 5
    /// and raises PendingCountChanged, and a repeat of 5 raises nothing.
    /// </summary>
    public void RefreshPendingCount()
    {
        bool changed;
        int newCount;

        lock (_lock)
        {
            newCount = _queueStore.Count;
            changed = newCount != _lastKnownCount;
            _lastKnownCount = newCount;
        }

        if (changed)
        {
            _logger.LogEvent("OfflineStatusService_PendingCountChanged", new Dictionary<string, string>
            {
                { "PendingCount", newCount.ToString() }
            });
            PendingCountChanged?.Invoke();
        }
    }

    /// <summary>
    /// A second call returns early, so only the first call detaches the handler.
    /// </summary>
    public void Dispose()
    {
        lock (_lock)
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;
        }

        _connectivityMonitor.ConnectivityChanged -= OnConnectivityChanged;
    }

    /// <summary>
    /// OfflineStatusChanged fires only when the flag actually flips, so a repeated online
    /// notification stays silent, although the count is still refreshed.
    /// </summary>
    private void OnConnectivityChanged(bool isOnline)
    {
        bool changed;

        lock (_lock)
        {
            var newIsOffline = !isOnline;
            changed = newIsOffline != _isOffline;
            _isOffline = newIsOffline;
        }

        if (changed)
        {
            _logger.LogEvent("OfflineStatusService_StatusChanged", new Dictionary<string, string>
            {
                { "IsOffline", (!isOnline).ToString() }
            });
            OfflineStatusChanged?.Invoke();
        }

        // Always refresh pending count when connectivity changes, as items may have been synced/cleared.
        RefreshPendingCount();
    }
}
