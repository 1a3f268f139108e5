using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace AlriTra.Core.Services.DTO.V2.Family;

/// <summary>
/// One family in a user's family list; exactly one entry of a list is the active family.
/// HomeLabel, Parents and RuleSummary stay null when the list omits them, and the client then loads
/// them separately.
/// </summary>
public sealed class FamilyInfoDTO {
  [JsonPropertyName("id")]
  public string Id { get; set; } = string.Empty;

  [JsonPropertyName("name")]
  public string Name { get; set; } = string.Empty;

  [JsonPropertyName("isActive")]
  public bool IsActive { get; set; }

  [JsonPropertyName("homeLabel")]
  public string? HomeLabel { get; set; }

  [JsonPropertyName("parents")]
  public List<MemberDetailsDTO>? Parents { get; set; }

  [JsonPropertyName("ruleSummary")]
  public FamilyRuleSummaryDTO? RuleSummary { get; set; }
}
