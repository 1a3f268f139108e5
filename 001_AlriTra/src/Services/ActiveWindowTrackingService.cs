using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using AlriTra.Contracts.Services;
using AlriTra.Core.Contracts.Classification;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Contracts.Services.Game_Lunchers;
using AlriTra.Core.Services.Classification;
using AlriTra.Core.Services.Enforcement;
using AlriTra.Helpers;
using AlriTra.Models;
using ApplicationInsights.Core.Interfaces;

namespace AlriTra.Services;

/// <summary>
/// Samples the foreground window once a second and adds the time to the app it shows, keyed by
/// window title (the process name when the title is blank). While a tracked game is in front a
/// tracked session is open: its time also counts as the app's tracked (game) time, and when it
/// closes it goes to the session sync as a game-time session.
/// </summary>
public class ActiveWindowTrackingService : IActiveWindowTrackingService
{
    private static readonly TimeSpan SampleInterval = TimeSpan.FromSeconds(1);
    /// <summary>
    /// The durations are written on every change of foreground app, and at least this often while
    /// the same app stays in front.
    /// </summary>
    private static readonly TimeSpan SaveInterval = TimeSpan.FromMinutes(1);

    [DllImport("user32.dll")]
    private static extern IntPtr GetForegroundWindow();

    [DllImport("user32.dll", SetLastError = true)]
    private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);

    [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

    [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    private static extern int GetWindowTextLength(IntPtr hWnd);

    private readonly IAppClassificationService _appClassificationService;
    private readonly IProcessService _processService;
    private readonly IProcessExecutablePathResolver _processExecutablePathResolver;
    private readonly IGameLauncherService _gameLauncherService;
    private readonly ISessionSyncService _sessionSyncService;
    private readonly IUsageStorageService _usageStorageService;
    private readonly ITrustedTimeProvider _trustedTimeProvider;
    private readonly ILoggerService _logger;
    /// <summary>
    /// Guards all tracking state; the timer loop, the callers and the power events meet here.
    /// Events are raised after it is released.
    /// </summary>
    private readonly object _sync = new();
    /// <summary>
    /// Keyed by title and executable; cleared by InvalidateClassificationCache when the game lists
    /// change.
    /// </summary>
    private readonly Dictionary<string, GameClassificationResult> _classificationCache = new(StringComparer.OrdinalIgnoreCase);

    private AppDurations? _appDurations;
    private string _day = string.Empty;
    private string _trackingUserId = string.Empty;
    private CancellationTokenSource? _trackingCts;
    private bool _isStarted;
    /// <summary>
    /// Set by FlushOpenSessionAsync before the machine sleeps, so the sleep is not counted, and
    /// cleared by ResumeAfterSuspendAsync.
    /// </summary>
    private bool _isSuspended;

    private IntPtr _currentWindow;
    private string? _currentTitle;
    private uint? _currentProcessId;
    private string? _currentProcessPath;
    private string _currentApp = string.Empty;
    private string _currentShareableApp = string.Empty;
    private GameClassificationResult? _currentClassification;
    /// <summary>
    /// False for this program's own windows and windows with neither title nor process, whose
    /// time is not counted.
    /// </summary>
    private bool _isCurrentAppCounted;
    private bool _isCurrentAppGame;
    private DateTime _lastSampleUtc;
    private DateTime _lastSaveUtc;
    private DateTime? _openSessionStartUtc;
    private uint? _enforcementProcessId;

    public event Action<string> ActiveWindowChanged;
    public event Action TrackedGameForegrounded;

    public ActiveWindowTrackingService(
        IAppClassificationService appClassificationService,
        IProcessService processService,
        IProcessExecutablePathResolver processExecutablePathResolver,
        IGameLauncherService gameLauncherService,
        ISessionSyncService sessionSyncService,
        IUsageStorageService usageStorageService,
        ITrustedTimeProvider trustedTimeProvider,
        ILoggerService logger)
    {
        _appClassificationService = appClassificationService;
        _processService = processService;
        _processExecutablePathResolver = processExecutablePathResolver;
        _gameLauncherService = gameLauncherService;
        _sessionSyncService = sessionSyncService;
        _usageStorageService = usageStorageService;
        _trustedTimeProvider = trustedTimeProvider;
        _logger = logger;
    }

    /// <summary>
    /// Loads today's durations and takes the first sample; HandleTrackingTimer keeps sampling.
    /// </summary>
    public Task StartAsync(CancellationToken cancellationToken)
    {
        lock (_sync)
        {
            if (_isStarted)
            {
                return Task.CompletedTask;
            }

            _appDurations = new AppDurations();
            _day = _usageStorageService.GetTodayDate();
            // The durations just loaded are the current user's, so HandleTrackingTimer need not
            // reload them.
            _trackingUserId = string.Empty;
            _isStarted = true;
            _isSuspended = false;
            _lastSampleUtc = _trustedTimeProvider.UtcNow;
            _lastSaveUtc = _lastSampleUtc;
            ClearCurrentWindow();
        }

        Sample();
        return Task.CompletedTask;
    }

    public Task StopAsync(CancellationToken cancellationToken)
    {
        Stop(loopCts: null);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Starts the sampling loop and returns; the loop runs until the token is cancelled, which
    /// stops tracking. A new call replaces the running loop.
    /// </summary>
    public Task HandleTrackingTimer(CancellationToken token, string userId)
    {
        CancellationTokenSource loopCts;
        CancellationToken loopToken;
        lock (_sync)
        {
            // Durations are stored per user, so another user than the last run, with no stop in
            // between, reloads them.
            if (!string.Equals(_trackingUserId, userId, StringComparison.Ordinal))
            {
                var isOtherUser = _trackingUserId.Length > 0;
                _trackingUserId = userId ?? string.Empty;
                if (isOtherUser && _appDurations is not null)
                {
                    var now = _trustedTimeProvider.UtcNow;
                    Accumulate(now);
                    CloseTrackedSession(now);
                    _appDurations.Refresh();
                    ClearCurrentWindow();
                }
            }

            _trackingCts?.Cancel();
            _trackingCts?.Dispose();
            loopCts = CancellationTokenSource.CreateLinkedTokenSource(token);
            // Taken now: a newer call disposes this source.
            loopToken = loopCts.Token;
            _trackingCts = loopCts;
        }

        _ = RunTrackingLoopAsync(loopCts, loopToken, token);
        return Task.CompletedTask;
    }

    private async Task RunTrackingLoopAsync(CancellationTokenSource loopCts, CancellationToken loopToken, CancellationToken token)
    {
        using var timer = new PeriodicTimer(SampleInterval);
        try
        {
            while (await timer.WaitForNextTickAsync(loopToken))
            {
                try
                {
                    Sample();
                }
                catch (Exception ex)
                {
                    // One failed sample must not end tracking.
                    _logger.LogException(ex);
                }
            }
        }
        catch (OperationCanceledException)
        {
        }

        // Only the caller's token stops tracking; a loop replaced by a newer one just ends.
        if (token.IsCancellationRequested)
        {
            Stop(loopCts);
        }
    }

    /// <summary>
    /// With a loop's source, stops only if that loop is still the current one.
    /// </summary>
    private void Stop(CancellationTokenSource? loopCts)
    {
        lock (_sync)
        {
            if (loopCts is not null && !ReferenceEquals(_trackingCts, loopCts))
            {
                return;
            }

            _trackingCts?.Cancel();
            _trackingCts?.Dispose();
            _trackingCts = null;

            if (!_isStarted || _appDurations is null)
            {
                return;
            }

            var now = _trustedTimeProvider.UtcNow;
            if (!_isSuspended)
            {
                Accumulate(now);
            }

            CloseTrackedSession(now);
            _appDurations.Save();
            _isStarted = false;
            ClearCurrentWindow();
        }
    }

    private void Sample()
    {
        string? changedApp = null;
        var isTrackedGameForegrounded = false;
        lock (_sync)
        {
            if (!_isStarted || _isSuspended || _appDurations is null)
            {
                return;
            }

            var now = _trustedTimeProvider.UtcNow;
            Accumulate(now);
            RollOverDayIfNeeded();

            var window = GetForegroundWindow();
            uint? processId = null;
            if (window != IntPtr.Zero && GetWindowThreadProcessId(window, out var windowProcessId) != 0)
            {
                processId = windowProcessId;
            }

            var title = GetWindowTitle(window);
            if (window == _currentWindow && processId == _currentProcessId && title == _currentTitle)
            {
                if (now - _lastSaveUtc >= SaveInterval)
                {
                    _appDurations.Save();
                    _lastSaveUtc = now;
                }

                return;
            }

            CloseTrackedSession(now);
            SetCurrentApp(window, processId, title, now);
            _appDurations.Save();
            _lastSaveUtc = now;
            changedApp = _currentApp;
            isTrackedGameForegrounded = _openSessionStartUtc is not null;
        }

        ActiveWindowChanged?.Invoke(changedApp);
        if (isTrackedGameForegrounded)
        {
            TrackedGameForegrounded?.Invoke();
        }
    }

    private void SetCurrentApp(IntPtr window, uint? processId, string title, DateTime now)
    {
        var processName = GetProcessName(processId);
        var processPath = processId is { } id ? _processExecutablePathResolver.TryGetExecutablePath(id) : null;
        var appName = AppNameParser.GetDisplayName(title, processName);
        var classification = Classify(title, processName, processPath, processId);

        _currentWindow = window;
        _currentTitle = title;
        _currentProcessId = processId;
        _currentProcessPath = processPath;
        _currentApp = appName;
        _currentClassification = classification;
        _isCurrentAppGame = classification.CountsTowardTrackedGameTime;
        var isSelf = SelfIdentityPolicy.IsOwnedProcess(processName, processPath);
        // A game's title is what the parent needs to see; any other window's title may be private
        // (a document, a chat), so only its executable name is shared. This program's own windows
        // are not shared at all.
        _currentShareableApp = isSelf
            ? string.Empty
            : _isCurrentAppGame
                ? appName
                : AppNameParser.GetShareableProcessName(processName) ?? string.Empty;

        // This program's own windows are neither counted nor stored.
        _isCurrentAppCounted = false;
        if (appName.Length > 0 && !isSelf)
        {
            var detail = GetOrAddDetail(appName);
            _isCurrentAppCounted = detail is not null;
            if (detail is not null)
            {
                detail.ProcessPath = processPath;
                detail.ConfidenceScore = classification.Score;
                detail.ConfidenceTier = classification.Tier;
                detail.NameFromProcess = string.IsNullOrWhiteSpace(title);
                detail.ShareableName = _currentShareableApp;
                detail.IsTracked = _isCurrentAppGame;
            }
        }

        if (_isCurrentAppGame)
        {
            OpenTrackedSession(now);
        }
    }

    private GameClassificationResult Classify(string title, string? processName, string? processPath, uint? processId)
    {
        var key = title + "|" + (processPath ?? processName);
        if (!_classificationCache.TryGetValue(key, out var classification))
        {
            classification = _appClassificationService.Classify(
                new GameClassificationContext(title.Trim(), processName, processPath, processId));
            _classificationCache[key] = classification;
        }

        return classification;
    }

    private void OpenTrackedSession(DateTime now)
    {
        _openSessionStartUtc = now;
        // The game in front is closed on enforcement only when it is a confirmed game or its
        // classification is strong enough for hard action.
        var isConfirmedGame = GameKillSweepEngine.IsConfirmedGameExecutable(
            _currentProcessPath,
            _gameLauncherService.GetInstalledGamesPaths(),
            GetTrackedExecutablePaths());
        _enforcementProcessId = _currentProcessId is { } processId && _currentClassification is not null
            ? GameKillSweepEngine.SelectPidForEnforcement(_currentClassification, processId, isConfirmedGame)
            : null;
    }

    /// <summary>
    /// Ends the open tracked session at <paramref name="now"/> and hands it to the session sync,
    /// which uploads it as game time and records it for the owning day.
    /// </summary>
    private void CloseTrackedSession(DateTime now)
    {
        if (_openSessionStartUtc is not { } start)
        {
            return;
        }

        _openSessionStartUtc = null;
        _enforcementProcessId = null;
        if (now <= start)
        {
            return;
        }

        try
        {
            _sessionSyncService.AddSession(Core.Contracts.Session.Session.Create(true, now - start, start, now));
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
        }
    }

    /// <summary>
    /// Adds the time since the last sample to the app in front, and to its tracked time while a
    /// tracked session is open.
    /// </summary>
    private void Accumulate(DateTime now)
    {
        var elapsed = now - _lastSampleUtc;
        _lastSampleUtc = now;
        if (elapsed <= TimeSpan.Zero
            || _appDurations is null
            || !_isCurrentAppCounted
            || !_appDurations.TryGetValue(_currentApp, out var detail))
        {
            return;
        }

        detail.TotalDuration += elapsed;
        if (_openSessionStartUtc is not null)
        {
            detail.TrackedDuration += elapsed;
        }
    }

    /// <summary>
    /// The durations file is per day, so a new day starts from that day's file (empty at first).
    /// The time since the last save before midnight is not kept: saving now would write it under
    /// the new day.
    /// </summary>
    private void RollOverDayIfNeeded()
    {
        var day = _usageStorageService.GetTodayDate();
        if (day == _day || _appDurations is null)
        {
            return;
        }

        _day = day;
        _appDurations.Refresh();
        _classificationCache.Clear();
        ClearCurrentWindow();
    }

    private AppUsageDetail? GetOrAddDetail(string appName)
    {
        if (_appDurations is null)
        {
            return null;
        }

        if (_appDurations.TryGetValue(appName, out var detail))
        {
            return detail;
        }

        detail = new AppUsageDetail { AppName = appName };
        _appDurations.Add(appName, detail);
        return _appDurations.ContainsKey(appName) ? detail : null;
    }

    /// <summary>
    /// Forgets the foreground window, so the next sample treats whatever is in front as new.
    /// </summary>
    private void ClearCurrentWindow()
    {
        _currentWindow = IntPtr.Zero;
        _currentTitle = null;
        _currentProcessId = null;
        _currentProcessPath = null;
        _currentApp = string.Empty;
        _currentShareableApp = string.Empty;
        _currentClassification = null;
        _isCurrentAppCounted = false;
        _isCurrentAppGame = false;
    }

    private string? GetProcessName(uint? processId)
    {
        if (processId is not { } id)
        {
            return null;
        }

        try
        {
            using var process = _processService.GetById((int)id);
            return process?.ProcessName;
        }
        catch (InvalidOperationException)
        {
            // The process exited between the window lookup and this call.
            return null;
        }
    }

    private static string GetWindowTitle(IntPtr window)
    {
        if (window == IntPtr.Zero)
        {
            return string.Empty;
        }

        var length = GetWindowTextLength(window);
        if (length <= 0)
        {
            return string.Empty;
        }

        var builder = new StringBuilder(length + 1);
        return GetWindowText(window, builder, builder.Capacity) > 0 ? builder.ToString() : string.Empty;
    }

    /// <summary>
    /// Executables of the apps counted as tracked games today.
    /// </summary>
    private HashSet<string> GetTrackedExecutablePaths()
    {
        var paths = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        if (_appDurations is null)
        {
            return paths;
        }

        foreach (var detail in _appDurations.Durations.Values)
        {
            if (detail is { IsTracked: true } && !string.IsNullOrWhiteSpace(detail.ProcessPath))
            {
                paths.Add(detail.ProcessPath);
            }
        }

        return paths;
    }

    /// <summary>
    /// The stored key for <paramref name="appName"/>, matched ignoring case, as callers pass names
    /// title-cased.
    /// </summary>
    private string? FindAppKey(string appName) =>
        _appDurations?.Durations.Keys.FirstOrDefault(key => key.Equals(appName, StringComparison.OrdinalIgnoreCase));

    public Dictionary<string, AppUsageDetail> GetAppDetailsList()
    {
        lock (_sync)
        {
            var apps = new Dictionary<string, AppUsageDetail>(StringComparer.OrdinalIgnoreCase);
            if (_appDurations is null)
            {
                return apps;
            }

            foreach (var (key, detail) in _appDurations.Durations)
            {
                if (detail is not null && !UsageSelfExclusion.IsSelfEntry(key, detail))
                {
                    apps.TryAdd(key, detail);
                }
            }

            return apps;
        }
    }

    public SortedDictionary<string, AppUsageDetail> GetAppDurations()
    {
        lock (_sync)
        {
            // A copy, so callers can enumerate it while the tracker keeps adding apps.
            return _appDurations is null
                ? new SortedDictionary<string, AppUsageDetail>()
                : new SortedDictionary<string, AppUsageDetail>(_appDurations.Durations);
        }
    }

    /// <summary>
    /// Adds the open session's time up to now to the durations first.
    /// </summary>
    public TimeSpan GetTotalGameDuration()
    {
        lock (_sync)
        {
            if (_appDurations is null)
            {
                return TimeSpan.Zero;
            }

            if (_isStarted && !_isSuspended)
            {
                Accumulate(_trustedTimeProvider.UtcNow);
            }

            return _appDurations.GetTotalTrackedDuration();
        }
    }

    /// <summary>
    /// The same total as GetTotalGameDuration, without changing the durations.
    /// </summary>
    public TimeSpan PeekTotalGameDuration()
    {
        lock (_sync)
        {
            if (_appDurations is null)
            {
                return TimeSpan.Zero;
            }

            var total = _appDurations.GetTotalTrackedDuration();
            if (_isStarted && !_isSuspended && _isCurrentAppCounted && _openSessionStartUtc is not null)
            {
                var elapsed = _trustedTimeProvider.UtcNow - _lastSampleUtc;
                if (elapsed > TimeSpan.Zero)
                {
                    total += elapsed;
                }
            }

            return total;
        }
    }

    public uint? GetCurrenThreadProcessId()
    {
        lock (_sync)
        {
            return _currentProcessId;
        }
    }

    public uint? GetEnforcementProcessId()
    {
        lock (_sync)
        {
            return _openSessionStartUtc is null ? null : _enforcementProcessId;
        }
    }

    public IReadOnlyList<int> GetRunningGameProcessIds()
    {
        HashSet<string> trackedPaths;
        lock (_sync)
        {
            trackedPaths = GetTrackedExecutablePaths();
        }

        var processIds = new List<int>();
        if (trackedPaths.Count == 0)
        {
            return processIds;
        }

        foreach (var process in Process.GetProcesses())
        {
            using (process)
            {
                var path = _processExecutablePathResolver.TryGetExecutablePath((uint)process.Id);
                if (path is not null && trackedPaths.Contains(path))
                {
                    processIds.Add(process.Id);
                }
            }
        }

        return processIds;
    }

    public bool GetIsCurrentAppGame()
    {
        lock (_sync)
        {
            return _isCurrentAppGame;
        }
    }

    public string GetCurrentApp()
    {
        lock (_sync)
        {
            return _currentApp;
        }
    }

    public string GetShareableCurrentApp()
    {
        lock (_sync)
        {
            return _currentShareableApp;
        }
    }

    /// <summary>
    /// Today's apps by shareable name, with their whole seconds of use. Entries stored without a
    /// shareable name fall back to their executable name, and are left out when they have none.
    /// </summary>
    public ShareableAppUsageSnapshot GetShareableAppUsageToday()
    {
        lock (_sync)
        {
            if (_appDurations is null)
            {
                return ShareableAppUsageSnapshot.Empty;
            }

            var apps = _appDurations.Durations
                .Where(entry => entry.Value is not null && !UsageSelfExclusion.IsSelfEntry(entry.Key, entry.Value))
                .Select(entry => (
                    Name: entry.Value.ShareableName ?? AppNameParser.GetShareableProcessName(entry.Value.ProcessPath),
                    Detail: entry.Value))
                .Where(entry => !string.IsNullOrWhiteSpace(entry.Name))
                .GroupBy(entry => entry.Name!, StringComparer.OrdinalIgnoreCase)
                .Select(group => new ShareableAppUsage(
                    group.Key,
                    group.Any(entry => entry.Detail.IsTracked),
                    (int)group.Sum(entry => entry.Detail.TotalDuration.TotalSeconds)))
                .Where(app => app.TotalSeconds > 0)
                .ToList();

            return new ShareableAppUsageSnapshot(_day, apps);
        }
    }

    public DateTime? GetOpenTrackedSessionStartUtc()
    {
        lock (_sync)
        {
            return _openSessionStartUtc;
        }
    }

    /// <summary>
    /// Reloads today's durations from storage.
    /// </summary>
    public void Refresh()
    {
        lock (_sync)
        {
            _appDurations?.Refresh();
        }
    }

    public void InvalidateClassificationCache()
    {
        lock (_sync)
        {
            _classificationCache.Clear();
        }
    }

    /// <summary>
    /// Sets the app's tracked flag; for the app in front it also opens or closes the tracked
    /// session at once.
    /// </summary>
    public void SetAppTrackedStatus(string appName, bool isTracked)
    {
        var isTrackedGameForegrounded = false;
        lock (_sync)
        {
            if (_appDurations is null)
            {
                return;
            }

            var key = FindAppKey(appName);
            if (key is not null && _appDurations.TryGetValue(key, out var detail))
            {
                detail.IsTracked = isTracked;
            }

            if (_isStarted
                && !_isSuspended
                && key is not null
                && key.Equals(_currentApp, StringComparison.OrdinalIgnoreCase)
                && isTracked != _isCurrentAppGame)
            {
                var now = _trustedTimeProvider.UtcNow;
                Accumulate(now);
                _isCurrentAppGame = isTracked;
                if (isTracked)
                {
                    OpenTrackedSession(now);
                    isTrackedGameForegrounded = true;
                }
                else
                {
                    CloseTrackedSession(now);
                }
            }

            _appDurations.Save();
        }

        if (isTrackedGameForegrounded)
        {
            TrackedGameForegrounded?.Invoke();
        }
    }

    public Task FlushOpenSessionAsync()
    {
        lock (_sync)
        {
            if (!_isStarted || _isSuspended || _appDurations is null)
            {
                return Task.CompletedTask;
            }

            var now = _trustedTimeProvider.UtcNow;
            Accumulate(now);
            CloseTrackedSession(now);
            _appDurations.Save();
            _lastSaveUtc = now;
            // Called as the machine suspends: nothing counts until ResumeAfterSuspendAsync.
            _isSuspended = true;
            ClearCurrentWindow();
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Counts again from now, so the sleep itself is not counted, and samples the window in front.
    /// </summary>
    public Task ResumeAfterSuspendAsync()
    {
        lock (_sync)
        {
            if (!_isStarted)
            {
                return Task.CompletedTask;
            }

            _isSuspended = false;
            _lastSampleUtc = _trustedTimeProvider.UtcNow;
            _lastSaveUtc = _lastSampleUtc;
        }

        Sample();
        return Task.CompletedTask;
    }
}
