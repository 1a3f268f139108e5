using System.Collections.Specialized;

namespace AlriTra.Contracts.Services;

/// <summary>
/// Main interface for WinUI notification service.
/// </summary>
public interface IAppNotificationService
{
    /// <summary>
    /// Initializes the application notification service.
    /// </summary>
    void Initialize();

    /// <summary>
    /// Displays a notification with the given message.
    /// </summary>
    /// <param name="message">Notification message</param>
    void ShowCustomNotification(string message);

    /// <summary>
    /// Overload that adds critical mode. The single-argument form does not take the flag.
    /// </summary>
    void ShowCustomNotification(string message, bool isCritical);

    /// <summary>
    /// Defaults to a 1500 ms delay. Pass isCritical through the three-argument overload.
    /// </summary>
    Task ShowCustomNotification(string[] messages, int delay = 1500);
    /// <summary>
    /// Displays notifications after a specified delay with critical mode support.
    /// </summary>
    /// <param name="messages">Notification messages to show</param>
    /// <param name="delay">Delay in milliseconds</param>
    /// <param name="isCritical">Whether this is a critical warning</param>
    Task ShowCustomNotification(string[] messages, int delay, bool isCritical);

    /// <summary>
    /// Displays a game time warning.
    /// </summary>
    /// <param name="gameName">Name of the game</param>
    /// <param name="remainingMinutes">Remaining time in minutes</param>
    /// <param name="message">Warning message</param>
    Task ShowGameTimeWarningAsync(string gameName, int remainingMinutes, string message);

    /// <summary>
    /// limitType is passed on as given, so it must match the limit names other services use.
    /// </summary>
    Task ShowCriticalWarningWithRequestMoreTimeAsync(string message, string limitType);

    /// <summary>
    /// Returns whether the request was created. The reason falls back to a fixed text when it is
    /// omitted.
    /// </summary>
    Task<bool> TryCreateRequestMoreTimeAsync(
        string limitType,
        string reason = "Requested from time warning");

    /// <summary>
    /// All visible text is supplied by the caller, so wording and localization live at the call
    /// site.
    /// </summary>
    void ShowTimeBankPausedNotification(
        string title,
        string message,
        string dismissText,
        string viewTimeBankText);

    /// <summary>
    /// Shows a notification from the given payload.
    /// </summary>
    /// <param name="payload">Notification payload</param>
    /// <returns>True if shown, false otherwise</returns>
    bool Show(string payload);

    /// <summary>
    /// Parses notification arguments.
    /// </summary>
    /// <param name="arguments">Arguments from notification payload</param>
    /// <returns>Collection of parsed arguments</returns>
    NameValueCollection ParseArguments(string arguments);

    /// <summary>
    /// Unregisters the notification manager.
    /// </summary>
    void Unregister();
}
