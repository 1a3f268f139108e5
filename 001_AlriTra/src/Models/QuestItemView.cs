namespace AlriTra.Models;

using System;
using System.Collections.Generic;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using AlriTra.Helpers;

/// <summary>
/// One row in the kid's quest list, pre-computed so the view area only binds, per the XAML
/// conventions. The underlying <see cref="ChoreRewardItem"/> is kept for the actions.
/// </summary>
public partial class ChildQuestRow : ObservableObject
{
    private ChoreRewardItem _chore;

    public ChildQuestRow(ChoreRewardItem chore, DateTime utcNow)
    {
        _chore = chore;
        // The relative texts are observable fields, so they start empty until this runs.
        RefreshRelativeTimes(utcNow);
    }

    public ChoreRewardItem Chore => _chore;
    public string Id => _chore.Id;
    public string Title => _chore.Title;
    public string RewardText => QuestFormat.Reward(_chore.RewardLimitType, _chore.RewardMinutes);
    public string RewardGlyph => QuestFormat.RewardGlyph(_chore.RewardLimitType);

    /// <summary>
    /// The quest's effort tier, uppercased here rather than in XAML, because WinUI does not
    /// transform text on the way out.
    /// </summary>
    public string TierLabel => _chore.EffortTier.ToUpperInvariant();

    /// <summary>
    /// The quest's XP on the card itself ("+15 XP"). A quest without XP shows nothing here
    /// rather than a bare "+0 XP".
    /// </summary>
    public string XpText => _chore.XpValue > 0 ? "+" + _chore.XpValue + " XP" : string.Empty;
    public bool HasXp => _chore.XpValue > 0;

    /// <summary>"Every 2 days" and the like; empty on a quest that recurs on no fixed schedule.</summary>
    public string RepeatText => _chore.RepeatText;
    public bool HasRepeat => !string.IsNullOrEmpty(_chore.RepeatText);

    /// <summary>
    /// What the parent said about the quest, shown back to the kid.
    /// </summary>
    public string Feedback => _chore.ParentFeedback;
    public bool HasFeedback => _chore.HasParentFeedback;

    /// <summary>Refresh in place so an open list does not jump or collapse on every refresh.</summary>
    public void Refresh(ChoreRewardItem chore, DateTime utcNow)
    {
        // The row is reused, so every derived property is raised by hand; a new property left off
        // this list goes stale on refresh.
        _chore = chore;
        OnPropertyChanged(nameof(Title));
        OnPropertyChanged(nameof(RewardText));
        OnPropertyChanged(nameof(RewardGlyph));
        OnPropertyChanged(nameof(TierLabel));
        OnPropertyChanged(nameof(XpText));
        OnPropertyChanged(nameof(HasXp));
        OnPropertyChanged(nameof(RepeatText));
        OnPropertyChanged(nameof(HasRepeat));
        OnPropertyChanged(nameof(Feedback));
        OnPropertyChanged(nameof(HasFeedback));
        // The reference changes, so the "ago" texts are rebuilt against the new timestamps too.
        RefreshRelativeTimes(utcNow);
    }

    /// <summary>Separate from <see cref="Refresh"/> so a wall-clock tick can recompute "2 min ago".</summary>
    public void RefreshRelativeTimes(DateTime utcNow)
    {
        // Falls back to CreatedAt when the quest has no completion time yet.
        TurnedInText = "Turned in " + QuestFormat.Ago(_chore.CompletedAt ?? _chore.CreatedAt, utcNow);
        // Falls back rejection, then completion, then creation, so the text always has a time to
        // show.
        DeniedText = "Denied " + QuestFormat.Ago(_chore.RejectedAt ?? _chore.CompletedAt ?? _chore.CreatedAt, utcNow);
    }

    [ObservableProperty]
    private string _turnedInText = string.Empty;

    [ObservableProperty]
    private string _deniedText = string.Empty;
}

/// <summary>
/// The quests the parent approved, with the gaming and screen minutes they add up to.
/// </summary>
public sealed class ApprovalCelebration
{
    public ApprovalCelebration(IReadOnlyList<ChildQuestRow> quests)
    {
        Quests = quests;
    }

    public IReadOnlyList<ChildQuestRow> Quests { get; }

    /// <summary>"Approved" for one quest, otherwise the quest count followed by "approved".</summary>
    public string Title => Quests.Count == 1 ? "Approved" : QuestFormat.Quests(Quests.Count) + " approved";
    public string Subtitle => Quests.Count == 1
        ? "Your parent approved your quest. The time is in your bank."
        : "Your parent approved your quests. The time is in your bank.";

    /// <summary>
    /// Any limit type that is not gaming time counts as screen time, so the two sums together cover
    /// every quest.
    /// </summary>
    public int GameMinutes => Quests.Where(q => QuestFormat.IsGamingTime(q.Chore.RewardLimitType)).Sum(q => q.Chore.RewardMinutes);
    public int ScreenMinutes => Quests.Where(q => !QuestFormat.IsGamingTime(q.Chore.RewardLimitType)).Sum(q => q.Chore.RewardMinutes);
}

/// <summary>
/// The quests being edited.
/// </summary>
public sealed record QuestEditRequest(IReadOnlyList<ChoreRewardItem> Chores);
