/*
 * Exposes GET, POST, PUT, PATCH and DELETE as thin wrappers that hand RequestAsync a lambda
 * issuing the call on the shared client. Every verb therefore gets the same token handling, the
 * single retry after a 401 and non-throwing error results. A null isAnonymousRequest is treated as
 * false throughout.
 */
using ApplicationInsights.Core.Interfaces;
using AlriTra.Core.Client.Contracts;
using AlriTra.Core.Contracts.Services;
using System.Net.Http.Json;

namespace AlriTra.Core.Services
{
    public class HttpClientService : HttpClientBaseService, IHttpClientService
    {
        public HttpClientService(
            ILoggerService _logger,
            IHttpClientManager httpClientManager,
            ITokenService tokenService,
            ITokenStorageService tokenStorageService,
            Lazy<ICurrentUserService> currentUserService)
            : base(httpClientManager, tokenService, tokenStorageService, _logger, currentUserService)
        {
        }

        public async Task<ResponseWrapper<T>> GetAsync<T>(string path, bool? isAnonymousRequest = false)
            => await GetAsync<T>(path, CancellationToken.None, isAnonymousRequest);

        /// <summary>
        /// The lambda captures the path and the token, so a retry re-sends the same GET. Cancelling
        /// raises OperationCanceledException, which RequestAsync lets through.
        /// </summary>
        public async Task<ResponseWrapper<T>> GetAsync<T>(string path, CancellationToken cancellationToken, bool? isAnonymousRequest = false)
            => await RequestAsync<T>(() => HttpClient.GetAsync(path, cancellationToken), isAnonymousRequest ?? false);

        /// <summary>
        /// Forwards to GetAsync with the same arguments and does nothing else.
        /// </summary>
        public Task<ResponseWrapper<T>> GetFreshAsync<T>(string path, bool? isAnonymousRequest = false)
            => GetAsync<T>(path, CancellationToken.None, isAnonymousRequest);

        public Task<ResponseWrapper<T>> GetFreshAsync<T>(string path, CancellationToken cancellationToken, bool? isAnonymousRequest = false)
            => GetAsync<T>(path, cancellationToken, isAnonymousRequest);

        /// <summary>
        /// With no response type given, a successful result's content is the HttpResponseMessage
        /// itself, because ProcessResponse passes it through for that type.
        /// </summary>
        public async Task<ResponseWrapper<HttpResponseMessage>> PostAsync<T>(string path, T body, bool? isAnonymousRequest = false)
            => await RequestAsync<HttpResponseMessage>(() => HttpClient.PostAsJsonAsync(path, body), isAnonymousRequest ?? false);

        /// <summary>
        /// On a retry the lambda runs PostAsJsonAsync again, serialising the body into a new
        /// request.
        /// </summary>
        public async Task<ResponseWrapper<R>> PostAsync<T, R>(string path, T body, bool? isAnonymousRequest = false)
            => await RequestAsync<R>(() => HttpClient.PostAsJsonAsync(path, body), isAnonymousRequest ?? false);

        /// <summary>
        /// Same as the single-type PostAsync, except that the cancellation token reaches the HTTP
        /// call.
        /// </summary>
        public async Task<ResponseWrapper<HttpResponseMessage>> PostOnlineOnlyAsync<T>(string path, T body, CancellationToken cancellationToken, bool? isAnonymousRequest = false)
            => await RequestAsync<HttpResponseMessage>(() => HttpClient.PostAsJsonAsync(path, body, cancellationToken), isAnonymousRequest ?? false);

        /// <summary>
        /// T is both the request body type and the type the response body is deserialised into.
        /// </summary>
        public async Task<ResponseWrapper<T>> PutAsync<T>(string path, T body, bool? isAnonymousRequest = false)
            => await RequestAsync<T>(() => HttpClient.PutAsJsonAsync(path, body), isAnonymousRequest ?? false);

        public async Task<ResponseWrapper<R>> PutAsync<T, R>(string path, T body, bool? isAnonymousRequest = false)
            => await RequestAsync<R>(() => HttpClient.PutAsJsonAsync(path, body), isAnonymousRequest ?? false);

        public async Task<ResponseWrapper<R>> PatchAsync<T, R>(string path, T body, bool? isAnonymousRequest = false)
            => await RequestAsync<R>(() => HttpClient.PatchAsJsonAsync(path, body), isAnonymousRequest ?? false);

        /// <summary>
        /// No cancellation token is passed, so only the client's configured timeout bounds the
        /// call.
        /// </summary>
        public async Task<ResponseWrapper<T>> DeleteAsync<T>(string path, bool? isAnonymousRequest = false)
            => await RequestAsync<T>(() => HttpClient.DeleteAsync(path), isAnonymousRequest ?? false);
    }
}
