namespace AlriTra.Models;

using System;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using AlriTra.Core.Services.DTO.V2.ChoreRewards;
using AlriTra.Helpers;

/// <summary>
/// One day of a kid's quest week, pre-computed for the bar chart. The height is computed
/// against the busiest day here rather than in XAML.
/// </summary>
public sealed class QuestDayBar
{
    /// <summary>The tallest bar, in DIPs. A zero day keeps a small baseline bar rather than a
    /// missing one, which stops the chart collapsing on an empty week.</summary>
    public const double MaxBarHeight = 96;

    public QuestDayBar(string label, int count, int weekMax, bool isToday)
    {
        Label = label;
        Count = count;
        IsToday = isToday;
        // Scaled against the busiest day, floored at 8 so a small count stays visible; zero gets
        // the 4 DIP baseline. With weekMax 6, count 3 gives 48 and count 1 gives 16.
        BarHeight = count == 0 || weekMax == 0 ? 4 : Math.Max(8, MaxBarHeight * count / weekMax);
    }

    /// <summary>The day label.</summary>
    public string Label { get; }
    public int Count { get; }

    /// <summary>Printing "0" under every empty day is noise; an empty day is just a quiet baseline.</summary>
    public string CountText => Count == 0 ? string.Empty : Count.ToString();
    public bool IsToday { get; }
    public double BarHeight { get; }

    /// <summary>"Fri: 3 quests turned in", so a screen reader is not left guessing what "3" means.</summary>
    public string AutomationName => Label + ": " + QuestFormat.Quests(Count) + " turned in";
}

/// <summary>
/// One line of the quest history.
/// </summary>
public sealed class QuestActivityRow
{
    public QuestActivityRow(string title, string status, DateTime at, DateTime utcNow)
    {
        Title = title;
        Status = status;
        At = at;
        // Formatted once at construction; unlike the quest row, this text does not refresh as time
        // passes.
        TimeText = QuestFormat.Ago(at, utcNow);
    }

    public string Title { get; }
    public string Status { get; }
    public DateTime At { get; }
    public string TimeText { get; }
    public string MetaText => Status + " · " + TimeText;

    // Flags for colouring the status pill.
    public bool IsTurnedIn => Status == "Turned in";
    /// <summary>
    /// Exact, case-sensitive matches; a status string that differs in any way leaves every flag
    /// false.
    /// </summary>
    public bool IsApproved => Status == "Approved";
    public bool IsDenied => Status == "Denied";
}
