/*
 * Tracks whether internet access is available by polling a network service on a timer and raises
 * ConnectivityChanged when the result flips. The constructor checks the initial state
 * synchronously, so IsOnline is meaningful before Start. Start creates the timer once and Stop
 * disposes it, and either can be called repeatedly. One lock guards the state flag, the timer and
 * the disposed flag, while network checks and event callbacks run outside it.
 */
using ApplicationInsights.Core.Interfaces;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Models;

namespace AlriTra.Core.Services;

public class ConnectivityMonitor : IConnectivityMonitor, IDisposable
{
    private readonly INetworkInformationService _networkService;
    private readonly ILoggerService _logger;
    private readonly TimeSpan _pollInterval;

    private System.Threading.Timer? _timer;
    private bool _isOnline;
    private bool _disposed;
    /// <summary>
    /// This lock guards _isOnline, _timer and _disposed together.
    /// </summary>
    private readonly object _lock = new();

    public bool IsOnline
    {
        get
        {
            lock (_lock)
            {
                return _isOnline;
            }
        }
    }

    public event Action<bool>? ConnectivityChanged;

    public ConnectivityMonitor(
        INetworkInformationService networkService,
        ILoggerService logger,
        ResilienceOptions options)
    {
        _networkService = networkService ?? throw new ArgumentNullException(nameof(networkService));
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        ArgumentNullException.ThrowIfNull(options);
        _pollInterval = options.ConnectivityPollInterval;

        _isOnline = CheckConnectivity();
    }

    public void Start()
    {
        lock (_lock)
        {
            ObjectDisposedException.ThrowIf(_disposed, this);
            // A second Start is a no-op, and a Start after Dispose throws.
            if (_timer is not null) return;

            // The first poll fires one interval after Start, not immediately.
            _timer = new System.Threading.Timer(
                _ => Poll(),
                null,
                _pollInterval,
                _pollInterval);

            _logger.LogEvent("ConnectivityMonitor_Started", new Dictionary<string, string>
            {
                ["PollIntervalSeconds"] = _pollInterval.TotalSeconds.ToString("F0"),
                ["InitialState"] = _isOnline ? "Online" : "Offline"
            });
        }
    }

    public void Stop()
    {
        lock (_lock)
        {
            if (_timer is null) return;
            _timer.Dispose();
            _timer = null;
            _logger.LogEvent("ConnectivityMonitor_Stopped");
        }
    }

    private void Poll()
    {
        // The check runs outside the lock so a slow network call never blocks IsOnline readers.
        // The compare-and-set under the lock then lets exactly one poll record each flip.
        var currentState = CheckConnectivity();
        bool stateChanged;

        lock (_lock)
        {
            stateChanged = currentState != _isOnline;
            if (stateChanged)
                _isOnline = currentState;
        }

        if (stateChanged)
        {
            _logger.LogEvent("ConnectivityMonitor_StateChanged", new Dictionary<string, string>
            {
                ["IsOnline"] = currentState.ToString()
            });
            // Handlers run on the timer's thread-pool thread after the lock is released, so they
            // may read IsOnline or call Stop without deadlocking.
            ConnectivityChanged?.Invoke(currentState);
        }
    }

    /// <summary>
    /// When the network service throws, the error is logged and true is returned, so a failing
    /// check can never move the monitor to offline.
    /// </summary>
    private bool CheckConnectivity()
    {
        try
        {
            return _networkService.IsInternetAvailable();
        }
        catch (Exception ex)
        {
            _logger.LogException(new Exception("ConnectivityMonitor: error checking connectivity", ex));
            return true; // Assume online on failure
        }
    }

    /// <summary>
    /// Repeated calls are harmless, and Stop after Dispose is a no-op because the timer is already
    /// null. A poll that is already running may still raise the event.
    /// </summary>
    public void Dispose()
    {
        lock (_lock)
        {
            if (_disposed) return;
            _disposed = true;

            _timer?.Dispose();
            _timer = null;
        }
    }
}
