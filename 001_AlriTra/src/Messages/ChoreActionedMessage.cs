using CommunityToolkit.Mvvm.Messaging.Messages;

namespace AlriTra.Messages;

/// <summary>
/// Sent after a child chore request has been approved or rejected.
/// </summary>
/// <param name="choreId">The chore that was actioned.</param>
/// <param name="childUserId">The child the chore belongs to.</param>
/// <param name="isApproved">Whether the chore was approved (true) or rejected (false).</param>
public sealed class ChoreActionedMessage(string choreId, string childUserId, bool isApproved)
    : ValueChangedMessage<ChoreActionedMessage.Payload>(new Payload(choreId, childUserId, isApproved))
{
    /// <summary>
    /// The payload carries the chore and child ids so receivers can tell which request changed and
    /// whether it was approved.
    /// </summary>
    public record Payload(string ChoreId, string ChildUserId, bool IsApproved);
}
