using System.Text.Json.Serialization;

namespace AlriTra.Core.Services.DTO.V2.Overview
{
    /// <summary>
    /// A user as shown on the overview: the caller, or a child on a parent's card.
    /// </summary>
    public sealed class OverviewUserDTO
    {
        [JsonPropertyName("userId")]
        public string UserId { get; set; } = string.Empty;
        [JsonPropertyName("name")]
        public string Name { get; set; } = string.Empty;
        [JsonPropertyName("email")]
        public string Email { get; set; } = string.Empty;
        [JsonPropertyName("profilePictureUrl")]
        public string? ProfilePictureUrl { get; set; }
    }
}
