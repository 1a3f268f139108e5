namespace AlriTra.Core.Services.DTO.V2.User
{
    /// <summary>
    /// Request body for changing the authenticated user's password.
    /// </summary>
    public record ChangePasswordDTO(string CurrentPassword, string NewPassword);
}
