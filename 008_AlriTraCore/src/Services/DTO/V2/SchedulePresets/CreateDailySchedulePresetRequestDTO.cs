namespace AlriTra.Core.Services.DTO.V2.SchedulePresets
{
    /// <summary>
    /// Body for creating a daily preset; UpdateDailySchedulePresetRequestDTO reuses it as is.
    /// </summary>
    public class CreateDailySchedulePresetRequestDTO
    {
        public string Name { get; set; } = string.Empty;

        public string Description { get; set; } = string.Empty;

        public SchedulePresetDayDTO Definition { get; set; } = new SchedulePresetDayDTO();
    }
}
