namespace AlriTra.Models;

using AlriTra.Helpers;

/// <summary>
/// One kid's initial over the quest mark. A quest is read at speed, so the avatar is just
/// the kid's initial.
/// </summary>
public sealed record QuestAvatar(string Name)
{
    /// <summary>
    /// Recomputed on each read from Name; the record holds only the name.
    /// </summary>
    public string Initial => QuestFormat.Initial(Name);
}
