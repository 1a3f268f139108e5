/*
 * Body for approving a chore reward, with optional feedback under the key "feedback".
 */
using System.Text.Json.Serialization;

namespace AlriTra.Core.Services.DTO.V2.ChoreRewards;

public sealed class ApproveChoreRewardRequestDTO {
  [JsonPropertyName("feedback")]
  public string? Feedback { get; set; }
}
