/*
 * Builds REST paths for a family's schedule presets, starts each call through the HTTP client
 * service, and hands the pending request to the post-request service for processing. Every path
 * starts from Base, which escapes the family ID. Preset IDs are escaped the same way before being
 * appended under the daily or weekly segment. Daily and weekly presets share create, update and
 * delete shapes, and only weekly presets have an apply action.
 */
using AlriTra.Core.Client.Contracts;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Contracts.Services.V2;
using AlriTra.Core.Services.DTO.V2.SchedulePresets;

namespace AlriTra.Core.Services.V2;

public class SchedulePresetService : ISchedulePresetService
{
    private const string _endpoint = "v2/families";

    private readonly IHttpClientService _httpClientService;
    private readonly IPostRequestService _postRequestService;

    public SchedulePresetService(IHttpClientService httpClientService, IPostRequestService postRequestService)
    {
        _httpClientService = httpClientService;
        _postRequestService = postRequestService;
    }

    /// <summary>
    /// Uri.EscapeDataString keeps each ID a single path segment, so a family ID of "a/b" yields
    /// "v2/families/a%2Fb/schedule-presets"; a null ID throws ArgumentNullException before any
    /// request is built.
    /// </summary>
    private static string Base(string familyId)
        => $"{_endpoint}/{Uri.EscapeDataString(familyId)}/schedule-presets";

    /// <summary>
    /// A null processed result is replaced with a new, empty list DTO, so this method never returns
    /// null; the other methods pass the processed result through unchanged.
    /// </summary>
    public async Task<SchedulePresetListDTO> GetPresetsAsync(string familyId) =>
        await Process(() => _httpClientService.GetAsync<SchedulePresetListDTO>(Base(familyId)))
            ?? new SchedulePresetListDTO();

    public async Task<DailySchedulePresetDTO> CreateDailyAsync(string familyId, CreateDailySchedulePresetRequestDTO dto)
    {
        var path = $"{Base(familyId)}/daily";
        return await Process(() => _httpClientService.PostAsync<CreateDailySchedulePresetRequestDTO, DailySchedulePresetDTO>(path, dto));
    }

    public async Task<DailySchedulePresetDTO> UpdateDailyAsync(string familyId, string presetId, UpdateDailySchedulePresetRequestDTO dto)
    {
        // The same path serves update and delete, e.g. family "f1" and preset "p1" give
        // "v2/families/f1/schedule-presets/daily/p1".
        var path = $"{Base(familyId)}/daily/{Uri.EscapeDataString(presetId)}";
        return await Process(() => _httpClientService.PutAsync<UpdateDailySchedulePresetRequestDTO, DailySchedulePresetDTO>(path, dto));
    }

    public async Task DeleteDailyAsync(string familyId, string presetId)
    {
        var path = $"{Base(familyId)}/daily/{Uri.EscapeDataString(presetId)}";
        // The processed result is discarded, so the task completes once processing finishes.
        await Process<object>(() => _httpClientService.DeleteAsync<object>(path));
    }

    public async Task<WeeklySchedulePresetDTO> CreateWeeklyAsync(string familyId, CreateWeeklySchedulePresetRequestDTO dto)
    {
        var path = $"{Base(familyId)}/weekly";
        return await Process(() => _httpClientService.PostAsync<CreateWeeklySchedulePresetRequestDTO, WeeklySchedulePresetDTO>(path, dto));
    }

    public async Task<WeeklySchedulePresetDTO> UpdateWeeklyAsync(string familyId, string presetId, UpdateWeeklySchedulePresetRequestDTO dto)
    {
        var path = $"{Base(familyId)}/weekly/{Uri.EscapeDataString(presetId)}";
        return await Process(() => _httpClientService.PutAsync<UpdateWeeklySchedulePresetRequestDTO, WeeklySchedulePresetDTO>(path, dto));
    }

    public async Task DeleteWeeklyAsync(string familyId, string presetId)
    {
        var path = $"{Base(familyId)}/weekly/{Uri.EscapeDataString(presetId)}";
        await Process<object>(() => _httpClientService.DeleteAsync<object>(path));
    }

    public async Task<SchedulePresetApplyResultDTO> ApplyWeeklyAsync(string familyId, string presetId,
        ApplyWeeklySchedulePresetRequestDTO dto)
    {
        // Apply posts to the preset's own "/apply" sub-path and returns an apply-result DTO rather
        // than the preset itself.
        var path = $"{Base(familyId)}/weekly/{Uri.EscapeDataString(presetId)}/apply";
        return await Process(() => _httpClientService.PostAsync<ApplyWeeklySchedulePresetRequestDTO, SchedulePresetApplyResultDTO>(path, dto));
    }

    /// <summary>
    /// Because the HTTP call is wrapped in a lambda, the request starts only when ProcessAsync
    /// invokes the delegate, and its result is returned as is.
    /// </summary>
    private async Task<T> Process<T>(Func<Task<ResponseWrapper<T>>> request)
        => await _postRequestService.ProcessAsync(request);
}
