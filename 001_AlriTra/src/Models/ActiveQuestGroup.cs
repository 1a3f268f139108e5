namespace AlriTra.Models;

using System.Collections.Generic;
using System.Linq;
using AlriTra.Helpers;

/// <summary>
/// One quest that the parent assigned to several kids, since a chore's children share everything
/// but the name. It renders as one tile giving every child credit at once, rather than N
/// duplicate tiles that all award on the same tap.
/// </summary>
public sealed class ActiveQuestGroup
{
    /// <summary>
    /// Chores must be non-empty: Title and RewardText read Chores[0], so an empty list throws on
    /// first binding rather than here.
    /// </summary>
    public ActiveQuestGroup(IReadOnlyList<ChoreRewardItem> chores)
    {
        Chores = chores;
        // One avatar per chore in the same order, so a child assigned twice gets two avatars.
        Avatars = chores.Select(c => new QuestAvatar(c.ChildName)).ToList();
    }

    /// <summary>The quests in this group. There is always at least one.</summary>
    public IReadOnlyList<ChoreRewardItem> Chores { get; }

    /// <summary>Initial avatars for the kids, stacked under the quest mark.</summary>
    public IReadOnlyList<QuestAvatar> Avatars { get; }

    /// <summary>
    /// Title and reward come from the first chore only; the group assumes its chores share them.
    /// </summary>
    public string Title => Chores[0].Title;
    public string RewardText => QuestFormat.Reward(Chores[0].RewardLimitType, Chores[0].RewardMinutes);

    /// <summary>
    /// Every assigned kid, used for the tile's automation name.
    /// </summary>
    public string AssignedNames =>
        QuestFormat.JoinNames(Chores.Select(c => c.ChildName).ToList());
}
