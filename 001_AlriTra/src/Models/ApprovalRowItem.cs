using System;
using CommunityToolkit.Mvvm.ComponentModel;
using AlriTra.Helpers;
using AlriTra.Models;

namespace AlriTra.Models;

/// <summary>
/// A completed quest awaiting its parent's check, as the chore-approval page lists it.
/// </summary>
public partial class ApprovalRowItem : ObservableObject
{
    [ObservableProperty]
    private string _turnedInText;

    /// <summary>
    /// The "turned in" caption is computed once from the given clock and only updates on Refresh,
    /// not with passing time.
    /// </summary>
    public ApprovalRowItem(ChoreRewardItem chore, DateTime utcNow)
    {
        _chore = chore;
        _turnedInText = BuildTurnedInText(chore, utcNow);
    }

    private ChoreRewardItem _chore;

    public ChoreRewardItem Chore => _chore;

    public string Id => _chore.Id;

    public string Title => _chore.Title;

    public string ChildName => _chore.ChildName;

    public string Initial => QuestFormat.Initial(_chore.ChildName);

    public string RewardText => QuestFormat.Reward(_chore.RewardLimitType, _chore.RewardMinutes);

    public string RewardGlyph => QuestFormat.RewardGlyph(_chore.RewardLimitType);

    /// <summary>Why the quest left the list, when not by this row's own action.</summary>
    public ApprovalOutcome Outcome { get; set; }

    /// <summary>Re-applies a freshly fetched copy of the same quest without replacing the row.</summary>
    public void Refresh(ChoreRewardItem chore, DateTime utcNow)
    {
        // The row object is kept so bindings and note state survive; every property derived from
        // the chore must be raised here, since they read the field directly.
        _chore = chore;
        OnPropertyChanged(nameof(Chore));
        OnPropertyChanged(nameof(Title));
        OnPropertyChanged(nameof(ChildName));
        OnPropertyChanged(nameof(Initial));
        OnPropertyChanged(nameof(RewardText));
        OnPropertyChanged(nameof(RewardGlyph));
        TurnedInText = BuildTurnedInText(chore, utcNow);
    }

    private static string BuildTurnedInText(ChoreRewardItem chore, DateTime utcNow) =>
        $"{chore.ChildName} · turned in {QuestFormat.Ago(chore.CompletedAt ?? chore.CreatedAt, utcNow)}";

    /// <summary>
    /// Note state is not touched by Refresh, so an open note and its text persist across refetches.
    /// </summary>
    [ObservableProperty]
    private bool _isNoteOpen;

    [ObservableProperty]
    private string _noteText = string.Empty;
}
