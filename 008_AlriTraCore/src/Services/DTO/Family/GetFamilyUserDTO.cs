/*
 * Immutable positional record for a family user, including their family's id and name.
 */
using System.Diagnostics.CodeAnalysis;

namespace AlriTra.Core.Services.DTO.Family
{
    [ExcludeFromCodeCoverage]
    public record GetFamilyUserDTO(string Id, string UserId,  string Name, string Email, string Role, string UserName, string FamilyId, string FamilyName);

}
