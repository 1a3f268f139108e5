namespace AlriTra.Views.Controls;

/// <summary>
/// Coordinates a quest card's removal: play the collapse once every sibling has
/// leapt, then reset the card for reuse.
/// </summary>
internal interface IQuestListExit
{
    /// <summary>
    /// The delay lets sibling cards finish their leap before this card collapses.
    /// </summary>
    Task PlayExitAsync(TimeSpan delay);
    /// <summary>
    /// A card must be reset before reuse, or it keeps its collapsed exit state.
    /// </summary>
    void ResetExit();
}
