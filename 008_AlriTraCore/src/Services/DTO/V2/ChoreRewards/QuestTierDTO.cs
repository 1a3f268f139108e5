namespace AlriTra.Core.Services.DTO.V2.ChoreRewards;

/// <summary>
/// One entry of <c>tiers</c> in the quest progress. The client reads nothing from it, so no field
/// is mapped.
/// </summary>
public sealed class QuestTierDTO
{
}
