namespace AlriTra.Services;

/// <summary>
/// Single-writer notification coordinator shared by reactive child enforcement
/// and proactive scheduled-interruption delivery.
/// </summary>
public interface IScheduledInterruptionNotificationCoordinator
{
    /// <summary>
    /// Returns false when another writer already claimed this notification, so only one path shows
    /// it.
    /// </summary>
    bool TryClaimNotification(string familyId, string ruleTitle, string message, DateTime nowUtc);
}
