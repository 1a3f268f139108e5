/*
 * Broadcasts a new unread notification count as the message's integer value.
 */
namespace AlriTra.Messages;

using CommunityToolkit.Mvvm.Messaging.Messages;

public sealed class NotificationCountChangedMessage : ValueChangedMessage<int>
{
    public NotificationCountChangedMessage(int newUnreadCount) : base(newUnreadCount)
    {
    }
}
