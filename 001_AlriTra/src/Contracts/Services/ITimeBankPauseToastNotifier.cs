namespace AlriTra.Contracts.Services;

/// <summary>
/// Toasts the linked child when a parent pauses or resumes their Time Bank.
/// </summary>
public interface ITimeBankPauseToastNotifier
{
    /// <summary>
    /// Shows a toast when the pause state for the child has changed.
    /// </summary>
    /// <returns>True when a toast was actually shown; false otherwise.</returns>
    bool NotifyIfNew(
        string childUserId,
        bool paused,
        DateOnly? pausedThroughDate,
        DateTime? pausedAtUtc,
        string? notificationId = null);
}
