using AlriTra.Core.Contracts.Session;

namespace AlriTra.Core.Contracts.Services;

/// <summary>
/// Durable store of pending sessions addressed by entry id.
/// </summary>
public interface IPendingSessionStore
{
    void Enqueue(PendingSession entry);

    /// <summary>Load entries for a specific user only (pending deletion on logout).</summary>
    IReadOnlyList<PendingSession> LoadForUser(string userId);

    /// <summary>Load all pending entries (drain or watchdog repair on startup).</summary>
    IReadOnlyList<PendingSession> LoadAll();

    void Remove(IEnumerable<string> entryIds);
    /// <summary>
    /// Bumps the retry count for the given entries and leaves them in the store.
    /// </summary>
    void IncrementAttempts(IEnumerable<string> entryIds);

    int Count { get; }
}
