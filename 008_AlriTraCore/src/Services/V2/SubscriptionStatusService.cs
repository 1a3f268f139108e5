/*
 * Fetches a family's subscription status and keeps the last result in memory for five minutes,
 * falling back to that copy when a fetch throws.
 */
using AlriTra.Core.Client.Contracts;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Services.DTO.V2.Subscription;

namespace AlriTra.Core.Services.V2;

public class SubscriptionStatusService : ISubscriptionStatusService
{
    private readonly IHttpClientService _httpClientService;
    private readonly IPostRequestService _postRequestService;
    /// <summary>
    /// This one slot is shared across familyId values, so within the window any family's call gets
    /// the last fetched status.
    /// </summary>
    private SubscriptionStatusDto? _cachedStatus;
    private DateTime _cacheTimestamp = DateTime.MinValue;
    private static readonly TimeSpan CacheDuration = TimeSpan.FromMinutes(5);

    public SubscriptionStatusService(IHttpClientService httpClientService, IPostRequestService postRequestService)
    {
        _httpClientService = httpClientService;
        _postRequestService = postRequestService;
    }

    public async Task<SubscriptionStatusDto?> GetSubscriptionStatusAsync(string familyId)
    {
        if (string.IsNullOrWhiteSpace(familyId))
            return null;

        // A call at 4:59 after a fetch is served from cache, while one at 5:00 refetches.
        if (IsCacheValid())
            return _cachedStatus;

        try
        {
            var status = await Process(() => _httpClientService.GetAsync<SubscriptionStatusDto>($"v2/subscriptions/{familyId}"));
            // A null result is stored too, and because IsCacheValid rejects null, the next call
            // fetches again.
            _cachedStatus = status;
            _cacheTimestamp = DateTime.UtcNow;
            return status;
        }
        catch
        {
            // Any exception lands here. The value may be expired, or null if nothing was cached or
            // InvalidateCache ran.
            return _cachedStatus; // Return stale cache on error
        }
    }

    public void InvalidateCache()
    {
        _cachedStatus = null;
        _cacheTimestamp = DateTime.MinValue;
    }

    private bool IsCacheValid()
        => _cachedStatus != null && DateTime.UtcNow - _cacheTimestamp < CacheDuration;

    private async Task<T?> Process<T>(Func<Task<ResponseWrapper<T>>> request)
        => await _postRequestService.ProcessAsync(request);
}
