/*
 * JSON shapes for usage sessions: one session with device, platform and start and end times, a
 * single game and screen session pair per user, and a per-user form holding arrays of each.
 */
using Newtonsoft.Json;

namespace AlriTra.Core.Services.DTO.Usage.UsageV2
{
    public class UsageSessionDTO
    {
        [JsonProperty("deviceId")]
        public string DeviceId { get; set; }

        [JsonProperty("platformOS")]
        public string PlatformOS { get; set; }

        /// <summary>
        /// Start and end times are kept as raw strings and are not parsed or checked here.
        /// </summary>
        [JsonProperty("startTime")]
        public string StartTime { get; set; }

        [JsonProperty("endTime")]
        public string EndTime { get; set; }

        /// <summary>
        /// FamilyId here and in both wrapper classes starts as an empty string, so it is not null
        /// when the field is missing from the JSON.
        /// </summary>
        [JsonProperty("familyId")]
        public string FamilyId { get; set; } = string.Empty;
    }


    public class UsageSessionsDTO
    {
        [JsonProperty("userId")]
        public string UserId { get; set; }

        [JsonProperty("gameTimeUsage")]
        public UsageSessionDTO GameTimeUsage { get; set; }

        [JsonProperty("screenTimeUsage")]
        public UsageSessionDTO ScreenTimeUsage { get; set; }

        [JsonProperty("familyId")]
        public string FamilyId { get; set; } = string.Empty;
    }

    public class UsageSessionsListDTO
    {
        [JsonProperty("userId")]
        public string UserId { get; set; }

        [JsonProperty("gameTimeUsages")]
        public UsageSessionDTO[] GameTimeUsages { get; set; }

        [JsonProperty("screenTimeUsages")]
        public UsageSessionDTO[] ScreenTimeUsages { get; set; }

        [JsonProperty("familyId")]
        public string FamilyId { get; set; } = string.Empty;
    }
}
