using System.Collections.Generic;
using System.Linq;
using AlriTra.Core.Services.DTO.V2.ChoreRewards;
using AlriTra.Helpers;

namespace AlriTra.Models;

/// <summary>
/// One week on the Rewards weekly streak chart: the week's label, seven streak pips, and how many quests
/// it held. A plain data holder rather than an ObservableObject child.
/// </summary>
public sealed class RewardsWeekRow
{
    public RewardsWeekRow(string label, IReadOnlyList<QuestWeekDayDTO> days, int? quests)
    {
        Label = label;
        // Pips are built once from the days; a new week needs a new row.
        Pips = days.Select((day, i) => new QuestStreakPip(day, i)).ToList();
        // A null count leaves the caption empty instead of showing zero quests.
        CountText = quests is { } count ? count.Quests() : string.Empty;
    }

    public string Label { get; }
    public IReadOnlyList<QuestStreakPip> Pips { get; }
    public string CountText { get; }

    /// <summary>Caption for a week <paramref name="weeksAgo"/> weeks back; 0 is the current week.</summary>
    public static string LabelFor(int weeksAgo) => weeksAgo switch { 0 => "This week", 1 => "Last week", _ => $"{weeksAgo} weeks ago" };
}
