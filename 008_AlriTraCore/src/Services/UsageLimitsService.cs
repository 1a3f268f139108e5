/*
 * Reads and writes a family member's usage limits at the UsageLimits endpoint, mapping not-found
 * and bad-request replies to null on reads.
 */
using System.Net;
using AlriTra.Core.Client.Contracts;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Models.Family;

namespace AlriTra.Core.Services;

public class UsageLimitsService : IUsageLimitsService
{
    private const string _endpoint = "UsageLimits";
    
    private readonly IHttpClientService _httpClientService;

    public UsageLimitsService(IHttpClientService httpClientService)
    {
        _httpClientService = httpClientService;
    }

    public async Task<FamilyMemberUsageLimits?> GetUsageLimitsAsync(string familyUserId)
    {
        var endpoint = $"{_endpoint}?ChildUserId={familyUserId}";
        var response = await _httpClientService.GetAsync<FamilyMemberUsageLimits>(endpoint);
        // Only 404 and 400 become null. Any other status returns whatever Content the client
        // service produced.
        if (response.HttpResponseMessage.StatusCode == HttpStatusCode.NotFound || 
            response.HttpResponseMessage.StatusCode == HttpStatusCode.BadRequest) return null;
        return response.Content;
    }
    
    public async Task UpdateUsageLimitsAsync(FamilyMemberUsageLimits usageLimits)
    {
        // The PUT response is not inspected, so callers learn nothing of its status from this
        // method.
        await _httpClientService.PutAsync(_endpoint, usageLimits);
    }
}
