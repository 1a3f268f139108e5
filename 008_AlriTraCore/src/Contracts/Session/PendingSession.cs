using System;

using Newtonsoft.Json;

namespace AlriTra.Core.Contracts.Session;

/// <summary>
/// On-disk queue entry for a session that could not be uploaded yet (HTTP 429 / offline).
/// Identified by <see cref="Id"/> (instead of a positional index) so two code paths
/// draining the queue concurrently cannot accidentally delete the wrong entry.
/// </summary>
public class PendingSession
{
    /// <summary>
    /// A fresh ID is created per object, but when JSON is read back the stored Id replaces it, so
    /// identity survives a reload.
    /// </summary>
    public string Id { get; set; } = Guid.NewGuid().ToString("N");

    /// <summary>
    /// Null user and family IDs are stored as empty strings.
    /// </summary>
    public string UserId { get; set; } = string.Empty;

    public string FamilyId { get; set; } = string.Empty;

    public Session Session { get; set; }

    /// <summary>UTC time when the next retry may run (set after HTTP 429 to honor Retry-After).</summary>
    public DateTime NextAttemptAtUtc { get; set; } = DateTime.MinValue;

    /// <summary>UTC time when this entry was first queued; informational only.</summary>
    public DateTime QueuedAtUtc { get; set; } = DateTime.UtcNow;

    /// <summary>Number of failed upload attempts. Used for diagnostics and for bounded backoff.</summary>
    public int AttemptCount { get; set; }

    /// <summary>
    /// Json.NET uses this constructor and then sets the properties, so the defaults only remain for
    /// fields missing from the file.
    /// </summary>
    [JsonConstructor]
    public PendingSession()
    {
    }

    public PendingSession(string userId, string familyId, Session session)
    {
        UserId = userId ?? string.Empty;
        FamilyId = familyId ?? string.Empty;
        // An entry without a session is rejected; the parameterless constructor does not apply
        // this check.
        Session = session ?? throw new ArgumentNullException(nameof(session));
    }
}
