namespace AlriTra.Core.Models.LandingCache;

/// <summary>
/// A family member in the parent overview's child list. Role holds the FamilyRole description
/// text, e.g. "Child".
/// </summary>
public sealed class ChildMemberSnapshot
{
    public string UserId { get; set; } = string.Empty;

    public string Name { get; set; } = string.Empty;

    public string Email { get; set; } = string.Empty;

    public string Role { get; set; } = string.Empty;

    public string ProfilePictureUrl { get; set; } = string.Empty;
}
