using CommunityToolkit.Mvvm.ComponentModel;
using AlriTra.Helpers;
using AlriTra.Models;

namespace AlriTra.Models;

/// <summary>
/// A child's quest board as the parent sees it: the child's avatar card plus how many of their
/// quests this week are done, still open, or awaiting the parent's check.
/// </summary>
public partial class ChildQuestSummary : ObservableObject
{
    /// <summary>
    /// Name, Initial and the meter label all read from the card, so replacing the card must refresh
    /// them; changes inside the same card instance are not forwarded.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(Name), nameof(Initial), nameof(WeekMeterName))]
    private FamilyMemberCard _card = new();

    public string UserId => Card.UserId;

    public string Name => Card.Name;

    public string WeekMeterName => $"{Card.Name}'s week";

    public string Initial => QuestFormat.Initial(Card.Name);

    /// <summary>
    /// The pending count feeds neither the week total nor the progress figures.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasPending), nameof(PendingText))]
    private int _pendingCount;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(WeekTotal), nameof(WeekProgressPercent), nameof(WeekProgressText))]
    private int _approvedThisWeek;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(WeekTotal), nameof(WeekProgressPercent), nameof(WeekProgressText))]
    private int _openCount;

    [ObservableProperty, NotifyPropertyChangedFor(nameof(EarnedThisWeekText))]
    private int _earnedMinutesThisWeek;

    public bool HasPending => PendingCount > 0;

    public string PendingText => $"{PendingCount} to review";

    /// <summary>Quests this child has this week: done plus still open.</summary>
    public int WeekTotal => ApprovedThisWeek + OpenCount;

    /// <summary>
    /// Guards division by zero when the child has no quests; e.g. 3 approved of 4 gives 75.
    /// </summary>
    public double WeekProgressPercent => WeekTotal == 0 ? 0 : 100.0 * ApprovedThisWeek / WeekTotal;

    public string WeekProgressText =>
        $"{ApprovedThisWeek} of {QuestFormat.Quests(WeekTotal)} this week";

    public string EarnedThisWeekText => QuestFormat.Duration(EarnedMinutesThisWeek) + " earned";
}
