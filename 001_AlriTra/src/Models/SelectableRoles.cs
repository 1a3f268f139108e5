using AlriTra.Core.Models.Family;

namespace AlriTra.Models;

public static class SelectableRoles
{
    /// <summary>
    /// Full set of roles a family member can be assigned.
    /// </summary>
    public static readonly List<SelectableRole> Roles =
    [
        new SelectableRole(FamilyRole.FamilyAdmin, "\uE7FC"),
        new SelectableRole(FamilyRole.Parent, "\uE7EE"),
        new SelectableRole(FamilyRole.Child, "\uEA18"),
    ];

    /// <summary>
    /// Invitations offer only adult roles; Child is left out of this list.
    /// </summary>
    public static readonly List<SelectableRole> InvitationRoles =
    [
        new SelectableRole(FamilyRole.FamilyAdmin, "\uE7FC"),
        new SelectableRole(FamilyRole.Parent, "\uE7EE"),
    ];
}
