/*
 * Wraps a "families" JSON array; an absent key leaves an empty list.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace AlriTra.Core.Services.DTO.V2.Family;

public sealed class FamilyListResponseDTO {
  [JsonPropertyName("families")]
  public List<FamilyInfoDTO> Families { get; set; } = new();
}
