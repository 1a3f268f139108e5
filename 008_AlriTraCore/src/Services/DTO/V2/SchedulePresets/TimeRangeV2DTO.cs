namespace AlriTra.Core.Services.DTO.V2.SchedulePresets
{
    /// <summary>
    /// One allowed window as HH:mm text. The defaults span the whole day, which the preset readers
    /// treat as no restriction.
    /// </summary>
    public class TimeRangeV2DTO
    {
        public string Start { get; set; } = "00:00";

        public string End { get; set; } = "23:59";
    }
}
