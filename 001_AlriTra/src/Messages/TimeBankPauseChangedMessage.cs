/*
 * Reports a pause state change and an optional end date in one record; nothing is validated, so
 * any combination, such as paused with no date, passes through.
 */
namespace AlriTra.Messages;

using System;
using CommunityToolkit.Mvvm.Messaging.Messages;

public sealed class TimeBankPauseChangedMessage : ValueChangedMessage<TimeBankPauseChangedMessage.Payload>
{
    public TimeBankPauseChangedMessage(bool isPaused, DateOnly? pausedThroughDate)
        : base(new Payload(isPaused, pausedThroughDate))
    {
    }

    public bool IsPaused => this.Value.IsPaused;

    public DateOnly? PausedThroughDate => this.Value.PausedThroughDate;

    public record Payload(bool IsPaused, DateOnly? PausedThroughDate);
}
