using System.Text.Json.Serialization;

namespace AlriTra.Core.Services.DTO.V2.Family;

/// <summary>Absent limits are sent as em dash (—) per family list API contract.</summary>
public sealed class FamilyRuleSummaryDTO {
  /// <summary>
  /// Each summary defaults to an em dash, so a field missing from the JSON still reads as an absent
  /// limit.
  /// </summary>
  [JsonPropertyName("gameTime")]
  public string GameTime { get; set; } = "—";

  [JsonPropertyName("screenTime")]
  public string ScreenTime { get; set; } = "—";

  [JsonPropertyName("breakCadence")]
  public string BreakCadence { get; set; } = "—";
}
