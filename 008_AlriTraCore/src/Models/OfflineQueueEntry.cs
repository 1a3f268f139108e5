namespace AlriTra.Core.Models;

/// <summary>
/// A mutating telemetry call buffered while the backend was unreachable, with its
/// request body already serialized to JSON so the queue can be replayed later
/// without knowing the original call site's DTO types.
/// </summary>
public sealed class OfflineQueueEntry
{
    /// <summary>Stable id so a drained entry can be removed exactly once.</summary>
    public string Id { get; set; } = Guid.NewGuid().ToString();

    public string HttpMethod { get; set; } = string.Empty;

    public string UrlPath { get; set; } = string.Empty;

    /// <summary>
    /// Left null when the queued call had no body; every other string property starts empty.
    /// </summary>
    public string SerializedBody { get; set; }

    /// <summary>UTC time at which the entry was queued.</summary>
    public DateTime EnqueuedAtUtc { get; set; }

    /// <summary>
    /// Starts at zero for a fresh entry; nothing on this model caps it.
    /// </summary>
    public int RetryCount { get; set; }
}
