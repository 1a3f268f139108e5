/*
 * Maps a family user ID and a family ID from JSON; either may be null.
 */
namespace AlriTra.Core.Services.DTO.User;

using System.Text.Json.Serialization;

public class UserFamilyDTO
{
    [JsonPropertyName("familyUserID")]
    public string? FamilyUserID { get; set; }

    [JsonPropertyName("familyId")]
    public string? FamilyId { get; set; }
}
