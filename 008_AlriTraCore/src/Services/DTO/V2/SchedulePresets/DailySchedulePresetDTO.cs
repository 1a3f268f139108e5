namespace AlriTra.Core.Services.DTO.V2.SchedulePresets
{
    /// <summary>
    /// A saved daily preset. Id, Description and Definition are left null when the server omits
    /// them; readers skip presets without an id and treat a missing definition as an empty day.
    /// </summary>
    public class DailySchedulePresetDTO
    {
        public string? Id { get; set; }

        public string Name { get; set; } = string.Empty;

        public string? Description { get; set; }

        public SchedulePresetDayDTO? Definition { get; set; }
    }
}
