/*
 * Shows Windows app notifications from payload strings built by helper methods, and handles clicks
 * on them. When a notification is clicked, its argument string is parsed as a query string. The
 * "action" value then either navigates the main window through its dispatcher or starts a request
 * for 15 extra minutes. That request path keeps an in-flight flag and a last-success time under
 * one lock, so a second click while one runs, or within five minutes of a success, is skipped.
 * Initialize must run before any click events can arrive. Unregister swallows failures so it can
 * run at teardown, including from the finalizer.
 */
using AlriTra.Contracts.Services;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Services.DTO.V2.TimeExtensionRequests;
using AlriTra.Helpers;
using AlriTra.Services;
using ApplicationInsights.Core.Interfaces;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.Windows.AppNotifications;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using System.Web;
using WinUIEx;

namespace AlriTra.Notifications;

public class AppNotificationService : IAppNotificationService
{
    private readonly INavigationService _navigationService;
    private readonly INotificationApiClient _apiClient;
    /// <summary>
    /// Optional, like the current-user service; if either is null, TryCreateRequestMoreTimeAsync
    /// logs "MissingDependencies" and returns false without sending anything.
    /// </summary>
    private readonly IRequestMoreTimeService? _requestMoreTimeService;
    private readonly ICurrentUserService? _currentUserService;
    private readonly ILoggerService? _logger;
    /// <summary>
    /// Set only after CreateAsync succeeds, so a failed attempt does not start the five-minute
    /// wait. It is read and written only under _debounceLock.
    /// </summary>
    private DateTime? _lastToastRequestMoreTimeUtc;
    /// <summary>
    /// True from the moment a call passes the debounce checks until that call's finally block runs.
    /// Only the call that set it clears it.
    /// </summary>
    private bool _toastRequestMoreTimeInFlight;
    private readonly object _debounceLock = new();

    private static readonly TimeSpan ToastRequestDebounceInterval = TimeSpan.FromMinutes(5);

    public AppNotificationService(
        INavigationService navigationService,
        INotificationApiClient apiClient,
        IRequestMoreTimeService? requestMoreTimeService = null,
        ICurrentUserService? currentUserService = null,
        ILoggerService? logger = null)
    {
        _navigationService = navigationService;
        _apiClient = apiClient;
        _requestMoreTimeService = requestMoreTimeService;
        _currentUserService = currentUserService;
        _logger = logger;
    }

    /// <summary>
    /// Any exception from Unregister is swallowed here, because an exception escaping a finalizer
    /// would end the process.
    /// </summary>
    ~AppNotificationService()
    {
        try
        {
            Unregister();
        }
        catch {}
    }

    /// <summary>
    /// Initializes the app notification handler and registers the app for notifications.
    /// </summary>
    public void Initialize()
    {
        try
        {
            // The handler is attached before Register, so clicks delivered once registration is
            // done already have a subscriber.
            AppNotificationManager.Default.NotificationInvoked += OnNotificationInvoked;
            AppNotificationManager.Default.Register();
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// Handles notification invocations (e.g., button clicks) in the app.
    /// </summary>
    public void OnNotificationInvoked(AppNotificationManager sender, AppNotificationActivatedEventArgs args)
    {
        // Parse the notification arguments to determine what action to take.
        var parsedArgs = ParseArguments(args.Argument);
        // The argument is parsed like a URL query, for example
        // "action=RequestMoreTime&limitType=Game". A missing key yields null, which matches no
        // case and falls to default.
        var action = parsedArgs["action"];

        switch (action)
        {
            case "Settings":
                // Navigate to settings. Page keys are the view models' full names (PageService).
                App.MainWindow.DispatcherQueue.TryEnqueue(() =>
                {
                    _navigationService.NavigateTo("AlriTra.ViewModels.SettingsViewModel");
                });
                break;

            case "RequestMoreTime":
                // Child clicked "Request More Time" on backend limit-reached toast.
                var limitType = NormalizeLimitType(parsedArgs["limitType"]) ?? "ScreenTime";
                // The task is not awaited and its bool is discarded. The method catches and logs
                // its own errors, so nothing needs observing here. A missing or blank limitType
                // becomes "ScreenTime".
                _ = TryCreateRequestMoreTimeAsync(limitType);
                break;

            case "ToastClick":
                // Navigate to Notification Center when a toast body is clicked.
                App.MainWindow.DispatcherQueue.TryEnqueue(() =>
                {
                    _navigationService.NavigateTo("AlriTra.ViewModels.NotificationCenterViewModel");
                });
                break;

            case "Schedule":
                // Navigate to Schedule section (child's own schedule view).
                App.MainWindow.DispatcherQueue.TryEnqueue(() =>
                {
                    _navigationService.NavigateTo("AlriTra.ViewModels.ChildScheduleViewModel");
                });
                break;

            case "Dismiss":
                // Dismiss notification: no navigation needed, just bring window to front.
                break;

            default:
                break;
        }

        // Bring the app to the front instead of minimizing it.
        App.MainWindow.DispatcherQueue.TryEnqueue(() =>
        {
            // Runs for every action, including Dismiss and unknown ones. It is queued after any
            // navigation item queued above.
            App.MainWindow.BringToFront();
        });
    }

    public async Task<bool> TryCreateRequestMoreTimeAsync(string limitType, string reason = "Requested from time warning")
    {
        // Normalized again because callers other than the click handler pass raw values. For
        // example "game" becomes "GameTime", and null or blank becomes "ScreenTime".
        var normalizedLimitType = NormalizeLimitType(limitType) ?? "ScreenTime";
        // Records whether this call claimed the in-flight flag. The finally block then clears only
        // a flag this call set, not one held by a concurrent call that got there first.
        var ownsInFlight = false;

        try
        {
            if (_requestMoreTimeService is null || _currentUserService is null)
            {
                _logger?.LogEvent("ToastRequestMoreTime_Skipped", new Dictionary<string, string>
                {
                    { "Reason", "MissingDependencies" }
                });
                return false;
            }

            if (!_currentUserService.IsChild())
            {
                _logger?.LogEvent("ToastRequestMoreTime_Skipped", new Dictionary<string, string>
                {
                    { "Reason", "NotChildUser" }
                });
                return false;
            }

            // Both checks and the flag set sit in one locked block, so two concurrent clicks
            // cannot both pass. Example: after a success at minute 0, a click at minute 4 is
            // "Debounced" and a click at minute 5 proceeds.
            lock (_debounceLock)
            {
                if (_toastRequestMoreTimeInFlight)
                {
                    _logger?.LogEvent("ToastRequestMoreTime_Skipped", new Dictionary<string, string>
                    {
                        { "Reason", "InFlight" },
                        { "LimitType", normalizedLimitType }
                    });
                    return false;
                }

                if (_lastToastRequestMoreTimeUtc.HasValue &&
                    DateTime.UtcNow - _lastToastRequestMoreTimeUtc.Value < ToastRequestDebounceInterval)
                {
                    _logger?.LogEvent("ToastRequestMoreTime_Skipped", new Dictionary<string, string>
                    {
                        { "Reason", "Debounced" },
                        { "LimitType", normalizedLimitType }
                    });
                    return false;
                }

                _toastRequestMoreTimeInFlight = true;
                ownsInFlight = true;
            }

            // The flag is already claimed here, so this early return and every other exit still
            // release it through finally.
            var childUserId = _currentUserService.GetFamilyMemberUserId();
            var familyId = _currentUserService.GetFamilyId();

            if (string.IsNullOrWhiteSpace(childUserId) || string.IsNullOrWhiteSpace(familyId))
            {
                _logger?.LogEvent("ToastRequestMoreTime_Skipped", new Dictionary<string, string>
                {
                    { "Reason", "MissingIdentityContext" },
                    { "HasChildUserId", (!string.IsNullOrWhiteSpace(childUserId)).ToString() },
                    { "HasFamilyId", (!string.IsNullOrWhiteSpace(familyId)).ToString() },
                    { "LimitType", normalizedLimitType }
                });
                return false;
            }

            var request = new CreateTimeExtensionRequestDTO
            {
                FamilyId = familyId,
                LimitType = normalizedLimitType,
                RequestedMinutes = 15,
                Reason = reason
            };

            // If this throws, the catch logs and returns false. The timestamp stays unchanged, so
            // the next click is not debounced.
            await _requestMoreTimeService.CreateAsync(childUserId, request);

            lock (_debounceLock)
            {
                _lastToastRequestMoreTimeUtc = DateTime.UtcNow;
            }

            // The confirmation is queued on the main window's dispatcher because this continuation
            // may not resume on the UI thread.
            App.MainWindow.DispatcherQueue.TryEnqueue(() =>
            {
                ShowCustomNotification("Request sent! Waiting for parent approval.");
            });

            _logger?.LogEvent("ToastRequestMoreTime_Success", new Dictionary<string, string>
            {
                { "LimitType", normalizedLimitType }
            });

            return true;
        }
        catch (Exception ex)
        {
            _logger?.LogEvent("ToastRequestMoreTime_Failed", new Dictionary<string, string>
            {
                { "LimitType", normalizedLimitType },
                { "ErrorType", ex.GetType().Name }
            });
            _logger?.LogException(ex);
            return false;
        }
        finally
        {
            if (ownsInFlight)
            {
                lock (_debounceLock)
                {
                    _toastRequestMoreTimeInFlight = false;
                }
            }
        }
    }

    public bool Show(string payload)
    {
        // The payload is the notification's XML content, as produced by the Generate*Payload
        // helpers.
        var appNotification = new AppNotification(payload);
        AppNotificationManager.Default.Show(appNotification);
        // Track if notification was displayed by checking if it has a valid ID.
        // Microsoft.Windows.AppNotifications.AppNotification.Id is uint (not nullable).
        return appNotification.Id != 0;
    }

    // Explicit interface implementation for IAppNotificationService.ShowCustomNotification(string)
    void IAppNotificationService.ShowCustomNotification(string message)
    {
        ShowCustomNotification(message);
    }

    // Explicit interface implementation for IAppNotificationService.ShowCustomNotification(string[], int)
    Task IAppNotificationService.ShowCustomNotification(string[] messages, int delay)
    {
        // Forwards to the public overload, leaving isCritical at false.
        return ShowCustomNotification(messages, delay);
    }

    /// <summary>
    /// A null or empty message shows nothing. Otherwise isCritical and the app base directory go to
    /// the payload helper.
    /// </summary>
    public void ShowCustomNotification(string message, bool isCritical = false)
    {
        if (!string.IsNullOrEmpty(message))
        {
            var payload = message.GenerateToastPayload(AppContext.BaseDirectory, isCritical);
            Show(payload);
        }
    }

    public void ShowTimeBankPausedNotification(string title, string message, string dismissText, string viewTimeBankText)
    {
        // Only the title is checked. The message and button texts pass through to the payload
        // helper as given.
        if (string.IsNullOrWhiteSpace(title))
        {
            return;
        }

        var payload = title.GenerateTimeBankPausedToastPayload(
            message,
            AppContext.BaseDirectory,
            dismissText,
            viewTimeBankText);

        Show(payload);
    }

    // Shows a critical warning notification with Request More Time button for child users.
    public Task ShowCriticalWarningWithRequestMoreTimeAsync(string message, string limitType)
    {
        if (!string.IsNullOrEmpty(message))
        {
            var payload = message.GenerateToastPayloadWithRequestMoreTime(AppContext.BaseDirectory, limitType);
            Show(payload);
        }

        return Task.CompletedTask;
    }

    public Task ShowGameTimeWarningAsync(string gameName, int remainingMinutes, string message)
    {
        // The local notification is critical at five or fewer minutes left: 5 is critical, 6 is
        // normal. The server warning below runs in the background and is not awaited, so the
        // returned task is already complete.
        ShowCustomNotification(message, isCritical: remainingMinutes <= 5);

        if (_apiClient != null)
        {
            try
            {
                _ = Task.Run(async () => await _apiClient.SendGameTimeLimitWarningAsync(gameName, remainingMinutes));
            }
            catch (Exception)
            {
                // Silently ignore notification failures to not disrupt user experience.
            }
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Each message becomes its own notification. The pause follows every message, including the
    /// last, but only when delay is positive and there are at least two messages. For example,
    /// three messages with 1500 ms take about 4.5 s.
    /// </summary>
    public async Task ShowCustomNotification(string[] messages, int delay = 1500, bool isCritical = false)
    {
        foreach (var message in messages)
        {
            ShowCustomNotification(message, isCritical);
            if (delay > 0 && messages.Length > 1)
            {
                await Task.Delay(delay);
            }
        }
    }

    public NameValueCollection ParseArguments(string arguments)
    {
        return HttpUtility.ParseQueryString(arguments);
    }

    /// <summary>
    /// Case-insensitive: "Game" or "GameTime" gives "GameTime", and "Screen" or "ScreenTime" gives
    /// "ScreenTime". Null or whitespace gives null, and any other value is returned unchanged.
    /// </summary>
    private static string? NormalizeLimitType(string? raw)
    {
        if (string.IsNullOrWhiteSpace(raw))
        {
            return null;
        }

        if (string.Equals(raw, "GameTime", StringComparison.OrdinalIgnoreCase) ||
            string.Equals(raw, "Game", StringComparison.OrdinalIgnoreCase))
        {
            return "GameTime";
        }

        if (string.Equals(raw, "ScreenTime", StringComparison.OrdinalIgnoreCase) ||
            string.Equals(raw, "Screen", StringComparison.OrdinalIgnoreCase))
        {
            return "ScreenTime";
        }

        return raw;
    }

    public void Unregister()
    {
        // Unregister the AppNotificationManager. In some cases (e.g., on app shutdown)
        // the COM object may already be detached or throw an exception. Handle common
        // COM exceptions gracefully so callers (Dispose/finalizer) won't crash.
        try
        {
            AppNotificationManager.Default.Unregister();
        }
        catch (COMException)
        {
            // COM may be already disconnected or not available during shutdown - ignore.
        }
        catch (TypeInitializationException)
        {
            // Defensive: some environments may throw during manager type access.
        }
        catch (Exception ex)
        {
            // Unexpected: log so issues can be investigated, but avoid crashing the process.
            _logger?.LogException(ex);
        }
    }
}
