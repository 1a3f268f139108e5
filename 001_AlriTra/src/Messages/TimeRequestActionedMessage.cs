/*
 * Announces a decision on a time request through the messenger. The constructor sends its
 * arguments through CreatePayload, which rejects blank identifiers or action and non-positive
 * minutes, before the base class stores the resulting record. The properties read back its fields.
 */
namespace AlriTra.Messages;

using System;
using CommunityToolkit.Mvvm.Messaging.Messages;

public sealed class TimeRequestActionedMessage : ValueChangedMessage<TimeRequestActionedMessage.Payload>
{
    /// <summary>
    /// ApprovedMinutes defaults to null, which skips the range check entirely.
    /// </summary>
    public TimeRequestActionedMessage(string requestId, string childUserId, string action, int? approvedMinutes = null)
        : base(CreatePayload(requestId, childUserId, action, approvedMinutes))
    {
    }

    public string RequestId => this.Value.RequestId;

    public string ChildUserId => this.Value.ChildUserId;

    public string Action => this.Value.Action;

    public int? ApprovedMinutes => this.Value.ApprovedMinutes;

    private static Payload CreatePayload(string requestId, string childUserId, string action, int? approvedMinutes)
    {
        if (string.IsNullOrWhiteSpace(requestId))
        {
            throw new ArgumentException("Value cannot be null or whitespace.", nameof(requestId));
        }

        if (string.IsNullOrWhiteSpace(childUserId))
        {
            throw new ArgumentException("Value cannot be null or whitespace.", nameof(childUserId));
        }

        if (string.IsNullOrWhiteSpace(action))
        {
            throw new ArgumentException("Value cannot be null or whitespace.", nameof(action));
        }

        // Null is allowed, but a supplied value must be at least 1: 0 or -15 throws with the
        // offending value attached.
        if (approvedMinutes.HasValue && approvedMinutes.Value <= 0)
        {
            throw new ArgumentOutOfRangeException(nameof(approvedMinutes), approvedMinutes.Value, "Approved minutes must be greater than zero when provided.");
        }

        return new Payload(requestId, childUserId, action, approvedMinutes);
    }

    public record Payload(string RequestId, string ChildUserId, string Action, int? ApprovedMinutes);
}
