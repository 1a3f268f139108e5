/*
 * Client for the V2 usage endpoints. The write methods post a session or batch body and check only
 * the HTTP status; on a failure status they throw RequestException carrying the status code,
 * reason phrase and response body. The read methods build a path, sometimes append familyId, and
 * unwrap the typed response through the post-request service in Process. The class holds no state
 * beyond the two injected services.
 */
using AlriTra.Core.Client;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Exceptions;
using AlriTra.Core.Services.DTO;
using AlriTra.Core.Services.DTO.Usage.UsageV2;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace AlriTra.Core.Services.V2;

public class UsageServiceV2 : Contracts.Services.V2.IUsageServiceV2
{
    private const string _endpoint = "v2/usage";
    private const string _endpointTotalDuration = "v2/usage/total-duration";

    private readonly IHttpClientService _httpClientService;
    private readonly IPostRequestService _postRequestService;

    public UsageServiceV2(
        IHttpClientService httpClientService,
        IPostRequestService postRequestService)
    {
        _httpClientService = httpClientService;
        _postRequestService = postRequestService;
    }

    public async Task UpsertSessionAsync(UsageSessionsDTO usage)
    {
        // The route takes its user id from the DTO itself rather than from a separate parameter.
        var path = $"v2/usage/{usage.UserId}";
        await PostFireAndForgetAsync(path, usage);
    }

    public async Task UpsertSessionAsync(UsageSessionsListDTO usages)
    {
        // The batch variant sends the whole list in one request to the batch route for the list's
        // UserId.
        var path = $"v2/usage/batch/{usages.UserId}";
        await PostFireAndForgetAsync(path, usages);
    }

    public async Task AddScreenTimeSessionAsync(string userId, UsageSessionDTO stUsage)
    {
        // Screen-time and game-time sessions differ only in the path segment; both send the same
        // UsageSessionDTO shape.
        var path = $"v2/usage/st/{userId}";
        await PostFireAndForgetAsync(path, stUsage);
    }

    public async Task AddGameTimeSessionAsync(string userId, UsageSessionDTO gtUsage)
    {
        var path = $"v2/usage/gt/{userId}";
        await PostFireAndForgetAsync(path, gtUsage);
    }

    public async Task<TimeSpan> GetTotalDurationAsync(string userId)
    {
        var path = $"v2/usage/total-duration/{userId}";
        // Process returns the deserialized TimeSpan from the wrapped response unchanged.
        return await Process(() => _httpClientService.GetAsync<TimeSpan>(path));
    }

    public async Task<TimeSpan> GetTotalScreenTimeDurationAsync(string userId)
    {
        var path = $"v2/usage/total-duration/st/{userId}";
        return await Process(() => _httpClientService.GetAsync<TimeSpan>(path));
    }

    public async Task<TimeSpan> GetTotalGameTimeDurationAsync(string userId)
    {
        var path = $"v2/usage/total-duration/gt/{userId}";
        return await Process(() => _httpClientService.GetAsync<TimeSpan>(path));
    }

    public async Task<TimeSpan> GetTodayUsageAsync(string userId, string limitType, string? familyId = null)
    {
        // limitType is required and opens the query, so familyId is appended with "&".
        var url = $"{_endpoint}/today/{userId}?limitType={Uri.EscapeDataString(limitType)}";
        if (!string.IsNullOrEmpty(familyId))
        {
            url += $"&familyId={Uri.EscapeDataString(familyId)}";
        }

        return await Process(() => _httpClientService.GetAsync<TimeSpan>(url));
    }

    public async Task<TimeSpan> GetTotalDurationByPlatformAsync(string userId)
    {
        var path = $"v2/usage/platform-duration/{userId}";
        return await Process(() => _httpClientService.GetAsync<TimeSpan>(path));
    }

    public async Task<TimeSpan> GetTotalDurationByDeviceAsync(string userId)
    {
        var path = $"v2/usage/device-duration/{userId}";
        return await Process(() => _httpClientService.GetAsync<TimeSpan>(path));
    }

    public async Task<List<DailySummaryDTO>?> GetLast7DaysStatisticsAsync(string userId, string? familyId = null)
    {
        var url = $"v2/usage/statistics/last7days/{userId}";
        if (!string.IsNullOrEmpty(familyId))
        {
            // familyId is the only parameter here, so it opens the query with "?".
            url += $"?familyId={familyId}";
        }
        return await Process(() => _httpClientService.GetAsync<List<DailySummaryDTO>>(url));
    }

    public async Task<DailySummaryDTO?> GetDailyStatisticsAsync(string userId, string date, string? familyId = null)
    {
        // date is passed as a day string; GetApprovedExtensionMinutesAsync in UsageLimitsProvider
        // sends it in yyyy-MM-dd form.
        var url = $"{_endpoint}/statistics/daily/{userId}?date={Uri.EscapeDataString(date)}";
        if (!string.IsNullOrEmpty(familyId))
        {
            url += $"&familyId={Uri.EscapeDataString(familyId)}";
        }
        return await Process(() => _httpClientService.GetAsync<DailySummaryDTO>(url));
    }

    public async Task<TopAppsTodayDTO?> GetTopAppsTodayAsync(string userId, string? familyId = null)
    {
        var url = $"v2/usage/apps/today/{userId}";
        if (!string.IsNullOrEmpty(familyId))
        {
            // familyId opens the query with "?" because it is the only parameter here.
            url += $"?familyId={Uri.EscapeDataString(familyId)}";
        }
        return await Process(() => _httpClientService.GetAsync<TopAppsTodayDTO>(url));
    }

    /// <summary>
    /// The nullable T lets the DTO reads hand back null whenever ProcessAsync yields it.
    /// </summary>
    private async Task<T?> Process<T>(Func<Task<Client.Contracts.ResponseWrapper<T>>> request)
    {
        return await _postRequestService.ProcessAsync(request);
    }

    private async Task PostFireAndForgetAsync<T>(string path, T body)
    {
        // Uses the untyped PostAsync, so a success response body is never read.
        var response = await _httpClientService.PostAsync(path, body);
        if (!response.HttpResponseMessage.IsSuccessStatusCode)
        {
            // The body is read only on failure; a 404 gives a message such as "HTTP 404 (Not
            // Found): " followed by the server's text.
            var content = await response.HttpResponseMessage.Content.ReadAsStringAsync();
            throw new RequestException($"HTTP {(int)response.HttpResponseMessage.StatusCode} ({response.HttpResponseMessage.ReasonPhrase}): {content}");
        }
    }
}
