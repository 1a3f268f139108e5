/*
 * Contract for the app's HTTP layer. Each verb returns its result inside a ResponseWrapper, a
 * token sets or clears the authentication headers, and UnauthorizedEvent lets listeners react to
 * rejected calls. Every request method takes an optional isAnonymousRequest flag that defaults to
 * null.
 */
using AlriTra.Core.Client.Contracts;
using AlriTra.Core.Events;

namespace AlriTra.Core.Contracts.Services;

public interface IHttpClientService
{
    event EventHandler<UnauthorizedEventArg> UnauthorizedEvent;
    void UpdateAuthenticationHeaders(string token);
    void RemoveAuthenticationHeaders();
    Task<ResponseWrapper<T>> GetAsync<T>(string path, bool? isAnonymousRequest = default);

    /// <summary>
    /// The same GET as the overload above, with a caller-supplied CancellationToken placed before
    /// the optional flag.
    /// </summary>
    Task<ResponseWrapper<T>> GetAsync<T>(string path, CancellationToken cancellationToken, bool? isAnonymousRequest = default);

    /// <summary>
    /// GetFreshAsync has the same shape as GetAsync, so callers pick one or the other by name
    /// rather than by a parameter.
    /// </summary>
    Task<ResponseWrapper<T>> GetFreshAsync<T>(string path, bool? isAnonymousRequest = default);

    Task<ResponseWrapper<T>> GetFreshAsync<T>(string path, CancellationToken cancellationToken, bool? isAnonymousRequest = default);

    /// <summary>
    /// This single-type PostAsync hands back the raw HttpResponseMessage inside the wrapper, while
    /// the two-type overload gives a typed R.
    /// </summary>
    Task<ResponseWrapper<HttpResponseMessage>> PostAsync<T>(string path, T body, bool? isAnonymousRequest = default);

    Task<ResponseWrapper<R>> PostAsync<T, R>(string path, T body, bool? isAnonymousRequest = default);

    /// <summary>
    /// PostOnlineOnlyAsync is the only post that takes a CancellationToken, and the token is
    /// required here rather than defaulted.
    /// </summary>
    Task<ResponseWrapper<HttpResponseMessage>> PostOnlineOnlyAsync<T>(string path, T body, CancellationToken cancellationToken, bool? isAnonymousRequest = default);

    Task<ResponseWrapper<T>> PutAsync<T>(string path, T body, bool? isAnonymousRequest = default);

    Task<ResponseWrapper<R>> PutAsync<T, R>(string path, T body, bool? isAnonymousRequest = default);

    Task<ResponseWrapper<R>> PatchAsync<T, R>(string path, T body, bool? isAnonymousRequest = default);
    Task<ResponseWrapper<T>> DeleteAsync<T>(string path, bool? isAnonymousRequest = default);
}
