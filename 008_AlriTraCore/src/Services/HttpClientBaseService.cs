/*
 * Sends each API call with a bearer token, retries it once after a 401 when the token service
 * rotates the rejected token, and turns exceptions other than cancellation into wrapped results.
 * Subclasses pass RequestAsync a delegate that issues the call on the client from
 * IHttpClientManager. The ResponseWrapper then carries either the server's status or a locally
 * built 503, 500 or 401. When auth fails, a child user gets a local-auth fallback. Other users
 * have their stored tokens removed and UnauthorizedEvent raised.
 */
using ApplicationInsights.Core.Interfaces;
using AlriTra.Core.Client.Contracts;
using AlriTra.Core.Client.Helpers;
using AlriTra.Core.Exceptions;
using AlriTra.Core.Events;
using AlriTra.Core.Contracts.Services;
using System.Net;
using B2C.Definitions.Types;

namespace AlriTra.Core.Services
{
    public class HttpClientBaseService
    {
        private readonly ITokenService _tokenService;
        private readonly ITokenStorageService _tokenStorageService;
        private readonly ILoggerService _logger;
        /// <summary>
        /// Lazy, so the current-user service is resolved only when IsCurrentUserChild first needs
        /// it.
        /// </summary>
        private readonly Lazy<ICurrentUserService> _currentUserService;
        private readonly IHttpClientManager _httpClientManager;

        public event EventHandler<UnauthorizedEventArg>? UnauthorizedEvent;

        protected HttpClient HttpClient => _httpClientManager.GetClient();

        protected HttpClientBaseService(
            IHttpClientManager httpClientManager,
            ITokenService tokenService,
            ITokenStorageService tokenStorageService,
            ILoggerService logger,
            Lazy<ICurrentUserService> currentUserService)
        {
            _httpClientManager = httpClientManager;
            _tokenService = tokenService;
            _tokenStorageService = tokenStorageService;
            _logger = logger;
            _currentUserService = currentUserService;
        }

        /// <summary>
        /// The request is a delegate so that it can be issued a second time after rotation. With
        /// isAnonymousRequest set, an invalid token is not rotated, and a 401 leads to the
        /// unauthorized path instead of a retry.
        /// </summary>
        protected async Task<ResponseWrapper<T>> RequestAsync<T>(
            Func<Task<HttpResponseMessage>> request,
            bool isAnonymousRequest = false)
        {
            try
            {
                var tokenIsValid = _tokenService.IsCurrentTokenValid();
                var hasAuthHeaders = HttpClient.DefaultRequestHeaders.Authorization != null;

                // When the token is valid but no Authorization header is set, as after
                // RemoveAuthenticationHeaders, the stored access token is attached; this happens
                // for anonymous requests too.
                if (!isAnonymousRequest && !tokenIsValid)
                {
                    await _tokenService.RotateAsync();
                }
                else if (tokenIsValid && !hasAuthHeaders)
                {
                    var token = _tokenStorageService.RetrieveAccessToken();
                    UpdateAuthenticationHeaders(token);
                }

                var httpResponse = await request();
                var response = await ProcessResponse<T>(httpResponse);

                if (response.HttpResponseMessage.StatusCode != HttpStatusCode.Unauthorized)
                    return response;

                // The handler below catches this throw. For an anonymous request it skips the
                // child fallback, removes tokens and raises UnauthorizedEvent with cause
                // AnonymousRequestServerRejected.
                if (isAnonymousRequest)
                    throw new UnauthorizedException(UnauthorizedExceptionType.AnonymousRequestServerRejected);

                // The token sent with the rejected request is preferred, because the client's
                // default header may no longer hold it.
                var rejectedToken = httpResponse.RequestMessage?.Headers.Authorization?.Parameter
                                    ?? HttpClient.DefaultRequestHeaders.Authorization?.Parameter;

                // One retry at most, and only when rotation reports success; otherwise the first
                // 401 response falls through.
                if (await _tokenService.RotateAfterRejectionAsync(rejectedToken))
                {
                    httpResponse = await request();
                    response = await ProcessResponse<T>(httpResponse);
                }

                // A 401 that is still present here is returned unchanged for non-child users,
                // without removing tokens or raising UnauthorizedEvent.
                if (response.HttpResponseMessage.StatusCode == HttpStatusCode.Unauthorized)
                {
                    _logger.LogEvent("ApiUnauthorizedWithFreshToken");
                    if (IsCurrentUserChild())
                        return LocalAuthFallback<T>();
                }

                return response;
            }
            catch (OperationCanceledException)
            {
                // Cancellation propagates to the caller, including HttpClient timeouts, which
                // surface as TaskCanceledException.
                throw;
            }
            catch (TransientAuthException tex)
            {
                _logger.LogException(tex);
                // An inner TokenStorageException gives the local-auth fallback; any other inner
                // cause gives a synthetic 503 that has no request message.
                return tex.InnerException is TokenStorageException
                    ? LocalAuthFallback<T>()
                    : HttpError<T>(HttpStatusCode.ServiceUnavailable);
            }
            catch (Exception ex) when (ex is UnauthorizedAccessException or UnauthorizedException)
            {
                _logger.LogException(ex);
                // If the child check throws, it reports false, so this path removes the tokens.
                if (!isAnonymousRequest && IsCurrentUserChild())
                    return LocalAuthFallback<T>();

                _tokenStorageService.RemoveTokens();
                return OnUnauthorizedThrown<T>(ex);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return HttpError<T>(HttpStatusCode.InternalServerError);
            }
        }

        public void UpdateAuthenticationHeaders(string token)
            => _httpClientManager.UpdateAuthenticationHeaders(token);

        public void RemoveAuthenticationHeaders()
            => _httpClientManager.RemoveAuthenticationHeaders();

        private async Task<ResponseWrapper<T>> ProcessResponse<T>(HttpResponseMessage response)
        {
            // Content stays default for non-success statuses and for successful responses whose
            // body is empty or whitespace, such as a 204.
            if (response.IsSuccessStatusCode)
            {
                // When T is HttpResponseMessage, the response itself becomes the content and its
                // body is left unread.
                if (typeof(T) == typeof(HttpResponseMessage))
                    return new ResponseWrapper<T> { Content = (T)(object)response, HttpResponseMessage = response };

                var content = await response.Content.ReadAsStringAsync();
                if (!string.IsNullOrWhiteSpace(content))
                    return new ResponseWrapper<T>
                    {
                        Content = JsonHandler.Deserialize<T>(content),
                        HttpResponseMessage = response
                    };
            }

            return new ResponseWrapper<T> { HttpResponseMessage = response };
        }

        private ResponseWrapper<T> HttpError<T>(HttpStatusCode httpStatusCode)
            => new() { HttpResponseMessage = new HttpResponseMessage(httpStatusCode) };

        /// <summary>
        /// IsLocalAuthFallback lets callers tell this apart from a real or synthetic 503.
        /// </summary>
        private static ResponseWrapper<T> LocalAuthFallback<T>()
            => new() { HttpResponseMessage = new HttpResponseMessage(HttpStatusCode.ServiceUnavailable), IsLocalAuthFallback = true };

        protected virtual ResponseWrapper<T> OnUnauthorizedThrown<T>(Exception ex)
        {
            // An UnauthorizedException with a Type set reports that enum name; anything else
            // reports its type name, e.g. UnauthorizedAccessException.
            var cause = ex is UnauthorizedException ue && ue.Type is { } type
                ? type.ToString()
                : ex.GetType().Name;

            UnauthorizedEvent?.Invoke(this, new UnauthorizedEventArg { Cause = cause });
            return HttpError<T>(HttpStatusCode.Unauthorized);
        }

        private bool IsCurrentUserChild()
        {
            try
            {
                return _currentUserService.Value.IsChild();
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return false;
            }
        }
    }
}
