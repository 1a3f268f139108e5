using B2C.Contracts.DTOs;

namespace B2C.Contracts.Services;

public interface IB2CService
{
    /// <summary>
    /// Creates a user in the Azure AD B2C with the provided email and password. This will also verify and validate the users email and password before creation.
    /// </summary>
    /// <param name="dto">User to be created</param>
    /// <returns>the OID of the created user - Otherwise null </returns>
    Task<string> CreateAsync(CreateB2CUserDTO dto);
    /// <summary>
    /// Sets newPassword directly on the user identified by userId.
    /// </summary>
    Task ResetPasswordAsync(string userId, string newPassword);
    Task DeleteAsync(string userId);
    /// <summary>
    /// Returns whether the email and password can sign in, not an exception.
    /// </summary>
    Task<bool> VerifyUserAsync(string email, string password);
    Task<AzureAdDUser> GetUserByEmailAsync(string email);
    Task UpdateUserEmailAsync(string userId, string newEmail);

    /// <summary>
    /// Signs in with the user's credentials; RefreshTokenAsync later renews the token with the
    /// refresh token from this result.
    /// </summary>
    Task<B2CToken> Authenticate(string email, string password);
    Task<B2CToken> RefreshTokenAsync(string refreshToken);
    Task TriggerPasswordResetFlow(string email);
}
