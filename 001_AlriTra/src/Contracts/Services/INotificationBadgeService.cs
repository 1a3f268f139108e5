using AlriTra.Services.DTO.Notifications;

namespace AlriTra.Contracts.Services;

public interface INotificationBadgeService
{
    int UnreadCount { get; }

    event Action<int> UnreadCountChanged;

    /// <summary>
    /// Fires after an unread-count refresh with the fetched notification list.
    /// </summary>
    event Action<IReadOnlyList<ApiNotification>> NotificationsRefreshed;

    /// <summary>
    /// The overload without a token cannot be cancelled.
    /// </summary>
    Task RefreshUnreadCountAsync();

    Task RefreshUnreadCountAsync(CancellationToken cancellationToken);

    void StartPolling();

    void StopPolling();
}
