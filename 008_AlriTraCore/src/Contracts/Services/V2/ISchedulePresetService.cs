/*
 * Declares family-scoped operations on daily and weekly schedule presets: one call lists both
 * kinds, each kind can be created, updated and deleted, and a weekly preset can be applied,
 * returning an apply result. Every call takes the family id first, and update, delete and apply
 * also take a preset id.
 */
using AlriTra.Core.Services.DTO.V2.SchedulePresets;

namespace AlriTra.Core.Contracts.Services.V2;

public interface ISchedulePresetService
{
    Task<SchedulePresetListDTO> GetPresetsAsync(string familyId);
    Task<DailySchedulePresetDTO> CreateDailyAsync(string familyId, CreateDailySchedulePresetRequestDTO dto);
    Task<DailySchedulePresetDTO> UpdateDailyAsync(string familyId, string presetId, UpdateDailySchedulePresetRequestDTO dto);
    Task DeleteDailyAsync(string familyId, string presetId);
    Task<WeeklySchedulePresetDTO> CreateWeeklyAsync(string familyId, CreateWeeklySchedulePresetRequestDTO dto);
    Task<WeeklySchedulePresetDTO> UpdateWeeklyAsync(string familyId, string presetId, UpdateWeeklySchedulePresetRequestDTO dto);
    Task DeleteWeeklyAsync(string familyId, string presetId);
    Task<SchedulePresetApplyResultDTO> ApplyWeeklyAsync(string familyId, string presetId, ApplyWeeklySchedulePresetRequestDTO dto);
}
