/*
 * Client for the v2 settings endpoints: house and scheduled-interruption rules, per-member usage
 * limits, break timer, notification preferences, application restrictions, family time zone and a
 * validate-action check. Each method builds a URL, starts the matching GET, POST, PUT, PATCH or
 * DELETE through the HTTP client service inside a lambda, and returns what the post-request
 * service's ProcessAsync produces from it. Most methods take an optional family ID that becomes a
 * "?familyId=" query parameter and is dropped when null or empty. The usage-limit methods instead
 * require both IDs and put them in the path. No state is kept between calls.
 */
using AlriTra.Core.Client.Contracts;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Contracts.Services.V2;
using AlriTra.Core.Services.DTO.V2.Settings;
using RuleCreateDTO = AlriTra.SharedContracts.Services.DTO.V2.Settings.RuleCreateDTO;
using RuleUpdateDTO = AlriTra.SharedContracts.DTOs.V2.Settings.RuleUpdateDTO;

namespace AlriTra.Core.Services.V2;

public class SettingsServiceV2 : ISettingsServiceV2
{
    private const string _endpoint = "v2/settings";

    private readonly IHttpClientService _httpClientService;
    private readonly IPostRequestService _postRequestService;

    public SettingsServiceV2(IHttpClientService httpClientService, IPostRequestService postRequestService)
    {
        _httpClientService = httpClientService;
        _postRequestService = postRequestService;
    }

    public async Task<List<HouseRuleDTO>> GetHouseRulesAsync(string? familyId = null)
    {
        // With familyId null or empty the URL is just "v2/settings/house-rules"; with "f1" it
        // becomes "v2/settings/house-rules?familyId=f1". Family and rule IDs in this class are
        // inserted as given.
        var url = $"{_endpoint}/house-rules" + (string.IsNullOrEmpty(familyId) ? "" : $"?familyId={familyId}");
        return await Process(() => _httpClientService.GetAsync<List<HouseRuleDTO>>(url));
    }

    public async Task<List<HouseRuleDTO>> GetHouseRulesFreshAsync(string? familyId = null)
    {
        var url = $"{_endpoint}/house-rules" + (string.IsNullOrEmpty(familyId) ? "" : $"?familyId={familyId}");
        // Identical to GetHouseRulesAsync except that the request goes through GetFreshAsync
        // instead of GetAsync.
        return await Process(() => _httpClientService.GetFreshAsync<List<HouseRuleDTO>>(url));
    }

    public async Task<HouseRuleDTO> AddHouseRuleAsync(RuleCreateDTO rule, string? familyId = null)
    {
        var url = $"{_endpoint}/house-rules" + (string.IsNullOrEmpty(familyId) ? "" : $"?familyId={familyId}");
        return await Process(() => _httpClientService.PostAsync<RuleCreateDTO, HouseRuleDTO>(url, rule));
    }

    public async Task<HouseRuleDTO> UpdateHouseRuleAsync(string ruleId, RuleUpdateDTO rule, string? familyId = null)
    {
        // The rule ID is a path segment ahead of the optional query, e.g.
        // "v2/settings/house-rules/r1?familyId=f1".
        var url = $"{_endpoint}/house-rules/{ruleId}" + (string.IsNullOrEmpty(familyId) ? "" : $"?familyId={familyId}");
        return await Process(() => _httpClientService.PutAsync<RuleUpdateDTO, HouseRuleDTO>(url, rule));
    }

    public async Task DeleteHouseRuleAsync(string ruleId, string? familyId = null)
    {
        var url = $"{_endpoint}/house-rules/{ruleId}" + (string.IsNullOrEmpty(familyId) ? "" : $"?familyId={familyId}");
        // T is inferred as object from DeleteAsync<object>, and the processed result is discarded.
        await Process(() => _httpClientService.DeleteAsync<object>(url));
    }

    public async Task<HouseRuleDTO> ToggleHouseRuleAsync(string ruleId, bool isEnabled, string? familyId = null)
    {
        var url = $"{_endpoint}/house-rules/{ruleId}/toggle" + (string.IsNullOrEmpty(familyId) ? "" : $"?familyId={familyId}");
        // The flag travels as a ToggleHouseRuleDTO body, sent with PATCH to the rule's "/toggle"
        // sub-path, and the response is read as the rule.
        var dto = new ToggleHouseRuleDTO(isEnabled);
        return await Process(() => _httpClientService.PatchAsync<ToggleHouseRuleDTO, HouseRuleDTO>(url, dto));
    }

    public async Task<UsageLimitsDTO> GetUsageLimitsAsync(string userId, string familyId)
    {
        // Both IDs are checked before any URL is built. Null throws ArgumentNullException, and
        // empty or whitespace throws ArgumentException, so no request is made with a blank
        // segment.
        ArgumentException.ThrowIfNullOrWhiteSpace(userId);
        ArgumentException.ThrowIfNullOrWhiteSpace(familyId);
        // Here the family ID is a required path segment rather than a query parameter, e.g.
        // "v2/settings/f1/members/u1/usage-limits".
        var url = $"{_endpoint}/{familyId}/members/{userId}/usage-limits";
        return await Process(() => _httpClientService.GetAsync<UsageLimitsDTO>(url));
    }

    public async Task<UsageLimitsDTO> UpdateUsageLimitsAsync(string userId, string familyId, UsageLimitsDTO limits)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(userId);
        ArgumentException.ThrowIfNullOrWhiteSpace(familyId);
        // A null limits object throws before the PUT, which reuses the URL of GetUsageLimitsAsync
        // with the limits as body.
        ArgumentNullException.ThrowIfNull(limits);

        var url = $"{_endpoint}/{familyId}/members/{userId}/usage-limits";
        return await Process(() => _httpClientService.PutAsync<UsageLimitsDTO, UsageLimitsDTO>(url, limits));
    }

    public async Task<bool> IsWithinAllowedTimeRangeAsync(string userId, string? familyId, string limitType)
    {
        // This method and GetRemainingTimeAsync use the "v2/usage/limits" root instead of the
        // settings endpoint. Because limitType always opens the query, familyId is joined with
        // "&", e.g. "v2/usage/limits/allowed-time/u1?limitType=daily&familyId=f1". None of the
        // three arguments is validated here.
        var url = $"v2/usage/limits/allowed-time/{userId}?limitType={limitType}" + (string.IsNullOrEmpty(familyId) ? "" : $"&familyId={familyId}");
        return await Process(() => _httpClientService.GetAsync<bool>(url));
    }

    public async Task<TimeSpan> GetRemainingTimeAsync(string userId, string? familyId, string limitType)
    {
        var url = $"v2/usage/limits/remaining/{userId}?limitType={limitType}" + (string.IsNullOrEmpty(familyId) ? "" : $"&familyId={familyId}");
        // The response is read directly as a TimeSpan.
        return await Process(() => _httpClientService.GetAsync<TimeSpan>(url));
    }

    public async Task<UpdateBreakTimerSettingsDTO> GetBreakTimerSettingsAsync(string? familyId = null)
    {
        var url = $"{_endpoint}/break-timer" + (string.IsNullOrEmpty(familyId) ? "" : $"?familyId={familyId}");
        return await Process(() => _httpClientService.GetAsync<UpdateBreakTimerSettingsDTO>(url));
    }

    public async Task<UpdateBreakTimerSettingsDTO> UpdateBreakTimerSettingsAsync(UpdateBreakTimerSettingsDTO settings, string? familyId = null)
    {
        var url = $"{_endpoint}/break-timer" + (string.IsNullOrEmpty(familyId) ? "" : $"?familyId={familyId}");
        // The same DTO type serves as request body and response, and the URL matches
        // GetBreakTimerSettingsAsync.
        return await Process(() => _httpClientService.PutAsync<UpdateBreakTimerSettingsDTO, UpdateBreakTimerSettingsDTO>(url, settings));
    }

    public async Task<UpdateNotificationPreferenceDTO> GetNotificationPreferencesAsync(string? familyId = null)
    {
        var url = $"{_endpoint}/notification-preferences" + (string.IsNullOrEmpty(familyId) ? "" : $"?familyId={familyId}");
        return await Process(() => _httpClientService.GetAsync<UpdateNotificationPreferenceDTO>(url));
    }

    public async Task<UpdateNotificationPreferenceDTO> UpdateNotificationPreferencesAsync(UpdateNotificationPreferenceDTO preferences, string? familyId = null)
    {
        var url = $"{_endpoint}/notification-preferences" + (string.IsNullOrEmpty(familyId) ? "" : $"?familyId={familyId}");
        return await Process(() => _httpClientService.PutAsync<UpdateNotificationPreferenceDTO, UpdateNotificationPreferenceDTO>(url, preferences));
    }

    public async Task<UpdateApplicationRestrictionsDTO> GetApplicationRestrictionsAsync(string? familyId = null)
    {
        var url = $"{_endpoint}/application-restrictions" + (string.IsNullOrEmpty(familyId) ? "" : $"?familyId={familyId}");
        return await Process(() => _httpClientService.GetAsync<UpdateApplicationRestrictionsDTO>(url));
    }

    public async Task<UpdateApplicationRestrictionsDTO> UpdateApplicationRestrictionsAsync(UpdateApplicationRestrictionsDTO restrictions, string? familyId = null)
    {
        var url = $"{_endpoint}/application-restrictions" + (string.IsNullOrEmpty(familyId) ? "" : $"?familyId={familyId}");
        return await Process(() => _httpClientService.PutAsync<UpdateApplicationRestrictionsDTO, UpdateApplicationRestrictionsDTO>(url, restrictions));
    }

    public async Task<FamilyTimeZoneDTO> GetFamilyTimeZoneAsync(string? familyId = null)
    {
        var url = $"{_endpoint}/timezone" + (string.IsNullOrEmpty(familyId) ? "" : $"?familyId={familyId}");
        return await Process(() => _httpClientService.GetAsync<FamilyTimeZoneDTO>(url));
    }

    public async Task<FamilyTimeZoneDTO> UpdateFamilyTimeZoneAsync(UpdateFamilyTimeZoneDTO timeZone, string? familyId = null)
    {
        var url = $"{_endpoint}/timezone" + (string.IsNullOrEmpty(familyId) ? "" : $"?familyId={familyId}");
        // The update sends a separate request DTO but reads back the same FamilyTimeZoneDTO shape
        // that GetFamilyTimeZoneAsync returns.
        return await Process(() => _httpClientService.PutAsync<UpdateFamilyTimeZoneDTO, FamilyTimeZoneDTO>(url, timeZone));
    }

    public async Task<HouseRuleDTO> AddScheduledInterruptionRuleAsync(ScheduledInterruptionRuleCreateDTO rule, string? familyId = null)
    {
        // Scheduled-interruption rules are created under the house-rules path and come back as
        // HouseRuleDTO.
        var url = $"{_endpoint}/house-rules/scheduled-interruptions" + (string.IsNullOrEmpty(familyId) ? "" : $"?familyId={familyId}");
        return await Process(() => _httpClientService.PostAsync<ScheduledInterruptionRuleCreateDTO, HouseRuleDTO>(url, rule));
    }

    public async Task<HouseRuleDTO> UpdateScheduledInterruptionRuleAsync(string ruleId, ScheduledInterruptionRuleUpdateDTO rule, string? familyId = null)
    {
        var url = $"{_endpoint}/house-rules/scheduled-interruptions/{ruleId}" + (string.IsNullOrEmpty(familyId) ? "" : $"?familyId={familyId}");
        return await Process(() => _httpClientService.PutAsync<ScheduledInterruptionRuleUpdateDTO, HouseRuleDTO>(url, rule));
    }

    public async Task<bool> ValidateUserActionAsync(ValidateUserActionDTO action, string? familyId = null)
    {
        var url = $"{_endpoint}/validate-action" + (string.IsNullOrEmpty(familyId) ? "" : $"?familyId={familyId}");
        // The result is true only when the processed result is non-null. Its content isn't
        // otherwise inspected, so a null result from ProcessAsync reads as false.
        return await Process<object>(() => _httpClientService.PostAsync<ValidateUserActionDTO, object>(url, action)) != null;
    }

    /// <summary>
    /// The HTTP call starts only when ProcessAsync invokes the lambda, and its return value is
    /// passed through unchanged.
    /// </summary>
    private async Task<T> Process<T>(Func<Task<ResponseWrapper<T>>> request)
        => await _postRequestService.ProcessAsync(request);
}
