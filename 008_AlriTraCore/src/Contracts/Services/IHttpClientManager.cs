/*
 * Contract that owns an HttpClient and its authentication headers, which can be set from a token
 * or removed.
 */
namespace AlriTra.Core.Contracts.Services;

public interface IHttpClientManager
{
    HttpClient GetClient();

    void UpdateAuthenticationHeaders(string token);

    void RemoveAuthenticationHeaders();
}
