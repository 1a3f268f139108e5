using System.Net;
using AlriTra.Core.Client.Contracts;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Models;

namespace AlriTra.Core.Services;

/// <summary>
/// Retries an operation up to ResilienceOptions.MaxRetries extra times with exponential backoff
/// plus random jitter. A retry follows a network exception or timeout, or a result carrying a
/// transient status (408, 429, 500, 502, 503, 504); anything else is returned at once, and after
/// the last attempt the last result is returned or the last exception rethrown.
/// </summary>
public class RetryPolicy : IRetryPolicy
{
    /// <summary>
    /// How often shouldAbort is polled while waiting between attempts.
    /// </summary>
    private static readonly TimeSpan AbortPollInterval = TimeSpan.FromMilliseconds(50);

    private readonly ResilienceOptions _options;

    public RetryPolicy(ResilienceOptions options)
    {
        _options = options ?? throw new ArgumentNullException(nameof(options));
    }

    public Task<T> ExecuteAsync<T>(Func<Task<T>> operation, CancellationToken ct = default)
        => ExecuteAsync(operation, static () => false, ct);

    public async Task<T> ExecuteAsync<T>(Func<Task<T>> operation, Func<bool> shouldAbort, CancellationToken ct = default)
    {
        ArgumentNullException.ThrowIfNull(operation);
        ArgumentNullException.ThrowIfNull(shouldAbort);

        for (var attempt = 0; ; attempt++)
        {
            ct.ThrowIfCancellationRequested();
            ThrowIfAborted(shouldAbort);

            var isLastAttempt = attempt >= _options.MaxRetries;
            try
            {
                var result = await operation();
                if (isLastAttempt || !IsTransientResult(result))
                {
                    return result;
                }
            }
            catch (Exception ex) when (!isLastAttempt && IsTransientException(ex, ct))
            {
                // Swallowed so the next attempt runs; the last attempt's exception propagates.
            }

            await DelayAsync(attempt, shouldAbort, ct);
        }
    }

    private async Task DelayAsync(int attempt, Func<bool> shouldAbort, CancellationToken ct)
    {
        // Example with the defaults: 250 ms, then 500 ms, each plus up to 500 ms of jitter.
        var backoff = TimeSpan.FromTicks(_options.BaseDelay.Ticks * (1L << Math.Min(attempt, 16)));
        var jitter = TimeSpan.FromTicks((long)(Random.Shared.NextDouble() * _options.MaxJitter.Ticks));
        var remaining = backoff + jitter;

        // The wait runs in short slices so an abort raised meanwhile stops the loop before the
        // next attempt.
        while (remaining > TimeSpan.Zero)
        {
            var slice = remaining < AbortPollInterval ? remaining : AbortPollInterval;
            await Task.Delay(slice, ct);
            remaining -= slice;
            ThrowIfAborted(shouldAbort);
        }
    }

    private static void ThrowIfAborted(Func<bool> shouldAbort)
    {
        if (shouldAbort())
        {
            throw new OperationCanceledException("Retry aborted by the caller's abort condition.");
        }
    }

    /// <summary>
    /// A TaskCanceledException counts as a timeout only when the caller's token was not the cause.
    /// </summary>
    private static bool IsTransientException(Exception ex, CancellationToken ct)
        => ex is HttpRequestException or TimeoutException
           || (ex is TaskCanceledException && !ct.IsCancellationRequested);

    /// <summary>
    /// Understands raw HttpResponseMessage results and ResponseWrapper results. A local sign-in
    /// fallback did not come from the server, so it is never retried.
    /// </summary>
    private static bool IsTransientResult<T>(T result)
    {
        if (result is HttpResponseMessage message)
        {
            return IsTransientStatus(message.StatusCode);
        }

        var type = result?.GetType();
        if (type is null || !type.IsGenericType || type.GetGenericTypeDefinition() != typeof(ResponseWrapper<>))
        {
            return false;
        }

        if (type.GetProperty(nameof(ResponseWrapper<object>.IsLocalAuthFallback))?.GetValue(result) is true)
        {
            return false;
        }

        return type.GetProperty(nameof(ResponseWrapper<object>.HttpResponseMessage))?.GetValue(result) is HttpResponseMessage response
               && IsTransientStatus(response.StatusCode);
    }

    internal static bool IsTransientStatus(HttpStatusCode statusCode)
        => statusCode is
            HttpStatusCode.RequestTimeout or
            HttpStatusCode.TooManyRequests or
            HttpStatusCode.InternalServerError or
            HttpStatusCode.BadGateway or
            HttpStatusCode.ServiceUnavailable or
            HttpStatusCode.GatewayTimeout;
}
