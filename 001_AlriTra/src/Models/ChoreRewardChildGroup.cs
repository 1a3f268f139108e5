/*
 * One child's row in the parent overview: identity, quest progress, observable balance and weekly
 * minute counts, and the child's chores. Changing either balance also raises change notice for its
 * display text. The chore-derived properties are computed on each read and raise no notice
 * themselves.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using AlriTra.Core.Services.DTO.V2.ChoreRewards;

namespace AlriTra.Models;

/// <summary>
/// One child's row in the parent chore + reward overview.
/// </summary>
#pragma warning disable CS0169
public partial class ChoreRewardChildGroup : ObservableObject
{
    public string UserId { get; set; } = string.Empty;

    public string Name { get; set; } = string.Empty;

    public QuestProgressDTO? Progress { get; set; }

    /// <summary>
    /// NotifyPropertyChangedFor makes the generated setter also announce
    /// ScreenTimeBalanceDisplayText, so bound text refreshes.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ScreenTimeBalanceDisplayText))]
    private int _screenTimeBalanceMinutes;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(GameTimeBalanceDisplayText))]
    private int _gameTimeBalanceMinutes;

    [ObservableProperty]
    private int _screenTimeThisWeekMinutes;

    [ObservableProperty]
    private int _gameTimeThisWeekMinutes;

    /// <summary>
    /// For example, 1 gives "1 min", 0 gives "0 min" and 45 gives "45 min".
    /// </summary>
    public string ScreenTimeBalanceDisplayText =>
        ScreenTimeBalanceMinutes == 1 ? "1 min" : $"{ScreenTimeBalanceMinutes} min";

    public string GameTimeBalanceDisplayText =>
        GameTimeBalanceMinutes == 1 ? "1 min" : $"{GameTimeBalanceMinutes} min";

    public ObservableCollection<ChoreRewardItem> Chores { get; set; } = new();

    /// <summary>
    /// This is a lazy filter, run again on each enumeration, with an exact, case-sensitive status
    /// match.
    /// </summary>
    public IEnumerable<ChoreRewardItem> PendingApprovalChores =>
        Chores.Where(c => c.Status == "PendingApproval");

    public bool HasChores => Chores.Count > 0;

    /// <summary>
    /// A generated observable flag marking this child as chosen for assignment.
    /// </summary>
    [ObservableProperty]
    private bool _isSelectedForAssign;
}
