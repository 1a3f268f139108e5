using AlriTra.Models;

namespace AlriTra.Contracts.Services;

public interface IActiveWindowTrackingService
{
    Task StartAsync(CancellationToken cancellationToken);
    Task StopAsync(CancellationToken cancellationToken);
    event Action<string> ActiveWindowChanged;
    event Action TrackedGameForegrounded;
    Dictionary<string, AppUsageDetail> GetAppDetailsList();
    /// <summary>
    /// Unlike GetAppDetailsList, this returns its entries ordered by key.
    /// </summary>
    SortedDictionary<string, AppUsageDetail> GetAppDurations();
    TimeSpan GetTotalGameDuration();
    TimeSpan PeekTotalGameDuration();
    /// <summary>
    /// The name keeps its spelling, and callers bind to it as written.
    /// </summary>
    uint? GetCurrenThreadProcessId();
    /// <summary>
    /// Currently-open enforcement session's process id, or null when no session is open.
    /// </summary>
    uint? GetEnforcementProcessId();
    /// <summary>Process ids of currently tracked-game processes that are running.</summary>
    IReadOnlyList<int> GetRunningGameProcessIds();
    bool GetIsCurrentAppGame();
    Task HandleTrackingTimer(CancellationToken token, string userId);
    string GetCurrentApp();
    string GetShareableCurrentApp();
    /// <summary>Normalized app rows for share payloads.</summary>
    ShareableAppUsageSnapshot GetShareableAppUsageToday();
    /// <summary>
    /// UTC, as the name states. The value is nullable.
    /// </summary>
    DateTime? GetOpenTrackedSessionStartUtc();
    void Refresh();
    void InvalidateClassificationCache();
    void SetAppTrackedStatus(string appName, bool isTracked);
    /// <summary>
    /// Persists the elapsed time of the currently open tracked session.
    /// </summary>
    Task FlushOpenSessionAsync();

    /// <summary>
    /// Re-arms tracking after a sleep/wake cycle.
    /// </summary>
    Task ResumeAfterSuspendAsync();
}
