namespace AlriTra.Contracts.Services;

public interface IAuthService
{
    bool GetIsUserAuthenticated();
    event Action AuthStatusChanged;
    /// <summary>
    /// Two separate checks exist alongside GetIsUserAuthenticated.
    /// </summary>
    bool IsAuthenticated();
    Task Login(string username, string password);
    /// <summary>
    /// Logs out without checking credentials. LogoutAuthorized is the credential-checked path.
    /// </summary>
    Task Logout(LogoutReason reason);
    /// <summary>
    /// Authenticates the supplied parent credentials and, only on success, performs the
    /// logout. Returns true on successful authorization and completed logout; false otherwise.
    /// </summary>
    Task<bool> LogoutAuthorized(string parentUserId, string parentPassword);
    Task Register(string username, string password);
    /// <summary>
    /// The name keeps its spelling, and callers bind to it as written.
    /// </summary>
    Task InvokekAuthentication();
    Task InitiatePasswordResetAsync(string email);
    Task ResendConfirmationEmailAsync(string email);
    /// <summary>
    /// Re-installs the per-user vault lookup from the current bearer token.
    /// </summary>
    void RepairVaultLookupFromBearerToken();
}
