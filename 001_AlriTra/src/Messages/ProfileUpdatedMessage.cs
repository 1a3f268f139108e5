/*
 * Broadcasts an updated user name as the message's string value.
 */
namespace AlriTra.Messages;

using CommunityToolkit.Mvvm.Messaging.Messages;

public sealed class ProfileUpdatedMessage : ValueChangedMessage<string>
{
    public ProfileUpdatedMessage(string userName) : base(userName)
    {
    }
}
