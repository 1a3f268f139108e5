using AlriTra.Models;

namespace AlriTra.Services;

public interface IClientPresenceApiClient
{
    /// <summary>
    /// Keeps the server monitor aware the client is running; suppression stops it.
    /// </summary>
    Task SendHeartbeatAsync(CancellationToken cancellationToken);

    /// <summary>
    /// appName may be null, and activityBreak may be null when no break is in effect.
    /// </summary>
    Task SendActivityAsync(
        ClientActivityState state,
        string? appName,
        bool isGame,
        ClientActivityBreak? activityBreak,
        CancellationToken cancellationToken);

    /// <summary>
    /// Returns false when the upload did not succeed, so the caller can keep the data and retry
    /// later.
    /// </summary>
    Task<bool> ReportAppUsageAsync(
        string date,
        IReadOnlyList<ShareableAppUsage> apps,
        CancellationToken cancellationToken);

    /// <summary>
    /// Stops heartbeating without sending an Offline report. Logout uses this so expired tokens
    /// cannot flood 401s; the background loop may resume after re-authentication if monitoring is still enabled.
    /// For server-side monitoring off + sign out, use <see cref="DisableMonitoringAsync"/> instead.
    /// </summary>
    void SuppressHeartbeats();

    /// <summary>
    /// Clears heartbeat suppression and resumes the background loop. Call after AlriTra
    /// is authenticated again when monitoring is still enabled server-side.
    /// </summary>
    void ResumeHeartbeats();

    /// <summary>
    /// Turns server monitoring off for the child in the current token. Sends password in the
    /// JSON body so it is not logged in the query string. Suppresses heartbeats on success
    /// or when the account is already disabled.
    /// </summary>
    Task<bool> DisableMonitoringAsync(
        string parentUserId,
        string parentPassword,
        CancellationToken cancellationToken);
}
