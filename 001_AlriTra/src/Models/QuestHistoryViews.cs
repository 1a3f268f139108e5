namespace AlriTra.Models;

using System.Collections.Generic;
using AlriTra.Helpers;

/// <summary>
/// One day of the kid's recent quest history, pre-sorted so the view only binds.
/// </summary>
public sealed class QuestHistoryGroup
{
    /// <summary>
    /// Rows are kept as given; any ordering happens before construction.
    /// </summary>
    public QuestHistoryGroup(string label, IReadOnlyList<QuestHistoryRow> rows)
    {
        Label = label;
        Rows = rows;
    }

    public string Label { get; }

    public IReadOnlyList<QuestHistoryRow> Rows { get; }
}

/// <summary>
/// One finished quest, pre-formatted for the card.
/// </summary>
public sealed class QuestHistoryRow
{
    public QuestHistoryRow(ChoreRewardItem chore)
    {
        Chore = chore;
    }

    public ChoreRewardItem Chore { get; }

    public string Title => Chore.Title;
    /// <summary>
    /// Child name and formatted reward joined by a middle dot, e.g. the child's name then the
    /// reward text.
    /// </summary>
    public string MetaText => Chore.ChildName + " · " + QuestFormat.Reward(Chore.RewardLimitType, Chore.RewardMinutes);
    public bool IsApproved => Chore.IsApproved;
    /// <summary>
    /// Anything not approved reads as "Denied"; there is no pending state on this row.
    /// </summary>
    public string StatusText => Chore.IsApproved ? "Approved" : "Denied";
}
