/*
 * Holds one selectable effort option: a fixed value, label and description, plus an observable
 * nullable XP and a selection flag. The XP text and HasXp show only for positive XP; null, zero or
 * negative XP gives empty text.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace AlriTra.Models;

/// <summary>
/// One proof-effort option inside <c>ProofPromptDialog</c>, each with its own XP.
/// </summary>
public partial class QuestEffortChoice : ObservableObject
{
    public QuestEffortChoice(string value, string label, string description)
    {
        Value = value;
        Label = label;
        Description = description;
    }

    public string Value { get; }
    public string Label { get; }
    public string Description { get; }

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(XpText), nameof(HasXp))]
    private int? _xp;

    [ObservableProperty]
    private bool _isSelected;

    public bool HasXp => Xp is > 0;
    public string XpText => Xp is > 0 ? $"+{Xp} XP" : string.Empty;
}
