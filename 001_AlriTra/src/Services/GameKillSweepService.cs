using System.Diagnostics;
using AlriTra.Contracts.Services;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Contracts.Services.Game_Lunchers;
using AlriTra.Core.Models.Usage;
using AlriTra.Core.Services.Enforcement;
using ApplicationInsights.Core.Interfaces;

namespace AlriTra.Services;

/// <summary>
/// While games are blocked, by a game limit under forced enforcement or by a forced break, sweeps
/// the running processes on a timer and closes those that GameKillSweepEngine picks as games.
/// </summary>
public sealed class GameKillSweepService : IGameKillSweepService
{
    private static readonly TimeSpan SweepInterval = TimeSpan.FromSeconds(10);
    private const string LimitBlockedMessage = "Game time limit has been reached.";
    private const string BreakBlockedMessage = "Break time has started. Your game will be closed.";

    private readonly IApplicationService _applicationService;
    private readonly IActiveWindowTrackingService _activeWindowTrackingService;
    private readonly IAppClassificationService _appClassificationService;
    private readonly IGameLauncherService _gameLauncherService;
    private readonly IProcessExecutablePathResolver _processExecutablePathResolver;
    private readonly ILoggerService _logger;
    private readonly object _sync = new();
    private bool _isLimitBlocked;
    private bool _isBreakBlocked;
    private Timer? _sweepTimer;
    private bool _disposed;

    public GameKillSweepService(
        IApplicationService applicationService,
        IActiveWindowTrackingService activeWindowTrackingService,
        IAppClassificationService appClassificationService,
        IGameLauncherService gameLauncherService,
        IProcessExecutablePathResolver processExecutablePathResolver,
        ILoggerService logger)
    {
        _applicationService = applicationService;
        _activeWindowTrackingService = activeWindowTrackingService;
        _appClassificationService = appClassificationService;
        _gameLauncherService = gameLauncherService;
        _processExecutablePathResolver = processExecutablePathResolver;
        _logger = logger;
        // A tracked game brought to the front while blocked is closed at once, not at the next tick.
        _activeWindowTrackingService.TrackedGameForegrounded += RunSweepNow;
    }

    /// <summary>
    /// A limit blocks games only under forced enforcement; in warning mode the child is only warned.
    /// </summary>
    public void SetBlocked(bool isBlocked, bool isForceEnforcement)
    {
        lock (_sync)
        {
            _isLimitBlocked = isBlocked && isForceEnforcement;
            UpdateSweepTimer();
        }
    }

    public void SetBreakBlocked(bool isBlocked)
    {
        lock (_sync)
        {
            _isBreakBlocked = isBlocked;
            UpdateSweepTimer();
        }
    }

    /// <summary>
    /// The timer runs only while either block is set; its first sweep is immediate.
    /// </summary>
    private void UpdateSweepTimer()
    {
        if (_disposed)
        {
            return;
        }

        if (_isLimitBlocked || _isBreakBlocked)
        {
            _sweepTimer ??= new Timer(_ => RunSweepNow(), null, TimeSpan.Zero, SweepInterval);
            return;
        }

        _sweepTimer?.Dispose();
        _sweepTimer = null;
    }

    /// <summary>
    /// Does nothing unless games are blocked.
    /// </summary>
    public void RunSweepNow()
    {
        bool isLimitBlocked;
        lock (_sync)
        {
            if (_disposed || (!_isLimitBlocked && !_isBreakBlocked))
            {
                return;
            }

            isLimitBlocked = _isLimitBlocked;
        }

        try
        {
            var processIds = GameKillSweepEngine.SelectProcessIdsToKill(
                GetRunningProcesses(),
                _gameLauncherService.GetInstalledGamesPaths(),
                GetTrackedExecutablePaths(),
                _appClassificationService.Classify);
            if (processIds.Count == 0)
            {
                return;
            }

            _applicationService.KillGameProcesses(
                processIds,
                ActivityType.GAME_SHUTDOWN_OUT_OF_TIME_LIMIT,
                isLimitBlocked ? LimitBlockedMessage : BreakBlockedMessage);
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
        }
    }

    private List<RunningProcessSnapshot> GetRunningProcesses()
    {
        var processes = new List<RunningProcessSnapshot>();
        foreach (var process in Process.GetProcesses())
        {
            using (process)
            {
                processes.Add(new RunningProcessSnapshot(
                    process.Id,
                    process.ProcessName,
                    _processExecutablePathResolver.TryGetExecutablePath((uint)process.Id)));
            }
        }

        return processes;
    }

    /// <summary>
    /// Executables of the apps the active-window tracker counted as tracked games today.
    /// </summary>
    private HashSet<string> GetTrackedExecutablePaths() =>
        _activeWindowTrackingService.GetAppDurations().Values
            .Where(detail => detail is { IsTracked: true } && !string.IsNullOrWhiteSpace(detail.ProcessPath))
            .Select(detail => detail.ProcessPath)
            .ToHashSet(StringComparer.OrdinalIgnoreCase);

    public void Dispose()
    {
        lock (_sync)
        {
            _disposed = true;
            _sweepTimer?.Dispose();
            _sweepTimer = null;
        }

        _activeWindowTrackingService.TrackedGameForegrounded -= RunSweepNow;
    }
}
