/*
 * Sends a child's time-extension requests to the usage API, and lets a parent list, approve or
 * deny them. Every call goes through the post-request service's ProcessAsync, which turns a
 * ResponseWrapper into a result that may be null. The three methods that write then call
 * InvalidateCurrentFamily so the family's cached overview data is dropped. Listing requests does
 * not invalidate anything.
 */
using AlriTra.Core.Client.Contracts;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Contracts.Services.V2;
using AlriTra.Core.Services.DTO.V2.TimeExtensionRequests;

namespace AlriTra.Core.Services;

public class RequestMoreTimeService(
    IHttpClientService httpClientService,
    IPostRequestService postRequestService,
    IOverviewInvalidator overviewInvalidator) : IRequestMoreTimeService
{
    private const string _endpoint = "v2/usage/time-extension-requests";
    private readonly IHttpClientService _httpClientService = httpClientService;
    private readonly IPostRequestService _postRequestService = postRequestService;
    private readonly IOverviewInvalidator _overviewInvalidator = overviewInvalidator;

    /// <summary>
    /// Invalidation runs only after Process returns without throwing, so a failed post leaves
    /// cached overview data in place; the result, which may be null, is returned as it is.
    /// </summary>
    public async Task<CreateTimeExtensionResponseDTO?> CreateAsync(
        string childUserId,
        CreateTimeExtensionRequestDTO dto)
    {
        string path = $"v2/usage/time-extension-requests/{childUserId}";
        var result = await Process(() =>
            _httpClientService.PostAsync<
                CreateTimeExtensionRequestDTO,
                CreateTimeExtensionResponseDTO>(path, dto)
        );
        _overviewInvalidator.InvalidateCurrentFamily();
        return result;
    }

    public async Task<List<TimeExtensionRequestDTO>> GetRequestsAsync(
        string childUserId,
        string? familyId = null,
        string? status = null,
        int take = 200)
    {
        // Builds the query in a fixed order and escapes only the optional values, leaving out
        // whitespace-only filters; for take 50, familyId "a b" and no status the path becomes
        // v2/usage/time-extension-requests/{childUserId}?take=50&familyId=a%20b.
        string query = $"take={take}";
        if (!string.IsNullOrWhiteSpace(familyId))
            query += $"&familyId={Uri.EscapeDataString(familyId)}";
        if (!string.IsNullOrWhiteSpace(status))
            query += $"&status={Uri.EscapeDataString(status)}";

        string path = $"{_endpoint}/{childUserId}?{query}";
        // A null result from Process becomes an empty list, so callers never receive null.
        return await Process(() =>
            _httpClientService.GetAsync<List<TimeExtensionRequestDTO>>(path)
        ) ?? new List<TimeExtensionRequestDTO>();
    }

    /// <summary>
    /// Posts to the request's approve sub-path; when dto is omitted, null is passed to PostAsync as
    /// the body. Invalidation follows the same rule as in CreateAsync.
    /// </summary>
    public async Task<ApproveTimeExtensionResponseDTO?>
        ApproveAsync(
            string childUserId,
            string requestId,
            ApproveTimeExtensionRequestDTO? dto = null)
    {
        string path = $"{_endpoint}/{childUserId}/{requestId}/approve";
        var result = await Process(() =>
            _httpClientService.PostAsync<
                ApproveTimeExtensionRequestDTO,
                ApproveTimeExtensionResponseDTO>(path, dto)
        );
        _overviewInvalidator.InvalidateCurrentFamily();
        return result;
    }

    /// <summary>
    /// Mirrors ApproveAsync but posts to the deny sub-path.
    /// </summary>
    public async Task<DenyTimeExtensionResponseDTO?>
        DenyAsync(
            string childUserId,
            string requestId,
            DenyTimeExtensionRequestDTO? dto = null)
    {
        string path = $"{_endpoint}/{childUserId}/{requestId}/deny";
        var result = await Process(() =>
            _httpClientService.PostAsync<
                DenyTimeExtensionRequestDTO,
                DenyTimeExtensionResponseDTO>(path, dto)
        );
        _overviewInvalidator.InvalidateCurrentFamily();
        return result;
    }

    private async Task<T?> Process<T>(Func<Task<ResponseWrapper<T>>> request)
        => await _postRequestService.ProcessAsync(request);
}
