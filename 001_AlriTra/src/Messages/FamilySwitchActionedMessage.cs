/*
 * Carries the outcome of a family-switch request as a messenger payload. The constructor validates
 * the three required strings before the base class stores the record, and the read-only properties
 * only expose that record's fields.
 */
namespace AlriTra.Messages;

using System;
using CommunityToolkit.Mvvm.Messaging.Messages;

public sealed class FamilySwitchActionedMessage : ValueChangedMessage<FamilySwitchActionedMessage.Payload>
{
    /// <summary>
    /// Validation runs inside the base-constructor argument, so an invalid message throws before
    /// any instance exists.
    /// </summary>
    public FamilySwitchActionedMessage(string requestId, string childUserId, string action, string? toFamilyId = null)
        : base(CreatePayload(requestId, childUserId, action, toFamilyId))
    {
    }

    public string RequestId => this.Value.RequestId;

    public string ChildUserId => this.Value.ChildUserId;

    public string Action => this.Value.Action;

    public string? ToFamilyId => this.Value.ToFamilyId;

    private static Payload CreatePayload(string requestId, string childUserId, string action, string? toFamilyId)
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

        // ToFamilyId is passed through unchecked and may be null or empty.
        return new Payload(requestId, childUserId, action, toFamilyId);
    }

    public record Payload(string RequestId, string ChildUserId, string Action, string? ToFamilyId);
}
