/*
 * Builds the V2 usage-limit check request for one user, family and limit type. It hands the
 * request to the post-request service, always through the client service's fresh fetch.
 */
using AlriTra.Core.Client.Contracts;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Models.Usage.OwningDay;
using AlriTra.Core.Services.DTO.V2.Usage;

namespace AlriTra.Core.Services;
/// <summary>
/// Fresh-only client for the V2 usage limit check endpoint.
/// </summary>
public sealed class UsageLimitStatusService : IUsageLimitStatusService
{
    private readonly IHttpClientService _httpClientService;
    private readonly IPostRequestService _postRequestService;

    public UsageLimitStatusService(IHttpClientService httpClientService, IPostRequestService postRequestService)
    {
        _httpClientService = httpClientService;
        _postRequestService = postRequestService;
    }

    public Task<UsageLimitCheckResultDTO?> GetFreshAsync(
        string userId,
        string familyId,
        OwningDayLimitType limitType,
        CancellationToken cancellationToken = default)
    {
        // The method is not async, so these argument exceptions reach the caller directly instead
        // of through the returned task.
        ArgumentException.ThrowIfNullOrWhiteSpace(userId);
        ArgumentException.ThrowIfNullOrWhiteSpace(familyId);

        // The user id, family id and the enum member's name are each URI-escaped, so a user id "u
        // 1" becomes "u%201" in the path.
        var path =
            $"v2/usage/limits/check/{Uri.EscapeDataString(userId)}" +
            $"?familyId={Uri.EscapeDataString(familyId)}&limitType={Uri.EscapeDataString(limitType.ToString())}";
        // The fetch is wrapped in a lambda, so it starts only when ProcessAsync invokes it.
        return _postRequestService.ProcessAsync(
            () => _httpClientService.GetFreshAsync<UsageLimitCheckResultDTO>(path, cancellationToken));
    }
}
