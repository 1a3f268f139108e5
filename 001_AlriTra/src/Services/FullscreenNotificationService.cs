/*
 * Shows small always-on-top notification cards in a chosen screen corner, one card at a time. The
 * public Show methods check a settings switch, turn each request into a queued item and post
 * ProcessQueueAsync to the main window's dispatcher. That loop drains the queue and awaits
 * ShowNotificationAsync for each item. ShowNotificationAsync builds a borderless window, sizes and
 * places it from an estimate of its text, then waits either for a timeout or for the window's
 * Closed event. CleanupCurrentWindow is the close path used by timeouts, the close, Dismiss and
 * action buttons, Escape and Dispose: it detaches the handlers kept in fields, closes the window
 * and restarts the queue when it is idle.
 */
using System.Collections.Concurrent;
using System.Media;
using Microsoft.UI;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using AlriTra.Contracts.Services;
using AlriTra.Helpers;
using WinRT.Interop;
using Windows.UI;
using Windows.Graphics;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Automation.Provider;
using Microsoft.UI.Xaml.Input;
using System.Runtime.InteropServices;

namespace AlriTra.Services;

public class FullscreenNotificationService : IFullscreenNotificationService, IDisposable
{
    private bool _disposed;
    /// <summary>
    /// The one card currently on screen, or null; ShowNotificationAsync closes any earlier card
    /// before it assigns a new one here.
    /// </summary>
    private Window? _notificationWindow;
    private readonly IAppNotificationService _appNotificationService;
    private readonly IUsageSettingsService _settingsService;
    private readonly ILogger? _logger;
    /// <summary>
    /// Re-entry guard for ProcessQueueAsync, so only one drain loop runs at a time even when
    /// several Show calls each post a run.
    /// </summary>
    private bool _isProcessingQueue;
    /// <summary>
    /// Token source for the card now showing; the auto-dismiss wait links to it, so cancelling it
    /// from Dispose ends that wait early.
    /// </summary>
    private CancellationTokenSource? _currentNotificationCts;
    /// <summary>
    /// The handler delegates and buttons below are kept so CleanupCurrentWindow can unsubscribe
    /// exactly the delegates that were attached before it closes the window.
    /// </summary>
    private KeyEventHandler? _panelKeyDownHandler;
    private RoutedEventHandler? _closeButtonClickHandler;
    private RoutedEventHandler? _acknowledgeButtonClickHandler;
    private RoutedEventHandler? _actionButtonClickHandler;
    private Button? _closeButton;
    private Button? _acknowledgeButton;
    private Button? _actionButton;
    private static readonly Color PurpleMain = Windows.UI.Color.FromArgb(255, 83, 9, 102);
    private static readonly Color PurpleHover = Windows.UI.Color.FromArgb(255, 101, 21, 121);
    private static readonly Color BodyMutedLight = Windows.UI.Color.FromArgb(255, 113, 113, 113);
    private static readonly Color BodyMutedDark = Windows.UI.Color.FromArgb(255, 170, 170, 170);
    private static readonly Color BorderLight = Windows.UI.Color.FromArgb(212, 212, 212, 212);
    private static readonly Color BorderDark = Windows.UI.Color.FromArgb(180, 80, 80, 80);
    private static readonly Color ButtonBorderLight = Windows.UI.Color.FromArgb(255, 212, 212, 212);
    private static readonly Color ButtonBorderDark = Windows.UI.Color.FromArgb(255, 104, 104, 104);
    /// <summary>
    /// Fallback sound used when the NotificationSoundPath setting is missing or blank.
    /// </summary>
    private const string DEFAULT_SOUND_PATH = @"C:\Windows\Media\Windows Exclamation.wav";
    /// <summary>
    /// The layout constants serve both the built controls and CalculateNotificationSize, so
    /// changing one changes the estimated window height as well.
    /// </summary>
    private const int NotificationCardWidth = 312;
    private const int NotificationPadding = 14;
    private const int NotificationStackSpacing = 11;
    private const int NotificationIconSize = 18;
    private const int NotificationButtonHeight = 32;
    private const int NotificationCloseButtonSize = 24;
    /// <summary>
    /// Win32 extended-style index and bits; they are OR-ed into the window's existing extended
    /// style in ConfigureWindowPresenter.
    /// </summary>
    private const int GWL_EXSTYLE = -20;
    private const int WS_EX_TOPMOST = 0x00000008;
    private const int WS_EX_NOACTIVATE = 0x08000000;
    private const int WS_EX_TRANSPARENT = 0x00000020;
    private const int WS_EX_LAYERED = 0x00080000;
    /// <summary>
    /// Tells MonitorFromWindow to return the primary monitor when the window is on no monitor, so a
    /// valid handle is returned.
    /// </summary>
    private const uint MONITOR_DEFAULTTOPRIMARY = 0x00000001;
    /// <summary>
    /// Shown in place of a null, empty or whitespace-only message.
    /// </summary>
    private const string DefaultFullscreenMessage = "AlriTra restriction is in effect.";

    [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
    private static extern int SetWindowLong(IntPtr hwnd, int index, int newStyle);

    [DllImport("user32.dll", EntryPoint = "GetWindowLong")]
    private static extern int GetWindowLong(IntPtr hwnd, int index);

    [DllImport("user32.dll", EntryPoint = "MonitorFromWindow")]
    private static extern IntPtr MonitorFromWindow(IntPtr hwnd, uint dwFlags);

    [DllImport("user32.dll", EntryPoint = "GetMonitorInfo")]
    private static extern bool GetMonitorInfo(IntPtr hMonitor, ref MONITORINFO lpmi);

    /// <summary>
    /// Sequential layout makes the managed struct match the native MONITORINFO that GetMonitorInfo
    /// fills in by reference.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    private struct MONITORINFO
    {
        public uint cbSize;
        public RECT rcMonitor;
        public RECT rcWork;
        public uint dwFlags;
    }

    [StructLayout(LayoutKind.Sequential)]
    private struct RECT
    {
        public int left, top, right, bottom;
    }

    /// <summary>
    /// Concurrent because the Show methods enqueue from whatever thread calls them, while the UI
    /// thread dequeues.
    /// </summary>
    private readonly ConcurrentQueue<NotificationItem> _notificationQueue = new();

    public FullscreenNotificationService(
        IAppNotificationService appNotificationService,
        IUsageSettingsService settingsService,
        ILogger? logger = null)
    {
        _appNotificationService = appNotificationService;
        _settingsService = settingsService;
        _logger = logger;

        LogInfo("FullscreenNotificationService initialized");
    }

    /// <summary>
    /// A durationMs of 0 means "use the configured duration", and any other value is used as given.
    /// The method returns once the item is queued, without waiting for the card to appear.
    /// </summary>
    public void ShowFullscreenNotification(string message, int durationMs = 5000, bool critical = false)
    {
        try
        {
            // When fullscreen notifications are switched off the request is dropped and nothing is
            // queued.
            var shouldShow = _settingsService.GetSettingsBool("FullscreenNotificationsEnabled", true);
            if (!shouldShow)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(message))
            {
                message = DefaultFullscreenMessage;
            }

            var actualDuration = GetActualDuration(durationMs, critical);

            var notification = new NotificationItem
            {
                Message = message,
                DurationMs = actualDuration,
                IsCritical = critical
            };

            // Queue first, then post processing; if a drain loop is already running, the posted
            // run sees the guard flag and returns, and the running loop picks this item up.
            _notificationQueue.Enqueue(notification);

            App.MainWindow.DispatcherQueue.TryEnqueue(async () =>
            {
                await ProcessQueueAsync();
            });
        }
        catch (Exception ex)
        {
            LogError("Error showing notification: " + ex.Message, ex);
        }
    }

    /// <summary>
    /// Same flow as ShowFullscreenNotification, but the item also carries a button label and
    /// callback. The action button is only built when both the label is non-empty and the callback
    /// is non-null.
    /// </summary>
    public void ShowFullscreenNotificationWithAction(string message, string actionLabel, Action onAction, int durationMs = 5000, bool critical = false)
    {
        try
        {
            var shouldShow = _settingsService.GetSettingsBool("FullscreenNotificationsEnabled", true);
            if (!shouldShow)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(message))
            {
                message = DefaultFullscreenMessage;
            }

            var actualDuration = GetActualDuration(durationMs, critical);

            var notification = new NotificationItem
            {
                Message = message,
                DurationMs = actualDuration,
                IsCritical = critical,
                ActionLabel = actionLabel,
                OnAction = onAction
            };

            _notificationQueue.Enqueue(notification);

            App.MainWindow.DispatcherQueue.TryEnqueue(async () =>
            {
                await ProcessQueueAsync();
            });
        }
        catch (Exception ex)
        {
            LogError("Error showing notification with action: " + ex.Message, ex);
        }
    }

    /// <summary>
    /// Resolves a duration of 0 from settings, with separate keys and defaults for critical and
    /// normal cards. Example: (0, true) reads CriticalNotificationDuration with a default of 15000;
    /// (0, false) reads NormalNotificationDuration with 5000; (3000, either) returns 3000.
    /// </summary>
    private int GetActualDuration(int requestedDuration, bool isCritical)
    {
        if (requestedDuration == 0)
        {
            var settingKey = isCritical ? "CriticalNotificationDuration" : "NormalNotificationDuration";
            var defaultDuration = isCritical ? 15000 : 5000;
            return _settingsService.GetSettingsInt(settingKey, defaultDuration);
        }
        return requestedDuration;
    }

    /// <summary>
    /// Runs on the UI thread, because every caller reaches it through the main window's
    /// DispatcherQueue. Items are shown strictly one after another, because each
    /// ShowNotificationAsync call is awaited before the next item is dequeued.
    /// </summary>
    private async Task ProcessQueueAsync()
    {
        if (_isProcessingQueue)
        {
            return;
        }

        _isProcessingQueue = true;

        try
        {
            while (_notificationQueue.TryDequeue(out var notification))
            {
                _currentNotificationCts?.Cancel();
                // Each item gets a fresh token source, which is the one Dispose can cancel.
                _currentNotificationCts = new CancellationTokenSource();

                try
                {
                    await ShowNotificationAsync(
                        notification.Message,
                        notification.DurationMs,
                        notification.IsCritical,
                        _currentNotificationCts.Token,
                        notification.ActionLabel,
                        notification.OnAction);
                    // The item's completion source records the outcome: true when the show
                    // finished, false on cancellation, or the exception when the show failed.
                    notification.CompletionSource.SetResult(true);
                }
                catch (OperationCanceledException)
                {
                    notification.CompletionSource.SetResult(false);
                }
                catch (Exception ex)
                {
                    LogError("Error showing fullscreen notification: " + ex.Message, ex);
                    notification.CompletionSource.SetException(ex);
                }
            }
        }
        catch (Exception ex)
        {
            LogError("Error processing notification queue: " + ex.Message, ex);
        }
        finally
        {
            // The flag is reset before the re-check, so an item whose posted run bounced off the
            // flag while this loop was finishing still gets shown here.
            _isProcessingQueue = false;

            if (!_notificationQueue.IsEmpty)
            {
                await ProcessQueueAsync();
            }
        }
    }

    /// <summary>
    /// Window creation must happen on the UI thread. When it is called from elsewhere, the method
    /// re-posts itself there and bridges the result back through a TaskCompletionSource, so the
    /// caller still awaits the whole show.
    /// </summary>
    private async Task ShowNotificationAsync(string message, int durationMs, bool critical, CancellationToken cancellationToken, string? actionLabel = null, Action? onAction = null)
    {
        try
        {
            if (!App.MainWindow.DispatcherQueue.HasThreadAccess)
            {
                var tcs = new TaskCompletionSource<bool>();
                App.MainWindow.DispatcherQueue.TryEnqueue(async () =>
                {
                    try
                    {
                        await ShowNotificationAsync(message, durationMs, critical, cancellationToken, actionLabel, onAction);
                        tcs.SetResult(true);
                    }
                    catch (Exception ex)
                    {
                        tcs.SetException(ex);
                    }
                });
                await tcs.Task;
                return;
            }

            // Closes any card still open, so at most one notification window exists.
            CleanupCurrentWindow();

            _notificationWindow = new Window();

            ConfigureNotificationWindow(_notificationWindow, message, critical, actionLabel, onAction);

            // Sound plays only for critical cards, and only while the sound setting is on.
            if (critical &&
                _settingsService.GetSettingsBool("NotificationSoundEnabled", true))
            {
                PlayNotificationSound();
            }

            // The window is shown before the wait starts, so the timer counts from when the card
            // appears.
            _notificationWindow.Activate();

            // A critical card waits for the user only when acknowledgment is required. In that
            // case this method waits after Activate until the card is closed, with no delay.
            bool shouldAutoDismiss = !critical || !_settingsService.GetSettingsBool("RequireAcknowledgmentForCritical", true);

            if (shouldAutoDismiss)
            {
                // The linked source ends the wait either when durationMs passes or when the outer
                // token is cancelled. Cancellation is caught below, so in both cases the card is
                // closed and the method returns normally.
                using var delayCts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
                delayCts.CancelAfter(durationMs);

                try
                {
                    await Task.Delay(durationMs, delayCts.Token);
                    CleanupCurrentWindow();
                }
                catch (OperationCanceledException)
                {
                    CleanupCurrentWindow();
                }
            }
            else
            {
                // No timer here: the wait completes only when the window's Closed event fires,
                // which Close in CleanupCurrentWindow raises after Dismiss, the close button, the
                // action button or Escape.
                var closedTcs = new TaskCompletionSource<bool>();
                _notificationWindow.Closed += (s, e) => closedTcs.TrySetResult(true);
                await closedTcs.Task;
            }
        }
        catch (Exception ex)
        {
            LogError("Error creating overlay window: " + ex.Message, ex);
            // Rethrown so ProcessQueueAsync logs it again and stores it on the item's completion
            // source.
            throw;
        }
    }

    /// <summary>
    /// Builds the card content and presentation first, because the size estimate needs the same
    /// presentation data, then applies window styles and then the size and position.
    /// </summary>
    private void ConfigureNotificationWindow(Window window, string message, bool critical, string? actionLabel = null, Action? onAction = null)
    {
        try
        {
            // The "fullscreen-action" tag is passed only when an action label is present,
            // otherwise null.
            var presentation = message.GetNotificationPresentation(null, actionLabel, !string.IsNullOrWhiteSpace(actionLabel) ? "fullscreen-action" : null);
            var panel = CreateNotificationPanel(message, critical, actionLabel, onAction, presentation);
            window.Content = panel;

            // Focusing the panel when the window activates lets its KeyDown handler receive Escape
            // without a click first.
            window.Activated += (s, e) =>
            {
                panel?.Focus(FocusState.Programmatic);
            };

            // This interaction test must match the one in CreateNotificationPanel, so that the
            // height estimate reserves room for the button row exactly when one is built.
            var requireAcknowledgment = critical && _settingsService.GetSettingsBool("RequireAcknowledgmentForCritical", true);
            var hasActionButton = !string.IsNullOrEmpty(actionLabel) && onAction != null;
            var needsInteraction = requireAcknowledgment || hasActionButton;
            var allowClickThrough = true;

            // allowClickThrough is true and goes in as needsInteraction, so only WS_EX_TOPMOST is
            // added and the card keeps receiving clicks.
            ConfigureWindowPresenter(window, allowClickThrough);
            ConfigureWindowSize(window, presentation, needsInteraction);
        }
        catch (Exception ex)
        {
            LogError("Error configuring notification window: " + ex.Message, ex);
            throw;
        }
    }

    /// <summary>
    /// Estimates the card height from character counts rather than measured text. Example: a
    /// 45-character title gives (45+29)/30 = 2 lines, so max(24, 40) = 40 px; an 80-character body
    /// gives (80+37)/38 = 3 lines × 18 = 54 px. The total is 28 + 40 + 11 + 54 = 133, plus 29 with
    /// detail text and plus 43 with buttons. The result is never below 124, and the width is fixed
    /// at 312.
    /// </summary>
    private static (int Width, int Height) CalculateNotificationSize(
        ResourceExtensions.NotificationPresentation presentation,
        bool hasButtons)
    {
        var hasDetailText = !string.IsNullOrWhiteSpace(presentation.DetailText);
        // The Math.Max keeps an empty title counted as one line: (0+29)/30 is 0.
        var estimatedTitleLines = Math.Max(1, (presentation.Title.Length + 29) / 30);
        var estimatedBodyLines = Math.Max(1, (presentation.Body.Length + 37) / 38);

        var estimatedHeight = (NotificationPadding * 2);
        estimatedHeight += Math.Max(NotificationCloseButtonSize, estimatedTitleLines * 20);
        estimatedHeight += NotificationStackSpacing;
        // Body lines are counted at NotificationIconSize (18 px) each.
        estimatedHeight += estimatedBodyLines * NotificationIconSize;

        if (hasDetailText)
        {
            estimatedHeight += 29;
        }

        if (hasButtons)
        {
            estimatedHeight += NotificationButtonHeight + NotificationStackSpacing;
        }

        return (NotificationCardWidth, Math.Max(estimatedHeight, 124));
    }

    /// <summary>
    /// Presenter flags remove resizing and window chrome. The Win32 extended style then decides
    /// whether the card can be clicked: without interaction it also gets no-activate, layered and
    /// transparent bits, so input passes through to windows underneath.
    /// </summary>
    private void ConfigureWindowPresenter(Window window, bool needsInteraction = false)
    {
        // These properties exist only on an OverlappedPresenter; with any other presenter they are
        // skipped and only the Win32 style is applied.
        if (window.AppWindow.Presenter is OverlappedPresenter presenter)
        {
            presenter.IsMaximizable = false;
            presenter.IsMinimizable = false;
            presenter.IsResizable = false;
            presenter.IsAlwaysOnTop = true;

            presenter.SetBorderAndTitleBar(false, false);
        }

        try
        {
            var hwnd = WindowNative.GetWindowHandle(window);

            // Read-modify-write keeps the extended-style bits the window already has and only adds
            // new ones.
            int exStyle = GetWindowLong(hwnd, GWL_EXSTYLE);

            if (needsInteraction)
            {
                SetWindowLong(hwnd, GWL_EXSTYLE, exStyle | WS_EX_TOPMOST);
            }
            else
            {
                SetWindowLong(hwnd, GWL_EXSTYLE, exStyle | WS_EX_TOPMOST | WS_EX_NOACTIVATE | WS_EX_LAYERED | WS_EX_TRANSPARENT);
            }

            // Verify the style was set correctly
            int verifyStyle = GetWindowLong(hwnd, GWL_EXSTYLE);
            if ((verifyStyle & WS_EX_TOPMOST) == 0)
            {
                LogError("Notification window failed to stay on top.");
            }
        }
        catch (Exception ex)
        {
            LogError("Error setting window style: " + ex.Message, ex);
        }
    }

    /// <summary>
    /// Resizes first, then places the card 20 px from the left or right edge and 20 px from the top
    /// or 40 px from the bottom of the display. Example on 1920×1080 with a 312×133 card: TopRight
    /// gives x = 1920 − 312 − 20 = 1588, y = 20; BottomLeft gives x = 20, y = 1080 − 133 − 40 =
    /// 907.
    /// </summary>
    private void ConfigureWindowSize(
        Window window,
        ResourceExtensions.NotificationPresentation presentation,
        bool hasButtons)
    {
        try
        {
            var (estimatedWidth, estimatedHeight) = CalculateNotificationSize(presentation, hasButtons);
            var width = estimatedWidth;
            var height = estimatedHeight;

            window.AppWindow.Resize(new SizeInt32(width, height));

            var displaySize = GetActiveDisplaySize(window);
            var screenWidth = displaySize.Item1;
            var screenHeight = displaySize.Item2;

            // Any value other than the four corner names falls to the default case, which is
            // top-left.
            var cornerPosition = _settingsService.GetSettings("NotificationCornerPosition", "TopRight");

            int x = 20,
                y = 20;
            switch (cornerPosition)
            {
                case "TopRight":
                    x = screenWidth - width - 20;
                    y = 20;
                    break;
                case "TopLeft":
                    x = 20;
                    y = 20;
                    break;
                case "BottomRight":
                    x = screenWidth - width - 20;
                    y = screenHeight - height - 40;
                    break;
                case "BottomLeft":
                    x = 20;
                    y = screenHeight - height - 40;
                    break;
                default:
                    x = 20;
                    y = 20;
                    break;
            }

            window.AppWindow.Move(new PointInt32(x, y));
        }
        catch (Exception ex)
        {
            LogError("Error configuring window size: " + ex.Message, ex);
            // On any failure the card is still moved into view at 20,20.
            window.AppWindow.Move(new PointInt32(20, 20));
        }
    }

    /// <summary>
    /// Returns the full bounds of the monitor holding the window (rcMonitor, which includes the
    /// taskbar area, not rcWork). If that lookup fails, it uses the main window's size raised to at
    /// least 1920×1080, and after that a fixed 1920×1080.
    /// </summary>
    private (int, int) GetActiveDisplaySize(Window window)
    {
        try
        {
            // Get the monitor handle for the window
            var hmon = MonitorFromWindow(WindowNative.GetWindowHandle(window), MONITOR_DEFAULTTOPRIMARY);

            if (hmon != IntPtr.Zero)
            {
                // GetMonitorInfo requires cbSize to be set to the struct size before the call.
                var monitorInfo = new MONITORINFO { cbSize = (uint)Marshal.SizeOf<MONITORINFO>() };

                if (GetMonitorInfo(hmon, ref monitorInfo))
                {
                    var width = monitorInfo.rcMonitor.right - monitorInfo.rcMonitor.left;
                    var height = monitorInfo.rcMonitor.bottom - monitorInfo.rcMonitor.top;
                    return (width, height);
                }
            }

            var mainWindow = App.MainWindow;
            if (mainWindow.AppWindow != null)
            {
                // Each dimension is raised to at least 1920 and 1080, so a small main window never
                // yields a display smaller than that.
                return (Math.Max(1920, mainWindow.AppWindow.Size.Width), Math.Max(1080, mainWindow.AppWindow.Size.Height));
            }
        }
        catch (Exception ex)
        {
            LogError("Error getting display size: " + ex.Message, ex);
        }

        return (1920, 1080);
    }

    /// <summary>
    /// Builds the card as Grid → Border → StackPanel, with header, body, an optional detail row and
    /// an optional button row. The root must stay a Grid, because CleanupCurrentWindow only
    /// detaches the Escape handler when the window content is a Grid.
    /// </summary>
    private Grid CreateNotificationPanel(
        string message,
        bool critical,
        string? actionLabel,
        Action? onAction,
        ResourceExtensions.NotificationPresentation presentation)
    {
        var panelTheme = GetNotificationTheme();
        // Only an explicit Dark theme gets light text; Light and any other theme value, including
        // Default from the theme service, get black text.
        var textColor = panelTheme == ElementTheme.Dark
            ? Colors.White
            : Color.FromArgb(255, 0, 0, 0);
        var mutedTextColor = panelTheme == ElementTheme.Dark
            ? BodyMutedDark
            : BodyMutedLight;
        // The opacity setting becomes the background's alpha byte; the default 230 gives a
        // slightly see-through card.
        var alpha = (byte)_settingsService.GetSettingsInt("NotificationOpacity", 230);

        var requireAcknowledgment = critical &&
                                    _settingsService.GetSettingsBool("RequireAcknowledgmentForCritical", true);
        var hasActionButton = !string.IsNullOrEmpty(actionLabel) && onAction != null;
        var needsButtons = requireAcknowledgment || hasActionButton;

        var mainPanel = new StackPanel
        {
            Spacing = NotificationStackSpacing,
            Padding = new Thickness(NotificationPadding)
        };

        mainPanel.Children.Add(CreateHeaderRow(presentation, panelTheme, textColor, mutedTextColor, critical));
        mainPanel.Children.Add(CreateBodyTextBlock(presentation.Body, mutedTextColor));

        // The detail row is added under the same non-blank test that adds 29 px in
        // CalculateNotificationSize.
        if (!string.IsNullOrWhiteSpace(presentation.DetailText))
        {
            mainPanel.Children.Add(CreateDetailRow(
                presentation.DetailText!,
                presentation.DetailIconGlyph,
                textColor));
        }

        if (needsButtons)
        {
            mainPanel.Children.Add(CreateButtonRow(
                panelTheme,
                requireAcknowledgment,
                hasActionButton,
                actionLabel,
                onAction));
        }

        var backgroundBorder = CreateBackgroundBorder(panelTheme, alpha);
        backgroundBorder.Child = mainPanel;

        var grid = new Grid();
        grid.Children.Add(backgroundBorder);

        AutomationProperties.SetName(grid, critical ? "Critical Notification Panel" : "Notification Panel");

        // Stored in a field so CleanupCurrentWindow can remove this exact delegate. Escape closes
        // the card by the same path as the close button.
        _panelKeyDownHandler = (s, e) =>
        {
            if (e.Key == Windows.System.VirtualKey.Escape)
            {
                CleanupCurrentWindow();
            }
        };
        grid.KeyDown += _panelKeyDownHandler;

        return grid;
    }

    /// <summary>
    /// The header row is a two-column grid: a star column holds the icon-and-title grid, and an
    /// auto column holds the close button, so long titles wrap instead of pushing the button off
    /// the card.
    /// </summary>
    private Grid CreateHeaderRow(
        ResourceExtensions.NotificationPresentation presentation,
        ElementTheme appTheme,
        Color textColor,
        Color mutedTextColor,
        bool critical)
    {
        var headerRow = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                new ColumnDefinition { Width = GridLength.Auto }
            },
            ColumnSpacing = 8
        };

        var titlePanel = new Grid
        {
            ColumnDefinitions =
            {
                new ColumnDefinition { Width = GridLength.Auto },
                new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
            },
            ColumnSpacing = 9
        };

        var icon = new FontIcon
        {
            Glyph = presentation.IconGlyph,
            FontFamily = new FontFamily("Segoe MDL2 Assets"),
            FontSize = 15,
            Foreground = new SolidColorBrush(PurpleMain),
            Width = NotificationIconSize,
            Height = NotificationIconSize,
            VerticalAlignment = VerticalAlignment.Center
        };
        Grid.SetColumn(icon, 0);
        titlePanel.Children.Add(icon);

        var titleText = new TextBlock
        {
            Text = presentation.Title,
            FontSize = 15,
            FontWeight = FontWeights.Normal,
            TextWrapping = TextWrapping.Wrap,
            Foreground = new SolidColorBrush(textColor),
            VerticalAlignment = VerticalAlignment.Center,
            MaxLines = 2
        };
        Grid.SetColumn(titleText, 1);
        titlePanel.Children.Add(titleText);

        var closeButton = new Button
        {
            Content = new FontIcon
            {
                Glyph = "\uE711",
                FontFamily = new FontFamily("Segoe MDL2 Assets"),
                FontSize = 11,
                Foreground = new SolidColorBrush(mutedTextColor)
            },
            Width = NotificationCloseButtonSize,
            Height = NotificationCloseButtonSize,
            MinWidth = NotificationCloseButtonSize,
            MinHeight = NotificationCloseButtonSize,
            Padding = new Thickness(0),
            Background = new SolidColorBrush(Colors.Transparent),
            BorderThickness = new Thickness(0),
            VerticalAlignment = VerticalAlignment.Top
        };
        AutomationProperties.SetName(closeButton, "Close Notification");

        // Closing through CleanupCurrentWindow also fires the window's Closed event, which ends
        // the acknowledgment wait in ShowNotificationAsync.
        _closeButtonClickHandler = (s, e) =>
        {
            CleanupCurrentWindow();
        };
        closeButton.Click += _closeButtonClickHandler;
        _closeButton = closeButton;

        Grid.SetColumn(titlePanel, 0);
        Grid.SetColumn(closeButton, 1);

        headerRow.Children.Add(titlePanel);
        headerRow.Children.Add(closeButton);

        AutomationProperties.SetName(headerRow, critical ? "Critical Notification Header" : "Notification Header");

        return headerRow;
    }

    /// <summary>
    /// Body text wraps and can be selected; it uses the muted color picked for the theme.
    /// </summary>
    private static TextBlock CreateBodyTextBlock(string body, Color mutedTextColor)
    {
        return new TextBlock
        {
            Text = body,
            TextWrapping = TextWrapping.Wrap,
            FontSize = 13,
            Foreground = new SolidColorBrush(mutedTextColor),
            IsTextSelectionEnabled = true
        };
    }

    /// <summary>
    /// A horizontal row with an icon and a single line of detail text, both in the card's main text
    /// color and accent.
    /// </summary>
    private StackPanel CreateDetailRow(
        string detailText,
        string detailIconGlyph,
        Color textColor)
    {
        var detailPanel = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 10
        };

        var icon = new FontIcon
        {
            Glyph = detailIconGlyph,
            FontFamily = new FontFamily("Segoe MDL2 Assets"),
            FontSize = 15,
            Foreground = new SolidColorBrush(PurpleMain),
            Width = NotificationIconSize,
            Height = NotificationIconSize,
            VerticalAlignment = VerticalAlignment.Center
        };
        detailPanel.Children.Add(icon);

        var detailTextBlock = new TextBlock
        {
            Text = detailText,
            FontSize = 13,
            Foreground = new SolidColorBrush(textColor),
            VerticalAlignment = VerticalAlignment.Center
        };
        detailPanel.Children.Add(detailTextBlock);

        return detailPanel;
    }

    /// <summary>
    /// Builds the Dismiss button when acknowledgment is required and the action button when an
    /// action exists; a card can show either one or both.
    /// </summary>
    private StackPanel CreateButtonRow(
        ElementTheme appTheme,
        bool requireAcknowledgment,
        bool hasActionButton,
        string? actionLabel,
        Action? onAction)
    {
        var buttonRow = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 12
        };

        if (requireAcknowledgment)
        {
            var acknowledgeButton = CreateAcknowledgeButton(appTheme);
            _acknowledgeButtonClickHandler = (s, e) =>
            {
                CleanupCurrentWindow();
            };
            acknowledgeButton.Click += _acknowledgeButtonClickHandler;
            buttonRow.Children.Add(acknowledgeButton);
            _acknowledgeButton = acknowledgeButton;
        }

        if (hasActionButton)
        {
            var actionButton = CreateActionButton(actionLabel!);
            // A callback that throws is logged, and the card still closes afterwards.
            var capturedOnAction = onAction;
            _actionButtonClickHandler = (s, e) =>
            {
                try
                {
                    capturedOnAction?.Invoke();
                }
                catch (Exception ex)
                {
                    LogError("Error invoking action callback: " + ex.Message, ex);
                }

                CleanupCurrentWindow();
            };
            actionButton.Click += _actionButtonClickHandler;
            buttonRow.Children.Add(actionButton);
            _actionButton = actionButton;
        }

        return buttonRow;
    }

    /// <summary>
    /// "Light" and "Dark" force a theme; "System" and any other value, and any failure while
    /// reading the setting, fall back to the app's current theme from the theme selector service.
    /// </summary>
    private ElementTheme GetNotificationTheme()
    {
        try
        {
            var themeSetting = _settingsService.GetSettings("NotificationTheme", "System");
            return themeSetting switch
            {
                "Light" => ElementTheme.Light,
                "Dark" => ElementTheme.Dark,
                _ => App.GetService<IThemeSelectorService>().Theme
            };
        }
        catch
        {
            return App.GetService<IThemeSelectorService>().Theme;
        }
    }

    /// <summary>
    /// Only the background alpha follows the opacity setting; the border colors are fixed per
    /// theme.
    /// </summary>
    private Border CreateBackgroundBorder(ElementTheme appTheme, byte alpha)
    {
        var background = appTheme == ElementTheme.Dark
            ? Color.FromArgb(alpha, 35, 35, 35)
            : Color.FromArgb(alpha, 255, 255, 255);
        var borderColor = appTheme == ElementTheme.Dark ? BorderDark : BorderLight;

        return new Border
        {
            Background = new SolidColorBrush(background),
            BorderBrush = new SolidColorBrush(borderColor),
            BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(8)
        };
    }

    /// <summary>
    /// The Dismiss button, styled to match the theme; its click handler is attached in
    /// CreateButtonRow.
    /// </summary>
    private Button CreateAcknowledgeButton(ElementTheme appTheme)
    {
        var acknowledgeButton = new Button
        {
            Content = "Dismiss",
            FontWeight = FontWeights.Normal,
            Foreground = new SolidColorBrush(
                appTheme == ElementTheme.Dark ? Colors.White : Color.FromArgb(255, 0, 0, 0)),
            Background = new SolidColorBrush(
                appTheme == ElementTheme.Dark ? Color.FromArgb(255, 35, 35, 35) : Colors.White),
            BorderThickness = new Thickness(1),
            BorderBrush = new SolidColorBrush(
                appTheme == ElementTheme.Dark ? ButtonBorderDark : ButtonBorderLight),
            Padding = new Thickness(10, 0, 10, 0),
            Height = NotificationButtonHeight,
            MinWidth = 72,
            CornerRadius = new CornerRadius(8),
            FontSize = 12,
            FontFamily = new FontFamily("Segoe UI")
        };
        AutomationProperties.SetName(acknowledgeButton, "Dismiss Notification Button");

        return acknowledgeButton;
    }

    /// <summary>
    /// The action button uses the fixed purple accent in both themes, and its accessible name is
    /// built from the label.
    /// </summary>
    private Button CreateActionButton(string actionLabel)
    {
        var actionButton = new Button
        {
            Content = actionLabel,
            FontWeight = FontWeights.Normal,
            Foreground = new SolidColorBrush(Colors.White),
            Background = new SolidColorBrush(PurpleMain),
            BorderBrush = new SolidColorBrush(PurpleHover),
            BorderThickness = new Thickness(0),
            Padding = new Thickness(12, 0, 12, 0),
            Height = NotificationButtonHeight,
            MinWidth = 110,
            CornerRadius = new CornerRadius(8),
            FontSize = 12,
            FontFamily = new FontFamily("Segoe UI")
        };
        AutomationProperties.SetName(actionButton, actionLabel + " Button");

        return actionButton;
    }

    /// <summary>
    /// Any whitespace-only or empty stored path is replaced by the default sound path.
    /// </summary>
    private string GetSoundPath()
    {
        var soundPath = _settingsService.GetSettings("NotificationSoundPath", DEFAULT_SOUND_PATH);
        return string.IsNullOrWhiteSpace(soundPath) ? DEFAULT_SOUND_PATH : soundPath;
    }

    /// <summary>
    /// The sound setting is checked again here as well as at the caller. A missing file or a
    /// playback error is logged and never stops the card from showing.
    /// </summary>
    private void PlayNotificationSound()
    {
        if (!_settingsService.GetSettingsBool("NotificationSoundEnabled", true))
        {
            return;
        }

        try
        {
            var soundPath = GetSoundPath();
            if (File.Exists(soundPath))
            {
                var player = new SoundPlayer(soundPath);
                // SoundPlayer.Play plays without blocking, so window setup continues while the
                // sound plays.
                player.Play();
            }
            else
            {
                LogError("Notification sound file not found: " + soundPath);
            }
        }
        catch (Exception ex)
        {
            LogError("Error playing notification sound", ex);
        }
    }

    /// <summary>
    /// Detaches every stored handler, clears the button and handler fields, and closes the window.
    /// The finally block always clears the window field and, when items are waiting and no drain
    /// loop is running, posts a new queue run.
    /// </summary>
    private void CleanupCurrentWindow()
    {
        if (_notificationWindow != null)
        {
            try
            {
                // Window APIs must run on the UI thread, so an off-thread call posts a fresh
                // CleanupCurrentWindow to the dispatcher and leaves the try block; the finally
                // below still runs for this call.
                if (!App.MainWindow.DispatcherQueue.HasThreadAccess)
                {
                    App.MainWindow.DispatcherQueue.TryEnqueue(() => CleanupCurrentWindow());
                    return;
                }

                if (_notificationWindow.Content is Grid rootGrid)
                {
                    if (_panelKeyDownHandler != null)
                    {
                        rootGrid.KeyDown -= _panelKeyDownHandler;
                    }
                    _panelKeyDownHandler = null;
                }

                if (_closeButton != null && _closeButtonClickHandler != null)
                {
                    _closeButton.Click -= _closeButtonClickHandler;
                }
                if (_acknowledgeButton != null && _acknowledgeButtonClickHandler != null)
                {
                    _acknowledgeButton.Click -= _acknowledgeButtonClickHandler;
                }
                if (_actionButton != null && _actionButtonClickHandler != null)
                {
                    _actionButton.Click -= _actionButtonClickHandler;
                }

                _closeButton = null;
                _acknowledgeButton = null;
                _actionButton = null;
                _closeButtonClickHandler = null;
                _acknowledgeButtonClickHandler = null;
                _actionButtonClickHandler = null;

                _notificationWindow.Close();
            }
            catch (Exception ex)
            {
                LogError("Error closing notification window: " + ex.Message, ex);
            }
            finally
            {
                _notificationWindow = null;

                // While a drain loop is awaiting a card, the flag is set and no run is posted
                // here, because that loop moves on to the next item itself.
                if (!_notificationQueue.IsEmpty && !_isProcessingQueue)
                {
                    App.MainWindow.DispatcherQueue.TryEnqueue(async () =>
                    {
                        await ProcessQueueAsync();
                    });
                }
            }
        }
    }

    /// <summary>
    /// Writes to the injected logger when there is one, otherwise appends to the fallback log file.
    /// </summary>
    private void LogInfo(string message)
    {
        if (_logger != null)
        {
            _logger.LogInformation("FullscreenNotificationService: " + message);
        }
        else
        {
            WriteLogToFile("INFO: " + message);
        }
    }

    /// <summary>
    /// Without a logger, the message and the exception's text are written to the fallback file,
    /// with the exception text on the next line.
    /// </summary>
    private void LogError(string message, Exception? ex = null)
    {
        if (_logger != null)
        {
            _logger.LogError("FullscreenNotificationService: " + message, ex);
        }
        else
        {
            WriteLogToFile($"ERROR: {message}\n{ex}");
        }
    }

    /// <summary>
    /// Appends a timestamped line to a file under the local application data folder. Any I/O error
    /// is swallowed, so logging never throws into the notification flow.
    /// </summary>
    private void WriteLogToFile(string message)
    {
        try
        {
            var logFilePath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "FullscreenNotificationService.log");
            File.AppendAllText(logFilePath, $"{DateTime.Now:yyyy-MM-dd HH:mm:ss} {message}\n");
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Closes any open card, then cancels the current token so an auto-dismiss wait ends. A second
    /// call does nothing.
    /// </summary>
    public void Dispose()
    {
        if (!_disposed)
        {
            CleanupCurrentWindow();
            _currentNotificationCts?.Cancel();
            _currentNotificationCts?.Dispose();
            _currentNotificationCts = null;
            _disposed = true;
        }
    }

    /// <summary>
    /// One queued request; DurationMs is already resolved by GetActualDuration, and each item gets
    /// its own completion source, which ProcessQueueAsync completes.
    /// </summary>
    private class NotificationItem
    {
        public string Message { get; set; } = "";
        public int DurationMs { get; set; }
        public bool IsCritical { get; set; }
        public string? ActionLabel { get; set; }
        public Action? OnAction { get; set; }
        public TaskCompletionSource<bool> CompletionSource { get; } = new();
    }
}
