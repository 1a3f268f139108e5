/*
 * Holds a player's quest progress as observable properties that a view binds to, along with text
 * and percentages derived from them. The constructor and Update both go through Apply, which
 * copies every scalar from the DTO and then syncs the week pips and badges, in place where it can.
 * A change to each scalar also raises the derived properties listed on its field. Properties that
 * depend on the two collections are raised by hand at the end of Apply, because editing a
 * collection does not notify them.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using AlriTra.Core.Services.DTO.V2.ChoreRewards;
using AlriTra.Helpers;

namespace AlriTra.Models;

/// <summary>
/// Wraps a <see cref="QuestProgressDTO"/> with the formatted text a card needs, so the view can
/// bind plainly. Also owns the week pips and collection badges as its own observable children,
/// each synced in place so bindings stay live across refreshes.
/// </summary>
public partial class QuestLevelSummary : ObservableObject
{
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(StreakText), nameof(StreakHelpText))]
    private int _streakDays;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(GoalText), nameof(GoalPercent), nameof(IsGoalReached), nameof(GoalStatusText))]
    private int _goalDone;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(GoalText), nameof(GoalPercent), nameof(HasGoal), nameof(IsGoalReached), nameof(GoalStatusText))]
    private int _goalTarget;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(LevelText), nameof(LevelNumberText), nameof(ToNextText))]
    private int _level;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(XpText))]
    private int _totalXp;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(MeterPercent), nameof(XpText))]
    private int _xpIntoLevel;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(MeterPercent), nameof(XpText))]
    private int _xpForLevel;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ToNextText))]
    private int _xpToNextLevel;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(MeterPercent), nameof(XpText), nameof(ToNextText))]
    private bool _isMaxLevel;

    [ObservableProperty]
    private string _levelName = string.Empty;

    public QuestLevelSummary(QuestProgressDTO progress)
    {
        Pips = new ObservableCollection<QuestStreakPip>();
        Badges = new ObservableCollection<QuestBadge>();
        // Both collections must exist before Apply runs, because SyncPips and SyncBadges read and
        // fill them.
        Apply(progress);
    }

    public ObservableCollection<QuestBadge> Badges { get; }
    public bool HasBadges => Badges.Count > 0;
    public string BadgeCountText => $"{Badges.Count(b => b.Earned)} of {Badges.Count}";

    public ObservableCollection<QuestStreakPip> Pips { get; }
    public bool HasWeek => Pips.Count > 0;

    public bool HasGoal => GoalTarget > 0;
    public string StreakText => StreakDays switch { 0 => "No streak yet", 1 => "1-day streak", _ => $"{StreakDays}-day streak" };
    public string StreakHelpText => Pips.Any(p => p.IsToday && p.TurnedIn) ? "You kept it going today." : "Keep it going — turn in one quest today.";
    public string GoalText => $"{GoalDone} of {GoalTarget.Quests()}";
    /// <summary>
    /// Capped at 100 so that overshooting the goal only fills the bar; for example, 7 done of 5
    /// gives 140, which is shown as 100. A zero target gives 0 rather than dividing by zero.
    /// </summary>
    public double GoalPercent => GoalTarget > 0 ? System.Math.Min(100, 100.0 * GoalDone / GoalTarget) : 0;
    public bool IsGoalReached => GoalTarget > 0 && GoalDone >= GoalTarget;
    public string GoalStatusText => IsGoalReached ? "Goal reached!" : $"{GoalTarget - GoalDone} to go";

    public string LevelText => $"Level {Level}";
    public string LevelNumberText => Level.ToString();
    /// <summary>
    /// At max level, or when the level has no XP span, the meter is full. Otherwise, for example,
    /// 30 XP into a 120-XP level gives 25.
    /// </summary>
    public double MeterPercent => !IsMaxLevel && XpForLevel > 0 ? 100.0 * XpIntoLevel / XpForLevel : 100;
    public string XpText => IsMaxLevel ? $"{TotalXp} XP" : $"{XpIntoLevel} of {XpForLevel} XP";
    public string ToNextText => IsMaxLevel ? "Top level" : $"{XpToNextLevel} XP to level {Level + 1}";

    /// <summary>
    /// This is the refresh entry point and shares its DTO handling with construction.
    /// </summary>
    public void Update(QuestProgressDTO progress) => Apply(progress);

    private void Apply(QuestProgressDTO progress)
    {
        Level = progress.Level;
        LevelName = progress.LevelName;
        TotalXp = progress.TotalXp;
        XpIntoLevel = progress.XpIntoLevel;
        XpForLevel = progress.XpForLevel;
        XpToNextLevel = progress.XpToNextLevel;
        IsMaxLevel = progress.IsMaxLevel;
        StreakDays = progress.StreakDays;
        GoalDone = progress.GoalDone;
        GoalTarget = progress.GoalTarget;
        SyncPips(progress.Week);
        SyncBadges(progress.Badges);
        // These four depend on the collections or on pip state, which no generated setter covers,
        // so they are raised after both syncs finish.
        OnPropertyChanged(nameof(HasBadges));
        OnPropertyChanged(nameof(BadgeCountText));
        OnPropertyChanged(nameof(HasWeek));
        OnPropertyChanged(nameof(StreakHelpText));
    }

    // Sync the week pips in place when the days are unchanged (same days, new state) so the existing
    // pip objects stay bound; rebuild only when the days actually shift.
    private void SyncPips(IReadOnlyList<QuestWeekDayDTO> week)
    {
        // Pips match only when the counts are equal and every date agrees position by position;
        // each existing pip then takes its day's new state and index.
        if (Pips.Count == week.Count && Pips.Select((pip, i) => pip.Date == week[i].Date).All(match => match))
        {
            for (int i = 0; i < week.Count; i++) Pips[i].Apply(week[i], i);
            return;
        }
        // Any difference in count or in dates discards all the pips and builds new ones, so
        // bindings to the old pip objects stop updating.
        Pips.Clear();
        for (int i = 0; i < week.Count; i++) Pips.Add(new QuestStreakPip(week[i], i));
    }

    // Sync the collection badges in place when the list is unchanged (same badges, same/new earned state) so
    // the existing badge objects stay bound across refreshes; rebuild otherwise.
    private void SyncBadges(IReadOnlyList<QuestBadgeDTO> badges)
    {
        // Badges are matched by Key in order and not by earned state, so a badge that becomes
        // earned is still updated in place.
        if (Badges.Count == badges.Count && Badges.Zip(badges).All(pair => pair.Item1.Key == pair.Item2.Key))
        {
            foreach (var (badge, dto) in Badges.Zip(badges)) badge.Apply(dto);
            OnPropertyChanged(nameof(BadgeCountText));
            return;
        }
        Badges.Clear();
        foreach (var badge in badges) Badges.Add(new QuestBadge(badge));
    }
}
