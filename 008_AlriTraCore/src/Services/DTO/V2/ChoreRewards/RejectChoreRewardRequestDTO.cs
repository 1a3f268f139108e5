/*
 * Body for rejecting a chore reward; Reason has no explicit JSON name.
 */
namespace AlriTra.Core.Services.DTO.V2.ChoreRewards;

public sealed class RejectChoreRewardRequestDTO {
  public string? Reason { get; set; }
}
