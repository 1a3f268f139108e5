/*
 * Contract for the chore-reward lifecycle of one child: listing, reading quest progress, creating,
 * marking done, approving or rejecting, updating and deleting. Every call takes the child user id,
 * and most calls also take a family id.
 */
using AlriTra.Core.Services.DTO.V2.ChoreRewards;

namespace AlriTra.Core.Contracts.Services;

public interface IChoreRewardsService
{
    /// <summary>
    /// status is optional and defaults to null. Progress may come back as null.
    /// </summary>
    Task<List<ChoreRewardDTO>> GetChoresAsync(string childUserId, string familyId, string? status = null);
    Task<QuestProgressDTO?> GetProgressAsync(string childUserId, string familyId);
    Task<ChoreRewardDTO> CreateChoreAsync(string childUserId, CreateChoreRewardRequestDTO dto);
    Task<ChoreRewardDTO> MarkDoneAsync(string childUserId, string choreId, string familyId);
    /// <summary>
    /// Approve and reject take an optional request body that defaults to null, so a caller can act
    /// on a chore without sending extra data.
    /// </summary>
    Task<ChoreRewardDTO> ApproveAsync(string childUserId, string choreId, string familyId, ApproveChoreRewardRequestDTO? dto = null);
    Task<ChoreRewardDTO> RejectAsync(string childUserId, string choreId, string familyId, RejectChoreRewardRequestDTO? dto = null);
    /// <summary>
    /// Create and update take their family context from the DTO rather than from a separate
    /// familyId argument.
    /// </summary>
    Task<ChoreRewardDTO> UpdateChoreAsync(string childUserId, string choreId, UpdateChoreRewardRequestDTO dto);
    Task DeleteChoreAsync(string childUserId, string choreId, string familyId);
}
