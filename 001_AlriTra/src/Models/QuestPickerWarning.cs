namespace AlriTra.Models;

using CommunityToolkit.Mvvm.ComponentModel;
using AlriTra.Helpers;

/// <summary>
/// One selectable answer to a quest-picker question, pre-built so the panel only binds.
/// <see cref="Glyph"/> is empty where the choice shows no symbol.
/// </summary>
public partial class QuestChoice : ObservableObject
{
    /// <summary>
    /// Glyph defaults to empty, which HasGlyph reads as no symbol.
    /// </summary>
    public QuestChoice(string label, string glyph = "")
    {
        Label = label;
        Glyph = glyph;
    }

    public string Label { get; }
    public string Glyph { get; }
    public bool HasGlyph => !string.IsNullOrEmpty(Glyph);

    /// <summary>
    /// The value the choice stands for, if any.
    /// </summary>
    public string? Value { get; init; }
    /// <summary>
    /// Zero unless set at construction; init-only, so it cannot change after.
    /// </summary>
    public int Minutes { get; init; }

    /// <summary>
    /// The only observable state; Label, Glyph, Value and Minutes are fixed once built.
    /// </summary>
    [ObservableProperty]
    private bool _isSelected;
}

/// <summary>
/// One member of the people row, pre-computed so the panel only binds. The <see cref="Card"/>
/// it was built from is kept.
/// </summary>
public partial class AssignChip : ObservableObject
{
    public AssignChip(FamilyMemberCard card)
    {
        Card = card;
    }

    public FamilyMemberCard Card { get; }
    public string UserId => Card.UserId;
    public string Name => Card.Name;
    public string Initial => QuestFormat.Initial(Card.Name);

    /// <summary>
    /// The quest linked to this member, if any.
    /// </summary>
    public string? ChoreId { get; set; }

    /// <summary>
    /// Disabled rather than hidden: a member whose quest is already turned in keeps the credit
    /// they earned, so the quest can't be changed for them. The tooltip then says so, rather
    /// than the chip simply vanishing.
    /// </summary>
    public bool IsLocked { get; init; }
    public bool IsEnabled => !IsLocked;
    /// <summary>
    /// The tooltip names the member so a disabled chip still explains itself.
    /// </summary>
    public string ToolTip => IsLocked ? Name + " already turned this quest in, so it can't be changed." : Name;

    [ObservableProperty]
    private bool _isSelected;
}
