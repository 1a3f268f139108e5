using System.Text.Json.Serialization;

namespace AlriTra.Core.Services.DTO.V2.Overview
{
    /// <summary>
    /// The family the overview was built for.
    /// </summary>
    public sealed class OverviewFamilyDTO
    {
        [JsonPropertyName("familyId")]
        public string FamilyId { get; set; } = string.Empty;
        [JsonPropertyName("name")]
        public string Name { get; set; } = string.Empty;
    }
}
