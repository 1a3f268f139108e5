using System.Collections.Concurrent;
using AlriTra.Contracts.Services;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Contracts.Services.Game_Lunchers;
using AlriTra.Core.Models.Enforcement;
using AlriTra.Core.Models.Usage;
using AlriTra.Models;

namespace AlriTra.AppTests.Services;

/// <summary>
/// In-test stand-ins for the app services that need Windows (window hooks, process and launcher
/// lookups, process killing). Members the tests do not reach throw.
/// </summary>
internal sealed class ActiveWindowFake : IActiveWindowTrackingService
{
    /// <summary>
    /// GetAppDurations returns this same dictionary. Entries a test adds are what the caller sees,
    /// and changes the caller makes show up here.
    /// </summary>
    public SortedDictionary<string, AppUsageDetail> Durations { get; } = new();
    public ShareableAppUsageSnapshot Today { get; set; } = ShareableAppUsageSnapshot.Empty;

    /// <summary>
    /// Handlers are accepted and dropped, so these events never fire.
    /// </summary>
    public event Action<string>? ActiveWindowChanged { add { } remove { } }
    public event Action? TrackedGameForegrounded { add { } remove { } }
    public SortedDictionary<string, AppUsageDetail> GetAppDurations() => Durations;
    public ShareableAppUsageSnapshot GetShareableAppUsageToday() => Today;

    /// <summary>
    /// These throw so that a call the test did not set up fails the test at once.
    /// </summary>
    public Task StartAsync(CancellationToken cancellationToken) => throw new NotSupportedException();
    public Task StopAsync(CancellationToken cancellationToken) => throw new NotSupportedException();
    public Dictionary<string, AppUsageDetail> GetAppDetailsList() => throw new NotSupportedException();
    public TimeSpan GetTotalGameDuration() => throw new NotSupportedException();
    public TimeSpan PeekTotalGameDuration() => throw new NotSupportedException();
    public uint? GetCurrenThreadProcessId() => throw new NotSupportedException();
    public uint? GetEnforcementProcessId() => throw new NotSupportedException();
    public IReadOnlyList<int> GetRunningGameProcessIds() => throw new NotSupportedException();
    public bool GetIsCurrentAppGame() => throw new NotSupportedException();
    public Task HandleTrackingTimer(CancellationToken token, string userId) => throw new NotSupportedException();
    public string GetCurrentApp() => throw new NotSupportedException();
    public string GetShareableCurrentApp() => throw new NotSupportedException();
    public DateTime? GetOpenTrackedSessionStartUtc() => throw new NotSupportedException();
    public void Refresh() => throw new NotSupportedException();
    public void InvalidateClassificationCache() => throw new NotSupportedException();
    public void SetAppTrackedStatus(string appName, bool isTracked) => throw new NotSupportedException();
    public Task FlushOpenSessionAsync() => throw new NotSupportedException();
    public Task ResumeAfterSuspendAsync() => throw new NotSupportedException();
}

/// <summary>Records the kills instead of closing processes.</summary>
internal sealed class KillRecorder : IApplicationService
{
    /// <summary>
    /// A concurrent queue lets kills enqueued from any thread be read by the test without a lock.
    /// </summary>
    public ConcurrentQueue<(IReadOnlyList<int> Ids, ActivityType Type, string Message)> Kills { get; } = new();

    /// <summary>
    /// The id list is kept as given, not copied. showNotification is ignored.
    /// </summary>
    public void KillGameProcesses(IReadOnlyList<int> processIds, ActivityType activityType, string message, bool showNotification = true)
        => Kills.Enqueue((processIds, activityType, message));

    public void ExitApplication() => throw new NotSupportedException();
    public void ExitApplicationAuthorized() => throw new NotSupportedException();
    public void ExitApplicationSignedOut() => throw new NotSupportedException();
    public void DisarmProtectionForAuthorizedExit() => throw new NotSupportedException();
    public void SetAsMainWindow() => throw new NotSupportedException();
    /// <summary>
    /// Logoff throws here; a test that expects a shutdown records IApplicationService instead.
    /// </summary>
    public void ShutDownMachine(ActivityType activityType, string message = "", bool showNotification = true, EnforcementReason reason = EnforcementReason.TimeLimitExceeded) => throw new NotSupportedException();
    public bool HasExistingProcess() => throw new NotSupportedException();
    public void MinimizeApplication() => throw new NotSupportedException();
    public void ShutDownActiveGame(ActivityType activityType, string message = "", bool showNotification = true) => throw new NotSupportedException();
    public void CancelShutDownMachine() => throw new NotSupportedException();
    public void CancelEnforcedLogoff() => throw new NotSupportedException();
}

/// <summary>The launchers' install folders, given by the test.</summary>
internal sealed class LaunchersFake(params string[] installPaths) : IGameLauncherService
{
    /// <summary>
    /// Each call returns a new set, so a caller can change it without touching the given paths.
    /// </summary>
    public HashSet<string> GetInstalledGamesPaths() => new(installPaths);
    public void SearchLaunchers() { }
    /// <summary>
    /// No titles and no games are reported: only the install folders come from the test.
    /// </summary>
    public bool ContainsTitle(string title) => false;
    public HashSet<AlriTra.Core.Models.InstalledGame> GetInstalledGames() => new();
    public HashSet<string> GetInstalledGamesNames() => new();
}

/// <summary>Reads a process's executable from /proc, where Windows would query the process image.</summary>
internal sealed class ProcExecutablePath : IProcessExecutablePathResolver
{
    /// <summary>
    /// Reads the /proc/&lt;pid&gt;/exe link directly instead of following it. A missing process or
    /// a platform without /proc raises an IOException, and another user's process raises
    /// UnauthorizedAccessException; both give null.
    /// </summary>
    public string? TryGetExecutablePath(uint processId)
    {
        try
        {
            return File.ResolveLinkTarget($"/proc/{processId}/exe", false)?.FullName;
        }
        catch (IOException) { return null; }
        catch (UnauthorizedAccessException) { return null; }
    }
}
