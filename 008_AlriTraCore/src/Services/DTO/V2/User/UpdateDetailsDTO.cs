using System.ComponentModel.DataAnnotations;

namespace AlriTra.Core.Services.DTO.V2.User
{
    /// <summary>
    /// Request body for updating the authenticated user's own
    /// contact/profile details.
    /// </summary>
    /// <remarks>
    /// Updatable fields are nullable — only the fields the caller actually
    /// wants to change should be supplied. Role is not part of this body;
    /// see <see cref="UpdateUserRoleDTO"/>.
    /// </remarks>
    public record UpdateDetailsDTO(
        [EmailAddress] string? Email = null,
        string? Name = null,
        string? Password = null);
}
