using AlriTra.Services.DTO.Notifications;

namespace AlriTra.Services;

public interface INotificationApiClient
{
    /// <summary>
    /// The overload without a token cannot be cancelled.
    /// </summary>
    Task<List<ApiNotification>> GetNotificationsAsync();
    Task<List<ApiNotification>> GetNotificationsAsync(CancellationToken cancellationToken);
    /// <summary>
    /// Returns null when the server did not create the notification.
    /// </summary>
    Task<ApiNotification?> CreateNotificationAsync(CreateNotificationRequest request);
    Task<bool> CreateChildUsageNotificationAsync(CreateChildUsageNotificationRequest request);
    /// <summary>
    /// remainingMinutes is whole minutes, so a partial minute left is lost.
    /// </summary>
    Task SendGameTimeLimitWarningAsync(string gameName, int remainingMinutes);
    /// <summary>
    /// Read and received are separate states; a notification can be received without being read.
    /// </summary>
    Task<bool> MarkNotificationAsReadAsync(string notificationId);
    /// <summary>
    /// Confirms the guardian has seen the shortcut's refreshed bell blip, so the
    /// poller stops raising popup toasts for that notification.
    /// </summary>
    Task<bool> MarkNotificationAsReceivedAsync(string notificationId);
}
