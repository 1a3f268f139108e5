/*
 * Records carrying a parent password to check, one of them with a user id.
 */
using System.Diagnostics.CodeAnalysis;

namespace AlriTra.Core.Services.DTO.FamilyUser
{
    [ExcludeFromCodeCoverage]
    public record VerifyParentPasswordDTO(string UserId, string Password);

    [ExcludeFromCodeCoverage]
    public record VerifyParentExitDTO(string Password);
}
