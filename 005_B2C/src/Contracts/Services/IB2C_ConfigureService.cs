/*
 * Contract that supplies header dictionaries for client-credential, user-password, refresh-token
 * and password-reset requests, plus endpoint URL strings; GetUserEndpoint's user id is optional
 * and defaults to null.
 */
namespace B2C.Contracts.Services;

public interface IB2C_ConfigureService
{
    Dictionary<string, string> GetClientCredentialsHeaders();
    Dictionary<string, string> GetUserCredentialsHeaders(string email, string password);
    Dictionary<string, string> GetUserRefreshTokenCredentialsHeaders(string refreshToken);
    Dictionary<string, string> GetPasswordResetPolicyHeaders(string email);

    string GetAzureAdTokenEndpoint();
    string GetB2CAuthEndpoint();
    string GetUserEndpoint(string userId = null);
    string GetUserByEmailEndpoint(string email);
    string GetB2CPasswordResetEndpoint();
}
