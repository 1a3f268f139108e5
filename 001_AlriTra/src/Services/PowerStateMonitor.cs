/*
 * Tracks system suspend and resume through SystemEvents.PowerModeChanged, re-raising them as
 * Suspending and Resumed. It records the resume time so callers can ask whether they are within a
 * grace window after wake, 60 seconds by default. Start and Stop attach and detach the handler,
 * and Dispose detaches it and makes any later Start throw. One lock guards the flags and the
 * resume time.
 */
using ApplicationInsights.Core.Interfaces;
using AlriTra.Core.Contracts.Services;
using Microsoft.Win32;

namespace AlriTra.Services;

public sealed class PowerStateMonitor : IPowerStateMonitor, IDisposable
{
    private static readonly TimeSpan DefaultGraceDuration = TimeSpan.FromSeconds(60);

    private readonly ILoggerService _logger;
    private readonly TimeSpan _graceDuration;
    private readonly object _lock = new();
    /// <summary>
    /// MinValue means no resume has been seen yet, so the grace check stays false until the first
    /// resume.
    /// </summary>
    private DateTime _resumeAtUtc = DateTime.MinValue;
    private bool _started;
    private bool _disposed;

    public PowerStateMonitor(ILoggerService logger)
        : this(logger, DefaultGraceDuration)
    {
    }

    /// <summary>
    /// Lets the grace length be chosen; zero makes the grace period never active.
    /// </summary>
    internal PowerStateMonitor(ILoggerService logger, TimeSpan graceDuration)
    {
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        _graceDuration = graceDuration;
    }

    public event Action? Suspending;
    public event Action? Resumed;

    public bool IsInPostResumeGracePeriod
    {
        get
        {
            lock (_lock)
            {
                if (_resumeAtUtc == DateTime.MinValue) return false;
                // For example, with a resume at 10:00:00 and 60 seconds of grace, this is true
                // until just before 10:01:00.
                return (DateTime.UtcNow - _resumeAtUtc) < _graceDuration;
            }
        }
    }

    public void Start()
    {
        lock (_lock)
        {
            ObjectDisposedException.ThrowIf(_disposed, this);
            if (_started) return;
            SystemEvents.PowerModeChanged += OnPowerModeChanged;
            _started = true;
        }
        _logger.LogEvent("PowerStateMonitor_Started");
    }

    public void Stop()
    {
        lock (_lock)
        {
            if (!_started) return;
            SystemEvents.PowerModeChanged -= OnPowerModeChanged;
            _started = false;
        }
        _logger.LogEvent("PowerStateMonitor_Stopped");
    }

    public void Dispose()
    {
        lock (_lock)
        {
            if (_disposed) return;
            if (_started)
            {
                SystemEvents.PowerModeChanged -= OnPowerModeChanged;
                _started = false;
            }
            _disposed = true;
        }
    }

    /// <summary>
    /// The timestamp is set before Resumed is raised, so handlers already see the grace period as
    /// active. Subscriber exceptions are logged, not rethrown, and other modes such as StatusChange
    /// are ignored.
    /// </summary>
    private void OnPowerModeChanged(object? sender, PowerModeChangedEventArgs e)
    {
        try
        {
            switch (e.Mode)
            {
                case PowerModes.Resume:
                    lock (_lock) { _resumeAtUtc = DateTime.UtcNow; }
                    _logger.LogEvent("PowerStateMonitor_Resumed", new Dictionary<string, string>
                    {
                        ["GraceSeconds"] = _graceDuration.TotalSeconds.ToString("F0")
                    });
                    Resumed?.Invoke();
                    break;
                case PowerModes.Suspend:
                    _logger.LogEvent("PowerStateMonitor_Suspending");
                    Suspending?.Invoke();
                    break;
            }
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
        }
    }
}
