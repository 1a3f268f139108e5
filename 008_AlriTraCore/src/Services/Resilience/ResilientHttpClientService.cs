/*
 * Wraps an inner HTTP client so that calls behave sensibly when the device is offline or the API
 * is failing. Each call first checks connectivity and then tries to take the single probe slot
 * held by the API health state, which is released in a finally block. When a call cannot go out,
 * GETs fall back to the cache, fresh and online-only calls return 503, and mutations are queued
 * for replay. A successful call marks the API reachable and passes the response Date header to the
 * trusted time provider. Successful GETs also cache their serialized content, while successful
 * mutations invalidate cached entries under the path's first two segments. Transient statuses or
 * exceptions mark the API unreachable and lead to cache fallback or queueing, and cancellation is
 * rethrown.
 */
using ApplicationInsights.Core.Interfaces;
using AlriTra.Core.Client.Contracts;
using AlriTra.Core.Client.Helpers;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Events;
using AlriTra.Core.Exceptions;
using AlriTra.Core.Helpers;
using AlriTra.Core.Models;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace AlriTra.Core.Services.Resilience
{
    /// <summary>
    /// Decorates <see cref="IHttpClientService"/> with resilience: idempotent GETs retry and may
    /// serve from cache when offline or after transient failures. Mutating verbs go to the inner
    /// client; when offline or after transient failures, queueable requests are stored for replay.
    /// </summary>
    public class ResilientHttpClientService : IHttpClientService
    {
        /// <summary>
        /// Performs the real HTTP exchange; every call, event subscription and header change is
        /// forwarded here.
        /// </summary>
        private readonly IHttpClientService _inner;
        private readonly IRetryPolicy _retryPolicy;
        private readonly ICacheStore _cacheStore;
        private readonly IOfflineQueueStore _queueStore;
        private readonly IConnectivityMonitor _connectivityMonitor;
        private readonly IOfflineStatusService _offlineStatusService;
        /// <summary>
        /// Holds the one probe slot shared by all calls and the reachable/likely-down flag that the
        /// retry policy consults.
        /// </summary>
        private readonly IApiHealthState _apiHealthState;
        private readonly ResilienceOptions _options;
        private readonly ILoggerService _logger;
        /// <summary>
        /// Optional and may be null; it is only passed to CachePartition to build per-account cache
        /// scopes.
        /// </summary>
        private readonly IUserInfoStorageService _userInfoStorageService;
        /// <summary>
        /// Optional; when null, server time is never recorded.
        /// </summary>
        private readonly ITrustedTimeProvider _trustedTimeProvider;

        public ResilientHttpClientService(
            IHttpClientService inner,
            IRetryPolicy retryPolicy,
            ICacheStore cacheStore,
            IOfflineQueueStore queueStore,
            IConnectivityMonitor connectivityMonitor,
            IOfflineStatusService offlineStatusService,
            IApiHealthState apiHealthState,
            ResilienceOptions options,
            ILoggerService logger,
            IUserInfoStorageService userInfoStorageService = null,
            ITrustedTimeProvider trustedTimeProvider = null)
        {
            _inner = inner;
            _retryPolicy = retryPolicy;
            _cacheStore = cacheStore;
            _queueStore = queueStore;
            _connectivityMonitor = connectivityMonitor;
            _offlineStatusService = offlineStatusService;
            _apiHealthState = apiHealthState;
            _options = options;
            _logger = logger;
            _userInfoStorageService = userInfoStorageService;
            _trustedTimeProvider = trustedTimeProvider;
        }

        /// <summary>
        /// Subscriptions are attached to the inner client's event, so handlers are raised by the
        /// inner client directly.
        /// </summary>
        public event EventHandler<UnauthorizedEventArg> UnauthorizedEvent
        {
            add => _inner.UnauthorizedEvent += value;
            remove => _inner.UnauthorizedEvent -= value;
        }

        public void UpdateAuthenticationHeaders(string token)
            => _inner.UpdateAuthenticationHeaders(token);

        public void RemoveAuthenticationHeaders()
            => _inner.RemoveAuthenticationHeaders();

        /// <summary>
        /// Uses CancellationToken.None, so this overload cannot be cancelled.
        /// </summary>
        public async Task<ResponseWrapper<T>> GetAsync<T>(string path, bool? isAnonymousRequest = null)
            => await GetAsync<T>(path, CancellationToken.None, isAnonymousRequest);

        /// <summary>
        /// The token is checked once up front and is also captured in the closure passed to the
        /// inner GET.
        /// </summary>
        public async Task<ResponseWrapper<T>> GetAsync<T>(string path, CancellationToken cancellationToken, bool? isAnonymousRequest = null)
        {
            cancellationToken.ThrowIfCancellationRequested();
            return await ExecuteGetAsync(
                path,
                () => _inner.GetAsync<T>(path, cancellationToken, isAnonymousRequest),
                isAnonymousRequest);
        }

        public Task<ResponseWrapper<T>> GetFreshAsync<T>(string path, bool? isAnonymousRequest = null)
            => GetFreshAsync<T>(path, CancellationToken.None, isAnonymousRequest);

        /// <summary>
        /// Unlike GetAsync, this never reads or writes the cache. Offline, or with the probe slot
        /// busy, it returns an empty 503 instead of stale data.
        /// </summary>
        public async Task<ResponseWrapper<T>> GetFreshAsync<T>(string path, CancellationToken cancellationToken, bool? isAnonymousRequest = null)
        {
            cancellationToken.ThrowIfCancellationRequested();

            // One probe over HTTP at a time; overlapping fresh reads get ServiceUnavailable.
            if (!_connectivityMonitor.IsOnline || !_apiHealthState.TryAcquireProbe())
            {
                return EmptyResponse<T>(HttpStatusCode.ServiceUnavailable);
            }

            try
            {
                var result = await _retryPolicy.ExecuteAsync(
                    () => _inner.GetFreshAsync<T>(path, cancellationToken, isAnonymousRequest),
                    () => _apiHealthState.IsLikelyDown,
                    cancellationToken);

                if (result.HttpResponseMessage.IsSuccessStatusCode)
                {
                    _apiHealthState.MarkReachable();
                    RecordServerTimeFromResponse(result.HttpResponseMessage, isAnonymousRequest);
                    // Fresh reads are not cached.
                }
                else if (IsTransientApiStatus(result.HttpResponseMessage.StatusCode))
                {
                    // Non-transient failures such as 404 leave the health state unchanged and are
                    // simply returned.
                    MarkUnreachableUnlessLocal(result);
                }

                return result;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // Any non-cancellation exception is logged and turned into an empty 503 response,
                // so callers see a status code instead of an exception.
                _apiHealthState.MarkUnreachable();
                _logger.LogException(ex);
                return EmptyResponse<T>(HttpStatusCode.ServiceUnavailable);
            }
            finally
            {
                // The probe slot is released on every path after it was acquired, including a
                // rethrown cancellation.
                _apiHealthState.ReleaseProbe();
            }
        }

        /// <summary>
        /// The verb name is recorded in the queue entry if the request has to be stored for replay.
        /// </summary>
        public async Task<ResponseWrapper<HttpResponseMessage>> PostAsync<T>(string path, T body, bool? isAnonymousRequest = null)
            => await ExecuteMutatingAsync<T, HttpResponseMessage>(
                "POST",
                path,
                body,
                () => _inner.PostAsync(path, body, isAnonymousRequest),
                isAnonymousRequest);

        public async Task<ResponseWrapper<R>> PostAsync<T, R>(string path, T body, bool? isAnonymousRequest = null)
            => await ExecuteMutatingAsync<T, R>(
                "POST",
                path,
                body,
                () => _inner.PostAsync<T, R>(path, body, isAnonymousRequest),
                isAnonymousRequest);

        /// <summary>
        /// The POST equivalent of GetFreshAsync: it never queues, and it returns 503 when offline,
        /// when the probe slot is taken, or when an exception is thrown.
        /// </summary>
        public async Task<ResponseWrapper<HttpResponseMessage>> PostOnlineOnlyAsync<T>(string path, T body, CancellationToken cancellationToken, bool? isAnonymousRequest = null)
        {
            cancellationToken.ThrowIfCancellationRequested();

            // Non-queueable exchange — never enqueue, fail fast while offline.
            if (!_connectivityMonitor.IsOnline)
            {
                return EmptyResponse<HttpResponseMessage>(HttpStatusCode.ServiceUnavailable);
            }

            if (!_apiHealthState.TryAcquireProbe())
            {
                return EmptyResponse<HttpResponseMessage>(HttpStatusCode.ServiceUnavailable);
            }

            try
            {
                var result = await _retryPolicy.ExecuteAsync(
                    () => _inner.PostOnlineOnlyAsync(path, body, cancellationToken, isAnonymousRequest),
                    () => _apiHealthState.IsLikelyDown,
                    cancellationToken);

                if (result.HttpResponseMessage.IsSuccessStatusCode)
                {
                    _apiHealthState.MarkReachable();
                    RecordServerTimeFromResponse(result.HttpResponseMessage, isAnonymousRequest);
                }
                else if (IsTransientApiStatus(result.HttpResponseMessage.StatusCode))
                {
                    MarkUnreachableUnlessLocal(result);
                }

                return result;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _apiHealthState.MarkUnreachable();
                _logger.LogException(ex);
                return EmptyResponse<HttpResponseMessage>(HttpStatusCode.ServiceUnavailable);
            }
            finally
            {
                _apiHealthState.ReleaseProbe();
            }
        }

        /// <summary>
        /// This overload uses the body type as the response type, so the inner PUT must return the
        /// same shape.
        /// </summary>
        public async Task<ResponseWrapper<T>> PutAsync<T>(string path, T body, bool? isAnonymousRequest = null)
            => await ExecuteMutatingAsync<T, T>(
                "PUT",
                path,
                body,
                () => _inner.PutAsync(path, body, isAnonymousRequest),
                isAnonymousRequest);

        public async Task<ResponseWrapper<R>> PutAsync<T, R>(string path, T body, bool? isAnonymousRequest = null)
            => await ExecuteMutatingAsync<T, R>(
                "PUT",
                path,
                body,
                () => _inner.PutAsync<T, R>(path, body, isAnonymousRequest),
                isAnonymousRequest);

        public async Task<ResponseWrapper<R>> PatchAsync<T, R>(string path, T body, bool? isAnonymousRequest = null)
            => await ExecuteMutatingAsync<T, R>(
                "PATCH",
                path,
                body,
                () => _inner.PatchAsync<T, R>(path, body, isAnonymousRequest),
                isAnonymousRequest);

        /// <summary>
        /// DELETE has no body; it passes null as an object, so a queued entry gets a null
        /// SerializedBody.
        /// </summary>
        public async Task<ResponseWrapper<T>> DeleteAsync<T>(string path, bool? isAnonymousRequest = null)
            => await ExecuteMutatingAsync<object, T>(
                "DELETE",
                path,
                null,
                () => _inner.DeleteAsync<T>(path, isAnonymousRequest),
                isAnonymousRequest);

        /// <summary>
        /// A result flagged IsLocalAuthFallback came from the client itself rather than the server,
        /// so it gives no evidence that the API is down.
        /// </summary>
        private void MarkUnreachableUnlessLocal<T>(ResponseWrapper<T> result)
        {
            if (!result.IsLocalAuthFallback)
            {
                _apiHealthState.MarkUnreachable();
            }
        }

        /// <summary>
        /// Only these six statuses count as transient. For example, a 503 triggers cache fallback
        /// or queueing, while a 400 or 404 is returned to the caller unchanged.
        /// </summary>
        private static bool IsTransientApiStatus(HttpStatusCode statusCode)
        {
            return statusCode is
                HttpStatusCode.RequestTimeout or
                HttpStatusCode.TooManyRequests or
                HttpStatusCode.InternalServerError or
                HttpStatusCode.BadGateway or
                HttpStatusCode.ServiceUnavailable or
                HttpStatusCode.GatewayTimeout;
        }

        /// <summary>
        /// Shared path for cached GETs: serve from cache while offline or while another probe runs,
        /// otherwise run the retry policy, cache the successful content, and fall back to the cache
        /// on transient failure or exception.
        /// </summary>
        private async Task<ResponseWrapper<T>> ExecuteGetAsync<T>(
            string path,
            Func<Task<ResponseWrapper<T>>> operation,
            bool? isAnonymousRequest)
        {
            // The key is built before the connectivity check, so offline reads and online writes
            // use the same key for a path.
            var cacheKey = BuildCacheKey(path, isAnonymousRequest);

            if (!_connectivityMonitor.IsOnline)
            {
                return TryGetFromCache<T>(cacheKey) ?? EmptyResponse<T>(HttpStatusCode.ServiceUnavailable);
            }

            // Only one in-flight API probe on the shared HttpClient at a time; overlapping
            // GETs serve from cache instead.
            if (!_apiHealthState.TryAcquireProbe())
            {
                return TryGetFromCache<T>(cacheKey) ?? EmptyResponse<T>(HttpStatusCode.ServiceUnavailable);
            }

            try
            {
                var result = await _retryPolicy.ExecuteAsync(operation, () => _apiHealthState.IsLikelyDown);

                // A 2xx with null content is neither cached nor counted as reachable. It fails the
                // transient check below and is returned as is.
                if (result.HttpResponseMessage.IsSuccessStatusCode && result.Content is not null)
                {
                    _apiHealthState.MarkReachable();
                    RecordServerTimeFromResponse(result.HttpResponseMessage, isAnonymousRequest);
                    // Stored as JSON text; TryGetFromCache reads it back with the same
                    // JsonHandler.
                    var serialized = JsonHandler.Serialize(result.Content);
                    _cacheStore.Store(cacheKey, serialized);
                    return result;
                }

                // If no usable cached entry exists, the original error response is returned rather
                // than a synthetic 503.
                if (IsTransientApiStatus(result.HttpResponseMessage.StatusCode))
                {
                    MarkUnreachableUnlessLocal(result);
                    var cached = TryGetFromCache<T>(cacheKey);
                    if (cached is not null)
                    {
                        _logger.LogEvent("ResilientHttpClient_CacheFallback_OnTransientStatus", new Dictionary<string, string>
                        {
                            { "Path", path },
                            { "StatusCode", ((int)result.HttpResponseMessage.StatusCode).ToString() }
                        });
                        return cached;
                    }
                }

                return result;
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                _apiHealthState.MarkUnreachable();
                _logger.LogException(ex);
                var cached = TryGetFromCache<T>(cacheKey);
                return cached ?? EmptyResponse<T>(HttpStatusCode.ServiceUnavailable);
            }
            finally
            {
                _apiHealthState.ReleaseProbe();
            }
        }

        /// <summary>
        /// Shared path for POST, PUT, PATCH and DELETE. When offline, when the probe slot is taken,
        /// on an exception, or on a transient status, the request goes to EnqueueOrFail, which
        /// either throws after queueing or returns 503.
        /// </summary>
        private async Task<ResponseWrapper<TResponse>> ExecuteMutatingAsync<TBody, TResponse>(
            string httpMethod,
            string path,
            TBody body,
            Func<Task<ResponseWrapper<TResponse>>> operation,
            bool? isAnonymousRequest)
        {
            if (!_connectivityMonitor.IsOnline)
            {
                return EnqueueOrFail<TBody, TResponse>(httpMethod, path, body, isAnonymousRequest);
            }

            if (!_apiHealthState.TryAcquireProbe())
            {
                return EnqueueOrFail<TBody, TResponse>(httpMethod, path, body, isAnonymousRequest);
            }

            try
            {
                ResponseWrapper<TResponse> result;
                try
                {
                    // The inner try exists so that exceptions from the retry policy lead to
                    // queueing, and so that EnqueueOrFail's own OfflineRequestQueuedException is
                    // not caught here.
                    result = await _retryPolicy.ExecuteAsync(operation, () => _apiHealthState.IsLikelyDown);
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    _apiHealthState.MarkUnreachable();
                    _logger.LogException(ex);
                    return EnqueueOrFail<TBody, TResponse>(httpMethod, path, body, isAnonymousRequest);
                }

                if (result.HttpResponseMessage.IsSuccessStatusCode)
                {
                    _apiHealthState.MarkReachable();
                    RecordServerTimeFromResponse(result.HttpResponseMessage, isAnonymousRequest);
                    // For example, a non-anonymous "v2/family/members/5?x=1" clears every key that
                    // starts with the user scope followed by "/v2/family".
                    var invalidationPrefix = BuildInvalidationPrefix(path, isAnonymousRequest);
                    _cacheStore.InvalidateByPrefix(invalidationPrefix);

                    // Family discovery uses a v2/family-only cache key. Invalidate it when
                    // the family service changes.
                    if (!isAnonymousRequest.GetValueOrDefault() && IsFamilyServicePath(path))
                    {
                        var discoveryPrefix = CachePartition.BuildAccountHttpScope(_userInfoStorageService)
                            + "/v2/family";
                        if (!string.Equals(invalidationPrefix, discoveryPrefix, StringComparison.OrdinalIgnoreCase))
                        {
                            _cacheStore.InvalidateByPrefix(discoveryPrefix);
                        }
                    }

                    return result;
                }

                // Transient failures are logged and queued; any other failure, such as 400 or 409,
                // is returned to the caller without queueing.
                if (IsTransientApiStatus(result.HttpResponseMessage.StatusCode))
                {
                    MarkUnreachableUnlessLocal(result);
                    _logger.LogEvent("ResilientHttpClient_QueueOnTransientStatus", new Dictionary<string, string>
                    {
                        { "Method", httpMethod },
                        { "Path", path },
                        { "StatusCode", ((int)result.HttpResponseMessage.StatusCode).ToString() }
                    });
                    return EnqueueOrFail<TBody, TResponse>(httpMethod, path, body, isAnonymousRequest);
                }

                return result;
            }
            finally
            {
                _apiHealthState.ReleaseProbe();
            }
        }

        /// <summary>
        /// For a queueable request this never returns normally: it enqueues the request and then
        /// throws OfflineRequestQueuedException. Only a non-queueable request gets the returned
        /// 503.
        /// </summary>
        private ResponseWrapper<TResponse> EnqueueOrFail<TBody, TResponse>(
            string httpMethod,
            string path,
            TBody body,
            bool? isAnonymousRequest)
        {
            if (!ShouldQueueOfflineRequest(path, isAnonymousRequest))
            {
                return EmptyResponse<TResponse>(HttpStatusCode.ServiceUnavailable);
            }

            // The body is serialized with Newtonsoft here, unlike the cache, which uses
            // JsonHandler. The time stamp is the device's UTC clock, not the trusted time
            // provider.
            _queueStore.Enqueue(new OfflineQueueEntry
            {
                HttpMethod = httpMethod,
                UrlPath = path,
                SerializedBody = body is not null ? Newtonsoft.Json.JsonConvert.SerializeObject(body) : null,
                EnqueuedAtUtc = System.DateTime.UtcNow
            });
            // Called after Enqueue so that the pending count includes the new entry before the
            // exception is thrown.
            _offlineStatusService.RefreshPendingCount();
            throw new OfflineRequestQueuedException();
        }

        /// <summary>
        /// Any failure while reading or deserializing is logged and treated as a cache miss. A hit
        /// is wrapped in a fresh 200 OK response, so it looks like a live success to the caller.
        /// </summary>
        private ResponseWrapper<T>? TryGetFromCache<T>(string cacheKey)
        {
            try
            {
                var cached = _cacheStore.TryGet(cacheKey, _options.MaxCacheAge);
                if (cached is null)
                {
                    return null;
                }

                var content = JsonHandler.Deserialize<T>(cached);
                return new ResponseWrapper<T>
                {
                    Content = content,
                    HttpResponseMessage = new HttpResponseMessage(HttpStatusCode.OK)
                };
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
                return null;
            }
        }

        /// <summary>
        /// Content is left at its default, so callers must check the status before using Content.
        /// </summary>
        private static ResponseWrapper<T> EmptyResponse<T>(HttpStatusCode statusCode)
            => new()
            {
                HttpResponseMessage = new HttpResponseMessage(statusCode)
            };

        /// <summary>
        /// For example, a non-anonymous "/v2/items " becomes the user scope plus "/v2/items". A
        /// non-anonymous "v2/family" uses the account scope instead, so discovery data is keyed
        /// apart from other user-scoped entries.
        /// </summary>
        private string BuildCacheKey(string path, bool? isAnonymousRequest)
        {
            var scope = !isAnonymousRequest.GetValueOrDefault() && IsFamilyDiscoveryPath(path)
                ? CachePartition.BuildAccountHttpScope(_userInfoStorageService)
                : GetCacheScope(isAnonymousRequest);
            // Surrounding whitespace and leading slashes are trimmed, so "v2/x" and "/v2/x" share
            // one key.
            return scope + "/" + path.Trim().TrimStart('/');
        }

        private string BuildInvalidationPrefix(string path, bool? isAnonymousRequest)
        {
            var scope = GetCacheScope(isAnonymousRequest);
            return scope + "/" + GetInvalidationPrefix(path);
        }

        /// <summary>
        /// Anonymous entries share the literal "anon" scope for all users; other entries are scoped
        /// through CachePartition by the stored user info.
        /// </summary>
        private string GetCacheScope(bool? isAnonymousRequest)
        {
            if (isAnonymousRequest.GetValueOrDefault())
            {
                return "anon";
            }

            return CachePartition.BuildHttpScope(_userInfoStorageService);
        }

        /// <summary>
        /// Anonymous calls are never queued. Paths are trimmed and lower-cased first, so "
        /// Auth/login" is excluded, as are the password-verification and parent-verification
        /// exchanges. Every other path is queued.
        /// </summary>
        private static bool ShouldQueueOfflineRequest(string path, bool? isAnonymousRequest)
        {
            if (isAnonymousRequest.GetValueOrDefault())
            {
                return false;
            }

            var normalized = path.Trim().ToLowerInvariant();
            if (normalized.StartsWith("auth/")) return false;
            if (normalized.Contains("/verifypassword")) return false;
            if (normalized.Contains("/verifyparent")) return false;
            // Live presence ping; queueing would replay stale presence on reconnect.
            if (normalized.Contains("client-presence")) return false;

            return true;
        }

        /// <summary>
        /// Only trailing slashes are trimmed, so "v2/family/" matches but "/v2/family" and
        /// "v2/family?x" do not.
        /// </summary>
        private static bool IsFamilyDiscoveryPath(string path)
            => string.Equals(path.Trim().TrimEnd('/'), "v2/family", StringComparison.OrdinalIgnoreCase);

        /// <summary>
        /// Matches the family root, its sub-paths and its query form, but not a longer name such as
        /// "v2/familyx".
        /// </summary>
        private static bool IsFamilyServicePath(string path)
        {
            var normalized = path.Trim().TrimStart('/');
            return normalized.Equals("v2/family", StringComparison.OrdinalIgnoreCase)
                || normalized.StartsWith("v2/family/", StringComparison.OrdinalIgnoreCase)
                || normalized.StartsWith("v2/family?", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Drops the query string and outer slashes, then keeps at most two segments. For example,
        /// "/v2/family/members?x=1" gives "v2/family", and a one-segment "status" is returned
        /// unchanged.
        /// </summary>
        internal static string GetInvalidationPrefix(string path)
        {
            var trimmed = path.Split('?')[0].Trim('/');
            var segments = trimmed.Split('/');
            if (segments.Length >= 2)
            {
                return segments[0] + "/" + segments[1];
            }

            return trimmed;
        }

        private void RecordServerTimeFromResponse(HttpResponseMessage response, bool? isAnonymousRequest)
        {
            // Anonymous health probes are not user-clock authoritative.
            if (_trustedTimeProvider == null || isAnonymousRequest.GetValueOrDefault())
            {
                return;
            }

            // A response without a Date header leaves the recorded time unchanged.
            if (!response.Headers.Date.HasValue)
            {
                return;
            }

            // The Date header is converted to UTC before it is recorded.
            _trustedTimeProvider.RecordServerTime(response.Headers.Date.Value.UtcDateTime);
        }
    }
}
