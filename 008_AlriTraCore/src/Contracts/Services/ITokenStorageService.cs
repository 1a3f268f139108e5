/*
 * Contract for storing the access and refresh tokens together or separately, reading them back as
 * nullable values, and removing them together or one at a time.
 */
using AlriTra.Core.Services.DTO.Auth;

namespace AlriTra.Core.Contracts.Services;

public interface ITokenStorageService
{
    void StoreTokens(Tokens tokens);
    void StoreAccessToken(string accesToken);
    void StoreRefreshToken(string refreshToken);
    Tokens? RetrieveTokens();
    string? RetrieveAccessToken();
    string? RetrieveRefreshToken();
    void RemoveTokens();
    void RemoveAccessToken();
    void RemoveRefreshToken();
}
