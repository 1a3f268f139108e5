/*
 * Describes one usage session for a device and OS, with start and end times kept as unparsed
 * strings, plus the owning family id.
 */
namespace AlriTra.Core.Services.DTO.V2.Usage
{
    public class UsageSessionDTO
    {
        public string? DeviceId { get; set; }

        public string? PlatformOS { get; set; }

        public string? StartTime { get; set; }

        public string? EndTime { get; set; }

        /// <summary>Family that owns this usage session.</summary>
        public string FamilyId { get; set; } = string.Empty;
    }
}
