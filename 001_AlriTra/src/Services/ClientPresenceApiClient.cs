using System.Net;
using ApplicationInsights.Core.Interfaces;
using AlriTra.Core.Client.Contracts;
using AlriTra.Core.Contracts.Services;
using AlriTra.Models;
using AlriTra.Services.DTO.ClientPresence;
using AlriTra.Tray.Services.Interfaces;

namespace AlriTra.Services;

/// <summary>
/// Reports this device's presence, current activity and app usage to the server monitor. Every
/// call is sent online only: a presence report replayed later would be stale, so a failure is
/// logged and reported to the caller instead of queued.
/// </summary>
public sealed class ClientPresenceApiClient : IClientPresenceApiClient
{
    private const string BasePath = "v2/client-presence";
    private const string HeartbeatPath = BasePath + "/heartbeat";
    private const string ActivityPath = BasePath + "/activity";
    private const string AppUsagePath = BasePath + "/app-usage";
    private const string DisablePath = BasePath + "/disable";

    private readonly IHttpClientService _httpClientService;
    private readonly ICommonDataService _commonDataService;
    private readonly ILoggerService _logger;

    /// <summary>
    /// Volatile so that a heartbeat on another thread sees the latest suppress or resume without
    /// taking a lock.
    /// </summary>
    private volatile bool _heartbeatsSuppressed;

    public ClientPresenceApiClient(
        IHttpClientService httpClientService,
        ICommonDataService commonDataService,
        ILoggerService logger)
    {
        _httpClientService = httpClientService;
        _commonDataService = commonDataService;
        _logger = logger;
    }

    /// <summary>
    /// This is read on every call, so a device id that loads after construction is picked up by the
    /// next request.
    /// </summary>
    private string DeviceId => _commonDataService.CommonData?.DeviceId ?? string.Empty;

    public async Task SendHeartbeatAsync(CancellationToken cancellationToken)
    {
        // Only heartbeats are suppressed. Activity and app-usage reports are still sent after
        // monitoring is disabled.
        if (_heartbeatsSuppressed)
        {
            return;
        }

        await PostAsync(HeartbeatPath, new ClientPresenceHeartbeatRequest { DeviceId = DeviceId }, cancellationToken);
    }

    public async Task SendActivityAsync(
        ClientActivityState state,
        string? appName,
        bool isGame,
        ClientActivityBreak? activityBreak,
        CancellationToken cancellationToken)
    {
        var request = new ClientPresenceActivityRequest
        {
            DeviceId = DeviceId,
            State = state.ToString(),
            AppName = appName,
            IsGame = isGame,
            IsOnBreak = activityBreak is not null,
            BreakTitle = activityBreak?.Title,
            BreakEndsAtUtc = activityBreak?.EndsAtUtc,
            BreakGamesOnly = activityBreak?.GamesOnly ?? false
        };

        await PostAsync(ActivityPath, request, cancellationToken);
    }

    public async Task<bool> ReportAppUsageAsync(
        string date,
        IReadOnlyList<ShareableAppUsage> apps,
        CancellationToken cancellationToken)
    {
        var request = new ClientPresenceAppUsageRequest
        {
            DeviceId = DeviceId,
            Date = date,
            Apps = apps
        };

        var response = await PostAsync(AppUsagePath, request, cancellationToken);
        // Only a success status counts as reported. PostAsync has already logged any other status.
        return response.HttpResponseMessage.IsSuccessStatusCode;
    }

    public void SuppressHeartbeats() => _heartbeatsSuppressed = true;

    public void ResumeHeartbeats() => _heartbeatsSuppressed = false;

    /// <summary>
    /// A conflict answer means monitoring is already off for this child.
    /// </summary>
    public async Task<bool> DisableMonitoringAsync(
        string parentUserId,
        string parentPassword,
        CancellationToken cancellationToken)
    {
        var request = new ClientPresenceDisableRequest
        {
            DeviceId = DeviceId,
            ParentUserId = parentUserId ?? string.Empty,
            ParentPassword = parentPassword ?? string.Empty
        };

        var response = await PostAsync(DisablePath, request, cancellationToken);
        // A conflict counts as disabled, so repeating the disable still suppresses heartbeats and
        // reports success. PostAsync still logs the conflict as a failure event.
        var disabled = response.HttpResponseMessage.IsSuccessStatusCode
            || response.HttpResponseMessage.StatusCode == HttpStatusCode.Conflict;
        if (disabled)
        {
            // Beats stop at once. Only ResumeHeartbeats turns them back on.
            SuppressHeartbeats();
        }

        return disabled;
    }

    /// <summary>
    /// Any non-success status is logged with its path and numeric code. The response is returned
    /// unchanged, so each caller decides what counts as done.
    /// </summary>
    private async Task<ResponseWrapper<HttpResponseMessage>> PostAsync<T>(string path, T body, CancellationToken cancellationToken)
    {
        var response = await _httpClientService.PostOnlineOnlyAsync(path, body, cancellationToken);
        if (!response.HttpResponseMessage.IsSuccessStatusCode)
        {
            _logger.LogEvent("ClientPresence_Failed", new Dictionary<string, string>
            {
                { "Path", path },
                { "StatusCode", ((int)response.HttpResponseMessage.StatusCode).ToString() }
            });
        }

        return response;
    }
}
