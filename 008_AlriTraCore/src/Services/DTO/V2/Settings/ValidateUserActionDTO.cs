/*
 * An immutable request record naming an action to validate, with optional user, application and
 * game context.
 */
using System.ComponentModel.DataAnnotations;

namespace AlriTra.Core.Services.DTO.V2.Settings
{
    public record ValidateUserActionDTO(
        [Required] string Action,
        string? UserId = null,
        string? ApplicationName = null,
        bool? IsGame = null);
}
