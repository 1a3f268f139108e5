/*
 * Describes a family member; as a record, instances with the same name, email, role and member id
 * compare equal.
 */
using AlriTra.Core.Models.Family;

namespace AlriTra.ViewModels;

public record User
{
    public string Name { get; set; } = string.Empty;

    public string Email { get; set; } = string.Empty;

    public FamilyRole Role { get; set; } = FamilyRole.UnknownRole;

    public string MemberId { get; set; } = string.Empty;
}
