using AlriTra.Core.Models.Family;

namespace AlriTra.ViewModels;

/// <summary>
/// Represents an item of Child filter for the TimeTracking
/// </summary>
public sealed class ChildFilterItem
{
    public string DisplayName { get; }
    public FamilyMember? Member { get; }

    private ChildFilterItem(string displayName, FamilyMember? member)
    {
        DisplayName = displayName;
        Member = member;
    }

    /// <summary>
    /// A null Member marks the entry that stands for all children rather than one child.
    /// </summary>
    public static ChildFilterItem AllChildren(string displayName) => new(displayName, null);

    /// <summary>
    /// The shown name always comes from the member's own name.
    /// </summary>
    public static ChildFilterItem ForChild(FamilyMember member) => new(member.Name, member);
}
