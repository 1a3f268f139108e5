/*
 * Empty response type for adding a family member, with no fields.
 */
using System.Diagnostics.CodeAnalysis;

namespace AlriTra.Core.Services.DTO.Family
{
    [ExcludeFromCodeCoverage]
    public class AddMemberResponseDTO
    {
    }
}
