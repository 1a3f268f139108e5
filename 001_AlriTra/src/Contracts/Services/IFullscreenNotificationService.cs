/*
 * Disposable contract for full-screen messages, optionally critical, with an action-button
 * variant; duration defaults to 5000 ms.
 */
namespace AlriTra.Contracts.Services;

public interface IFullscreenNotificationService : IDisposable
{
    void ShowFullscreenNotification(string message, int durationMs = 5000, bool critical = false);

    void ShowFullscreenNotificationWithAction(string message, string actionLabel, Action onAction, int durationMs = 5000, bool critical = false);
}
