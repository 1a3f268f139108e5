/*
 * Request body holding a single password string for parent-exit verification.
 */
namespace AlriTra.Core.Services.DTO.V2.User
{
    public record VerifyParentExitDTO(string Password);
}
