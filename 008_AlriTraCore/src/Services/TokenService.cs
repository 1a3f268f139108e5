/*
 * Keeps the access token fresh by posting the stored refresh token to Auth/refreshV2, from a
 * five-minute timer and on demand. RotateAsync and RotateAfterRejectionAsync are serialized by one
 * semaphore; both call PerformTokenRotationAsync. That method sorts failures into
 * TransientAuthException (retry later) and UnauthorizedException; the latter, when created through
 * CreateUnauthorizedException, also clears the refresh token and auth headers. Unexplained 4xx
 * responses are counted and only escalate once both an attempt threshold and a grace period are
 * reached. A successful refresh updates the headers and stored tokens, records the time, and saves
 * the oid and email when the new token carries both.
 */
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Exceptions;
using AlriTra.Core.Services.DTO.Auth;
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using B2C.Definitions.Types;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;

namespace AlriTra.Core.Services
{
    public class TokenService : ITokenService, IDisposable
    {
        private readonly IHttpClientManager _httpClientManager;
        private readonly ITokenStorageService _tokenStorageService;
        private readonly IUserInfoStorageService _userInfoStorageService;
        private readonly IRetryPolicy? _retryPolicy;
        private readonly IConnectivityMonitor? _connectivityMonitor;
        private readonly TimeProvider _timeProvider;

        // An unexplained 4xx on refresh only escalates to a session-ending logout once it has
        // persisted for both a minimum number of attempts and the grace period.
        internal const int PersistentClientErrorMinAttempts = 3;
        internal static readonly TimeSpan PersistentClientErrorGracePeriod = TimeSpan.FromHours(24);

        /// <summary>
        /// These are reset on a success, a 401 or an escalation. Other non-success statuses such as
        /// 5xx, 408 or 429 leave them unchanged.
        /// </summary>
        private DateTimeOffset? _firstClientErrorAt;
        private int _consecutiveClientErrors;

        internal static readonly TimeSpan MinRefreshIntervalAfterRejection = TimeSpan.FromMinutes(5);

        /// <summary>
        /// Held in memory only, so it is null until the first successful refresh in this process.
        /// </summary>
        private DateTimeOffset? _lastSuccessfulRefreshAt;

        private Task? _ongoingTokenRefreshTask;
        private readonly Timer _timer;
        /// <summary>
        /// A token counts as expired five minutes before its exp claim, so it is refreshed ahead of
        /// time.
        /// </summary>
        private static readonly TimeSpan TokenExpiryBuffer = TimeSpan.FromMinutes(5);
        public bool IsRefreshing => _ongoingTokenRefreshTask is { IsCompleted: false };

        /// <summary>
        /// A single permit: only one rotation runs at a time, across both rotate entry points.
        /// </summary>
        private readonly SemaphoreSlim _refreshSemaphore = new(1, 1);

        public TokenService(
            IHttpClientManager httpClientManager,
            ITokenStorageService tokenStorageService,
            IUserInfoStorageService? userInfoStorageService = null,
            IRetryPolicy? retryPolicy = null,
            IConnectivityMonitor? connectivityMonitor = null,
            TimeProvider? timeProvider = null)
        {
            _httpClientManager = httpClientManager;
            _tokenStorageService = tokenStorageService;
            // The null-forgiving operator only silences the nullability warning; the field can
            // still be null, which the check after a successful refresh handles.
            _userInfoStorageService = userInfoStorageService!;
            _retryPolicy = retryPolicy;
            _connectivityMonitor = connectivityMonitor;
            _timeProvider = timeProvider ?? TimeProvider.System;
            // The first tick is after five minutes, then every five minutes; each tick runs
            // TimerCallback on the thread pool and discards the returned task.
            _timer = new Timer(
                _ => _ = Task.Run(() => TimerCallback()),
                null,
                TimeSpan.FromMinutes(5),
                TimeSpan.FromMinutes(5));
        }

        private async Task TimerCallback()
        {
            try
            {
                // Don't attempt to refresh tokens if we're offline — the request would just fail.
                if (_connectivityMonitor is { IsOnline: false })
                {
                    return;
                }

                // A refresh happens only when the stored token is missing, unreadable, or within
                // the expiry buffer.
                if (!IsCurrentTokenValid())
                {
                    await RotateAsync();
                }
            }
            catch (UnauthorizedException)
            {
                // Nothing more to do from the timer.
            }
            catch (TransientAuthException)
            {
                // Network or endpoint issue — the next tick retries.
            }
        }

        public bool IsCurrentTokenValid()
        {
            string token;
            try
            {
                token = _tokenStorageService.RetrieveAccessToken();
            }
            catch (TokenStorageException)
            {
                // A storage failure counts as "no valid token" rather than being thrown to the
                // caller.
                return false;
            }

            if (string.IsNullOrEmpty(token)) return false;
            return IsTokenValid(token);
        }

        public UserJwtDTO GetJwtUserInformation(string token)
        {
            // ReadJwtToken only parses the token; it checks neither signature nor lifetime, so
            // these claims are taken as written.
            var tokenHandler = new JwtSecurityTokenHandler();
            // PerformTokenRotationAsync catches this ArgumentException and leaves stored user info
            // unchanged.
            if (!tokenHandler.CanReadToken(token)) throw new ArgumentException("The provided string is not a valid JWT token.");
            var jwtSecurityToken = tokenHandler.ReadJwtToken(token);
            var claims = jwtSecurityToken?.Claims;

            string? odiClaim = claims?.FirstOrDefault(c => c.Type == JwtClaims.oid.ToString())?.Value;
            string? emailClaim = claims?.FirstOrDefault(c => c.Type == JwtClaims.emails.ToString())?.Value;
            string? subClaim = claims?.FirstOrDefault(c => c.Type == "sub")?.Value;
            // Fall back to the odi claim when the token carries no subject.
            if (string.IsNullOrEmpty(subClaim))
            {
                subClaim = odiClaim;
            }

            return new UserJwtDTO
            {
                Odi = odiClaim,
                Email = emailClaim,
                Sub = subClaim,
            };
        }

        public async Task RotateAsync()
        {
            // Every caller waits here, so a caller arriving during a refresh runs only after that
            // refresh finishes.
            await _refreshSemaphore.WaitAsync();
            try
            {
                // Only reuse the task if it's still actually in-flight.
                if (_ongoingTokenRefreshTask is { IsCompleted: false })
                {
                    await _ongoingTokenRefreshTask;
                    return;
                }

                _ongoingTokenRefreshTask = PerformTokenRotationAsync();
                await _ongoingTokenRefreshTask;
            }
            finally
            {
                _refreshSemaphore.Release();
            }
        }

        /// <summary>
        /// Returns true if a newer token is already stored (the headers are switched to it) or if a
        /// refresh ran. Returns false if the rejected token is still current and was refreshed
        /// under five minutes ago. For example, with a refresh at 10:00, a rejection at 10:03
        /// returns false and one at 10:06 refreshes again.
        /// </summary>
        public async Task<bool> RotateAfterRejectionAsync(string rejectedAccessToken)
        {
            await _refreshSemaphore.WaitAsync();
            try
            {
                string currentToken;
                try
                {
                    currentToken = _tokenStorageService.RetrieveAccessToken();
                }
                catch (TokenStorageException ex)
                {
                    // A storage failure is reported as transient so it does not end the session.
                    throw new TransientAuthException("Access token could not be read from storage.", ex);
                }

                // The ordinal comparison treats any stored token that differs from the rejected
                // one as a newer token.
                if (!string.IsNullOrEmpty(currentToken)
                    && !string.Equals(currentToken, rejectedAccessToken, StringComparison.Ordinal))
                {
                    _httpClientManager.UpdateAuthenticationHeaders(currentToken);
                    return true;
                }

                // Before any successful refresh this is null, so the first rejection always
                // triggers a refresh.
                if (_lastSuccessfulRefreshAt is { } recentRefreshAt &&
                    _timeProvider.GetUtcNow() - recentRefreshAt < MinRefreshIntervalAfterRejection)
                {
                    // The current token is unchanged but was refreshed very recently; don't refresh again.
                    return false;
                }

                _ongoingTokenRefreshTask = PerformTokenRotationAsync();
                await _ongoingTokenRefreshTask;
                return true;
            }
            finally
            {
                _refreshSemaphore.Release();
            }
        }

        private async Task PerformTokenRotationAsync()
        {
            string refreshToken;
            try
            {
                refreshToken = _tokenStorageService.RetrieveRefreshToken();
            }
            catch (TokenStorageException ex)
            {
                // An unreadable store is treated as transient, but an empty refresh token below is
                // definitive.
                throw new TransientAuthException("Refresh token could not be read from storage.", ex);
            }

            if (string.IsNullOrEmpty(refreshToken))
            {
                // Thrown directly rather than through CreateUnauthorizedException, so stored
                // tokens and headers are left as they are.
                throw new UnauthorizedException(UnauthorizedExceptionType.RefreshTokenNullOrEmpty);
            }

            HttpResponseMessage response;
            try
            {
                // The retry policy is optional; when it is present it wraps only the HTTP send.
                response = _retryPolicy is { } retryPolicy
                    ? await retryPolicy.ExecuteAsync(() => SendRefreshRequestAsync(refreshToken))
                    : await SendRefreshRequestAsync(refreshToken);
            }
            catch (HttpRequestException ex)
            {
                // Connection failures and timeouts become transient errors, so callers retry
                // instead of logging out.
                throw new TransientAuthException("Could not reach the authentication server while refreshing the session.", ex);
            }
            catch (TaskCanceledException ex)
            {
                throw new TransientAuthException("Timed out while refreshing the session.", ex);
            }

            if (!response.IsSuccessStatusCode)
            {
                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    // A 401 is a definitive rejection of the refresh credential and forces logout immediately.
                    ResetClientErrorTracking();
                    throw CreateUnauthorizedException(UnauthorizedExceptionType.EmptyTokenResponse);
                }

                // Because of the short-circuit, only unexplained 4xx responses are recorded. For
                // example, 400s at T, T+1h and T+2h reach three attempts but only two hours, so
                // they stay transient; another at T+25h escalates.
                if (IsUnexplainedClientError(response.StatusCode) && ClientErrorsPersistedTooLong())
                {
                    // Unexplained 4xx errors that have persisted past the grace window escalate to forced logout.
                    ResetClientErrorTracking();
                    throw CreateUnauthorizedException(UnauthorizedExceptionType.RefreshFailedUnsuccessful);
                }

                // Everything else ends up here as transient, including 5xx, 408, 429 and
                // unexplained 4xx within the grace window.
                throw new TransientAuthException($"Token refresh returned status {(int)response.StatusCode} ({response.StatusCode}).");
            }

            // The tracking is reset on any success status, even if the body then fails to parse.
            ResetClientErrorTracking();

            RefreshTokenResponseDTO? refreshResponse;
            try
            {
                refreshResponse = await response.Content.ReadFromJsonAsync<RefreshTokenResponseDTO>();
            }
            catch (Exception ex)
            {
                throw new TransientAuthException("Token refresh response could not be parsed.", ex);
            }

            if (string.IsNullOrEmpty(refreshResponse?.Token))
            {
                throw new TransientAuthException("Token refresh response did not contain an access token.");
            }

            // The new access token goes into the headers and storage. The refresh token is
            // replaced only when the response includes one; otherwise the old one is kept.
            _httpClientManager.UpdateAuthenticationHeaders(refreshResponse.Token);
            _tokenStorageService.StoreAccessToken(refreshResponse.Token);

            if (!string.IsNullOrEmpty(refreshResponse.RefreshToken))
            {
                _tokenStorageService.StoreRefreshToken(refreshResponse.RefreshToken);
            }
            _lastSuccessfulRefreshAt = _timeProvider.GetUtcNow();

            if (_userInfoStorageService != null)
            {
                try
                {
                    var jwtUserInfo = GetJwtUserInformation(refreshResponse.Token);
                    // User info is saved only when both oid and email are present, so a token
                    // missing either leaves the stored values untouched.
                    if (!string.IsNullOrEmpty(jwtUserInfo.Odi) && !string.IsNullOrEmpty(jwtUserInfo.Email))
                    {
                        _userInfoStorageService.SaveOidUserInfo(jwtUserInfo.Odi, jwtUserInfo.Email);
                    }
                }
                catch (ArgumentException)
                {
                    // The token could not be read; stored user info stays as it was.
                }
            }
        }

        private async Task<HttpResponseMessage> SendRefreshRequestAsync(string refreshToken)
        {
            var httpClient = _httpClientManager.GetClient();
            var refreshRequest = new RefreshTokenRequestDTO { RefreshToken = refreshToken };
            // The path is relative, so the client from the manager needs a base address; the
            // request is disposed after sending, but the response is not.
            using var request = new HttpRequestMessage(HttpMethod.Post, "Auth/refreshV2")
            {
                Content = JsonContent.Create(refreshRequest)
            };

            // Caller disposes the returned response.
            return await httpClient.SendAsync(request);
        }

        /// <summary>
        /// True for a 4xx that is NOT one of 401/408/429.
        /// </summary>
        private static bool IsUnexplainedClientError(HttpStatusCode statusCode)
        {
            // For example, 400, 403 and 404 count as unexplained; 401, 408, 429 and any 5xx do
            // not.
            var code = (int)statusCode;
            var isClientError = code >= 400 && code < 500;
            var handledByRetry = statusCode is HttpStatusCode.Unauthorized
                or HttpStatusCode.RequestTimeout
                or HttpStatusCode.TooManyRequests;
            return isClientError && !handledByRetry;
        }

        /// <summary>
        /// Records an unexplained 4xx and decides whether it has persisted long enough. Requires BOTH the
        /// grace window to have elapsed since the first such error AND a minimum number of consecutive errors.
        /// </summary>
        private bool ClientErrorsPersistedTooLong()
        {
            var now = _timeProvider.GetUtcNow();
            // The first error time is set once and kept until a reset, so the grace period is
            // measured from the earliest unexplained 4xx.
            _firstClientErrorAt ??= now;
            _consecutiveClientErrors++;
            return _consecutiveClientErrors >= PersistentClientErrorMinAttempts &&
                   now - _firstClientErrorAt.Value >= PersistentClientErrorGracePeriod;
        }

        private void ResetClientErrorTracking()
        {
            _firstClientErrorAt = null;
            _consecutiveClientErrors = 0;
        }

        /// <summary>
        /// A missing or non-numeric exp claim makes the token invalid, as does an ArgumentException
        /// from parsing. The check uses the system clock, not the injected TimeProvider; for
        /// example, a token expiring in four minutes is already invalid.
        /// </summary>
        private static bool IsTokenValid(string token)
        {
            try
            {
                var handler = new JwtSecurityTokenHandler();
                var jwtToken = handler.ReadJwtToken(token);
                var expClaim = jwtToken.Claims.FirstOrDefault(c => c.Type == "exp")?.Value;

                if (long.TryParse(expClaim, out var expSeconds))
                {
                    var expDateTime = DateTimeOffset.FromUnixTimeSeconds(expSeconds).UtcDateTime;
                    return expDateTime > DateTime.UtcNow.Add(TokenExpiryBuffer);
                }

                return false;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        /// <summary>
        /// Creating the exception also removes the refresh token and the auth headers, so call this
        /// only when the exception will be thrown; the stored access token is not removed.
        /// </summary>
        private UnauthorizedException CreateUnauthorizedException(UnauthorizedExceptionType type)
        {
            _tokenStorageService.RemoveRefreshToken();
            _httpClientManager.RemoveAuthenticationHeaders();
            return new UnauthorizedException(type);
        }

        public void Dispose()
        {
            // The timer is disposed before the semaphore; neither waits for a refresh that is
            // already running.
            _timer.Dispose();
            _refreshSemaphore.Dispose();
        }
    }
}
