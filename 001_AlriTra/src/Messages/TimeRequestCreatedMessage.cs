/*
 * Announces a new time request for a child as a record of user id, limit type and minutes; none of
 * the values are checked.
 */
namespace AlriTra.Messages;

using CommunityToolkit.Mvvm.Messaging.Messages;

public sealed class TimeRequestCreatedMessage : ValueChangedMessage<TimeRequestCreatedMessage.Payload>
{
    public TimeRequestCreatedMessage(string childUserId, string limitType, int requestedMinutes)
        : base(new Payload(childUserId, limitType, requestedMinutes))
    {
    }

    public record Payload(string ChildUserId, string LimitType, int RequestedMinutes);
}
