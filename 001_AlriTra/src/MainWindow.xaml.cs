/*
 * Runs the main window: it swaps the system title bar for one drawn by the app, saves and restores
 * the window's position and size, and decides how the app ends when the window closes. The
 * constructor must call OverrideTitleBar before the queued restore, because that call assigns Apw,
 * which both save and restore need. Saves happen on each size change once _isInitialized is set,
 * and again on close. The window stores position and size under four keys in WinUIEx persistence
 * storage, and a restore needs all four.
 */
using AlriTra.Contracts.Services;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Models.Usage;
using AlriTra.Core.Models.Enforcement;
using AlriTra.Helpers;
using Microsoft.UI;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;
using Windows.UI.ViewManagement;

namespace AlriTra;

public sealed partial class MainWindow : WindowEx
{
    /// <summary>
    /// Stays false until the queued restore has run, so the size changes raised during startup
    /// cannot overwrite the stored placement with the default size.
    /// </summary>
    private bool _isInitialized = false;
    /// <summary>
    /// Captured on the constructing UI thread so the color-change callback, which arrives on
    /// another thread, can be sent back to it.
    /// </summary>
    private readonly DispatcherQueue dispatcherQueue;
    private readonly UISettings _settings;
    private readonly IApplicationService _applicationService;
    /// <summary>
    /// Assigned by GetAppWindowAndPresenter; save and restore both check it for null first.
    /// </summary>
    private AppWindow Apw { get; set; }

    public MainWindow()
    {
        InitializeComponent();
        this.Closed += this.MainWindow_Closed;

        Content = null;
        Title = "AppDisplayName".GetLocalized();

        dispatcherQueue = DispatcherQueue.GetForCurrentThread();
        _settings = new UISettings();
        _settings.ColorValuesChanged += Settings_ColorValuesChanged; // cannot use FrameworkElement.ActualThemeChanged event

        _applicationService = App.GetService<IApplicationService>();

        OverrideTitleBar();

        // Register for size changed events
        this.SizeChanged += this.MainWindow_SizeChanged;

        // Restore window position after initialization
        this.DispatcherQueue.TryEnqueue(Microsoft.UI.Dispatching.DispatcherQueuePriority.Low, () =>
        {
            // This line is reached even when nothing was restored, because RestoreWindowPosition
            // swallows every exception.
            RestoreWindowPosition();
            _isInitialized = true;
        });
    }

    private void MainWindow_SizeChanged(object sender, WindowSizeChangedEventArgs args)
    {
        // Only save position if window is fully initialized
        if (_isInitialized)
            SaveWindowPosition();
    }

    /// <summary>
    /// Any failure is swallowed, so a failed save never interrupts resizing or closing.
    /// </summary>
    private void SaveWindowPosition()
    {
        try
        {
            if (Apw != null)
            {
                // Get the AppWindow's position and size
                var position = Apw.Position;
                var size = Apw.Size;

                // Store the position and size in the persistence storage
                if (WinUIEx.WindowManager.PersistenceStorage != null)
                {
                    WinUIEx.WindowManager.PersistenceStorage["MainWindow_X"] = position.X;
                    WinUIEx.WindowManager.PersistenceStorage["MainWindow_Y"] = position.Y;
                    WinUIEx.WindowManager.PersistenceStorage["MainWindow_Width"] = size.Width;
                    WinUIEx.WindowManager.PersistenceStorage["MainWindow_Height"] = size.Height;
                }
            }
        }
        catch (Exception)
        {
        }
    }

    private void RestoreWindowPosition()
    {
        try
        {
            // Check if window position info exists in persistence storage
            if (Apw != null && WinUIEx.WindowManager.PersistenceStorage != null &&
                WinUIEx.WindowManager.PersistenceStorage.TryGetValue("MainWindow_X", out object xObj) &&
                WinUIEx.WindowManager.PersistenceStorage.TryGetValue("MainWindow_Y", out object yObj) &&
                WinUIEx.WindowManager.PersistenceStorage.TryGetValue("MainWindow_Width", out object widthObj) &&
                WinUIEx.WindowManager.PersistenceStorage.TryGetValue("MainWindow_Height", out object heightObj))
            {
                // A stored value that cannot be converted throws, and the restore is skipped,
                // leaving the default placement.
                int x = Convert.ToInt32(xObj);
                int y = Convert.ToInt32(yObj);
                int width = Convert.ToInt32(widthObj);
                int height = Convert.ToInt32(heightObj);

                // Ensure minimum size is respected
                width = Math.Max(width, 500);
                // Enforces a 500 by 500 floor; for example, a stored 300x800 becomes 500x800.
                height = Math.Max(height, 500);

                // Check if window is visible on any display
                bool isVisibleOnAnyDisplay = IsPositionVisibleOnAnyDisplay(x, y, width, height);

                // The window is centred on the primary work area. Example: work area at 0,0 sized
                // 1920x1040 and window 800x600 gives x=(1920-800)/2=560 and y=(1040-600)/2=220; a
                // 2500-wide window is first clamped to 1920, giving x=0.
                if (!isVisibleOnAnyDisplay)
                {
                    // If not visible, move to primary display
                    var primaryDisplay = DisplayArea.Primary;
                    width = Math.Min(width, primaryDisplay.WorkArea.Width);
                    height = Math.Min(height, primaryDisplay.WorkArea.Height);
                    x = ((primaryDisplay.WorkArea.Width - width) / 2) + primaryDisplay.WorkArea.X;
                    y = ((primaryDisplay.WorkArea.Height - height) / 2) + primaryDisplay.WorkArea.Y;
                }

                // Apply position and size
                Apw.Move(new Windows.Graphics.PointInt32(x, y));
                Apw.Resize(new Windows.Graphics.SizeInt32(width, height));
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Counts a display only when at least 50 px of the window lies inside its work area on both
    /// axes. Example: for a work area spanning x 0 to 1920, x=1870 passes (1920&lt;=1920) but
    /// x=1880 fails (1930&gt;1920).
    /// </summary>
    private static bool IsPositionVisibleOnAnyDisplay(int x, int y, int width, int height)
    {
        try
        {
            foreach (var display in DisplayArea.FindAll())
            {
                var workArea = display.WorkArea;

                // Check if at least part of the window is visible on this display's work area
                bool xIsVisible = x + 50 <= workArea.X + workArea.Width && x + width - 50 >= workArea.X;
                bool yIsVisible = y + 50 <= workArea.Y + workArea.Height && y + height - 50 >= workArea.Y;

                if (xIsVisible && yIsVisible)
                    return true;
            }
            // Also reached when FindAll returns no displays, which leads the caller to re-centre
            // the window.
            return false;
        }
        catch
        {
            // If there's any issue, treat it as not visible
            return false;
        }
    }
    /// <summary>
    /// The order matters: clear the title bar, fetch the AppWindow, then configure its presenter.
    /// </summary>
    private void OverrideTitleBar()
    {
        // To ensure we get a custom titlebar we need to set this to null first. Source: https://github.com/microsoft/WindowsAppSDK/discussions/4485
        this.SetTitleBar(null);
        GetAppWindowAndPresenter();
        ExtendContentIntoTitleBar();
    }

    private void GetAppWindowAndPresenter()
    {
        Apw = AppWindow.GetFromWindowId(GetWindowId());
    }

    private WindowId GetWindowId()
    {
        IntPtr hwnd = WinRT.Interop.WindowNative.GetWindowHandle(this);
        return Win32Interop.GetWindowIdFromWindow(hwnd);
    }
    private void ExtendContentIntoTitleBar()
    {
        OverlappedPresenter ovPresenter = (OverlappedPresenter)Apw.Presenter;
        // Keeps the border but removes the system title bar, and leaves the window resizable.
        ovPresenter.SetBorderAndTitleBar(true, false);
        ovPresenter.IsResizable = true;
    }

    /// <summary>
    /// Saves placement first, then picks one of three exit paths from the sign-in state and the
    /// user type.
    /// </summary>
    private void MainWindow_Closed(object sender, WindowEventArgs args)
    {
        // Save window position
        SaveWindowPosition();

        var authService = App.GetService<IAuthService>();
        var currentUserService = App.GetService<ICurrentUserService>();

        if (authService.IsAuthenticated() && currentUserService.IsChild())
        {
            // For a signed-in child, the close event is marked handled and a machine shutdown is
            // requested with the Tamper reason. After that, the logger is disposed.
            args.Handled = true;
            _applicationService.ShutDownMachine(ActivityType.UNKNOWN, "AlriTra has been forcefully shutdown.", true, EnforcementReason.Tamper);
            App.GetService<ApplicationInsights.Core.Interfaces.ILoggerService>().Dispose();
        }
        else if(!authService.IsAuthenticated())
        {
            // A signed-out user leaves through the signed-out exit path; any other signed-in user
            // goes to ExitApplication below.
            _applicationService.ExitApplicationSignedOut();
        }
        else
        {
            _applicationService.ExitApplication();
        }
    }

    private void Settings_ColorValuesChanged(UISettings sender, object args)
    {
        // This calls comes off-thread, hence we will need to dispatch it to current app's thread
        dispatcherQueue.TryEnqueue(() =>
        {
            // Runs on the UI thread by way of the queue captured in the constructor, which the
            // caption button refresh requires.
            TitleBarHelper.ApplySystemThemeToCaptionButtons();
        });
    }
}
