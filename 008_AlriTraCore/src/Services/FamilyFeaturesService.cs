using AlriTra.Core.Client.Contracts;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Exceptions;
using AlriTra.Core.Services.DTO.V2.Subscription;

namespace AlriTra.Core.Services;

/// <summary>
/// Provides read access to V2 family feature flags used to gate premium capabilities.
/// </summary>
public class FamilyFeaturesService : IFamilyFeaturesService
{
    private const string TimeBankEnabledKey = "time_bank_enabled";
    private const string ChoreRewardsEnabledKey = "time_bank_rewards_enabled";
    private const string AllowedHoursWindowsPerDayMaxKey = "allowed_hours_windows_per_day_max";

    private readonly IHttpClientService _httpClientService;
    private readonly IPostRequestService _postRequestService;

    public FamilyFeaturesService(IHttpClientService httpClientService, IPostRequestService postRequestService)
    {
        _httpClientService = httpClientService;
        _postRequestService = postRequestService;
    }

    /// <summary>
    /// Loads the full feature/entitlement set for a family from V2.
    /// </summary>
    public async Task<FamilyFeaturesResponse?> GetFamilyFeaturesAsync(string familyId)
    {
        if (string.IsNullOrWhiteSpace(familyId))
        {
            return null;
        }

        return await Process(() => _httpClientService.GetAsync<FamilyFeaturesResponse>($"v2/subscriptions/{familyId}/features"));
    }

    /// <summary>
    /// Reads the V2 time bank runtime feature flag for the family.
    /// </summary>
    public async Task<bool> GetTimeBankEnabledAsync(string familyId)
    {
        var features = await GetRequiredFeaturesAsync(familyId);
        // Feature keys match case-insensitively, and only the first matching entry counts. A
        // missing flag or a null BoolValue reads as disabled.
        var feature = features.FirstOrDefault(f => string.Equals(f.FeatureKey, TimeBankEnabledKey, StringComparison.OrdinalIgnoreCase));
        return feature?.BoolValue == true;
    }

    /// <summary>
    /// Reads the V2 chore rewards feature flag for the family.
    /// </summary>
    public async Task<bool> GetChoreRewardsEnabledAsync(string familyId)
    {
        var features = await GetRequiredFeaturesAsync(familyId);
        var feature = features.FirstOrDefault(f => string.Equals(f.FeatureKey, ChoreRewardsEnabledKey, StringComparison.OrdinalIgnoreCase));
        return feature?.BoolValue == true;
    }

    /// <summary>
    /// Reads the per-day cap for named allowed-hours windows from V2 subscription features.
    /// </summary>
    public async Task<int> GetAllowedHoursWindowsPerDayMaxAsync(string familyId)
    {
        var features = await GetRequiredFeaturesAsync(familyId);
        var feature = features.FirstOrDefault(f => string.Equals(f.FeatureKey, AllowedHoursWindowsPerDayMaxKey, StringComparison.OrdinalIgnoreCase));
        // The cap never drops below 1. A missing feature or null NumericValue gives 1, and a
        // reported 0 or negative value is also raised to 1.
        return Math.Max(1, feature?.NumericValue ?? 1);
    }

    /// <summary>
    /// Unlike GetFamilyFeaturesAsync, which returns null for a blank id, flag readers throw on a
    /// blank id or on a response without a Features list. Callers never get a silent default for a
    /// bad payload, only for a missing key.
    /// </summary>
    private async Task<IReadOnlyList<FamilyFeatureItemDto>> GetRequiredFeaturesAsync(string familyId)
    {
        if (string.IsNullOrWhiteSpace(familyId))
        {
            throw new ArgumentException("Family ID is required to resolve entitlement flags.", nameof(familyId));
        }

        var response = await GetFamilyFeaturesAsync(familyId);
        if (response?.Features is null)
        {
            throw new RequestException("Invalid entitlement response: missing feature payload.");
        }

        return response.Features;
    }

    /// <summary>
    /// All V2 feature requests go through the post-request service, so any response handling it
    /// applies is shared by every feature read.
    /// </summary>
    private async Task<T> Process<T>(Func<Task<ResponseWrapper<T>>> request)
    {
        return await _postRequestService.ProcessAsync(request);
    }
}
