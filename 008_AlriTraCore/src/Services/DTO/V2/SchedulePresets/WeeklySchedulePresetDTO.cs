using AlriTra.Core.Services.DTO.V2.Settings;

namespace AlriTra.Core.Services.DTO.V2.SchedulePresets
{
    /// <summary>
    /// A saved weekly preset: one slot per day plus the weekly controls. The controls and the
    /// weekly allowance stay null when the server omits them, which readers show as "not set".
    /// </summary>
    public class WeeklySchedulePresetDTO
    {
        public string? Id { get; set; }

        public string Name { get; set; } = string.Empty;

        public string? Description { get; set; }

        public WeeklySchedulePresetSlotDTO[]? Slots { get; set; }

        public SchedulePresetControlV2DTO? DailyLimit { get; set; }

        public SchedulePresetControlV2DTO? AllowedHours { get; set; }

        public WeeklyAllowanceDTO? WeeklyAllowance { get; set; }
    }
}
