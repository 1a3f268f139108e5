namespace AlriTra.Core.Contracts.Services;

/// <summary>
/// Retries an async operation; the token stops both the attempts and the waits between them.
/// </summary>
public interface IRetryPolicy
{
    Task<T> ExecuteAsync<T>(
        Func<Task<T>> operation,
        CancellationToken ct = default);

    /// <summary>
    /// Executes an operation with retry and a caller-supplied abort predicate.
    /// The abort predicate is checked at the start of each attempt (including the
    /// first). If it returns true, OperationCanceledException is thrown immediately
    /// without invoking the operation. Also checked during the retry-delay window
    /// so a confirmed valid token aborts the retry loop before the next attempt.
    /// </summary>
    Task<T> ExecuteAsync<T>(
        Func<Task<T>> operation,
        Func<bool> shouldAbort,
        CancellationToken ct = default);
}
