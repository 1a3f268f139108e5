/*
 * Turns one approved chore reward into fixed display strings for a recent-rewards row.
 */
using AlriTra.Helpers;

namespace AlriTra.Models;

public sealed class RecentRewardRow
{
    public RecentRewardRow(ChoreRewardItem chore, DateTime utcNow)
    {
        Title = chore.Title;
        Glyph = QuestFormat.RewardGlyph(chore.RewardLimitType);
        // The relative time is computed once from utcNow, so this text goes stale unless the row
        // is rebuilt.
        WhenText = $"Approved {QuestFormat.Ago(chore.ApprovedAt, utcNow)}";
        AmountText = chore.RewardShortText;
    }

    public string Title { get; }
    public string Glyph { get; }
    public string WhenText { get; }
    public string AmountText { get; }
    public string AccessibleName => $"{Title}, {AmountText}, {WhenText}";
}
