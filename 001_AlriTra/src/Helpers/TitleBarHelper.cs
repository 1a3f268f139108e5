/*
 * Recolors the main window's caption buttons to match a light or dark theme when app content
 * extends into the title bar, then forces the window to repaint them. UpdateTitleBar does the
 * work, and ApplySystemThemeToCaptionButtons calls it with the theme that the app's title bar
 * element actually shows.
 */
using System.Runtime.InteropServices;

using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;

using Windows.UI.ViewManagement;
using WinRT.Interop;

using Colors = Microsoft.UI.Colors;

namespace AlriTra.Helpers;
internal class TitleBarHelper
{
    [DllImport("user32.dll")]
    static extern IntPtr GetActiveWindow();
    [DllImport("user32.dll", CharSet = CharSet.Auto)]
    static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, IntPtr lParam);

    const int WAINACTIVE = 0;
    const int WAACTIVE = 1;
    const int WMACTIVATE = 0x0006;

    public static void UpdateTitleBar(ElementTheme theme)
    {
        // While the system title bar is in use, nothing is changed.
        if (((Window)App.MainWindow).ExtendsContentIntoTitleBar == true)
        {
            if (theme == ElementTheme.Default)
            {
                // Default is resolved from the system background color: exactly white gives Light,
                // and any other color gives Dark.
                theme = new UISettings().GetColorValue(UIColorType.Background) == Colors.White
                    ? ElementTheme.Light
                    : ElementTheme.Dark;
            }

            if (theme == ElementTheme.Default)
            {
                theme = Application.Current.RequestedTheme == ApplicationTheme.Dark
                    ? ElementTheme.Dark
                    : ElementTheme.Light;
            }

            App.MainWindow.AppWindow.TitleBar.ButtonForegroundColor = theme switch
            {
                ElementTheme.Light => Colors.Black,
                ElementTheme.Dark => Colors.White,
                _ => Colors.Transparent
            };

            App.MainWindow.AppWindow.TitleBar.ButtonHoverForegroundColor = theme switch
            {
                ElementTheme.Light => Colors.Black,
                ElementTheme.Dark => Colors.White,
                _ => Colors.Transparent
            };

            // Hover and pressed backgrounds are translucent overlays, black on light and white on
            // dark, at alpha 0x33 (about 20%) and 0x66 (about 40%).
            App.MainWindow.AppWindow.TitleBar.ButtonHoverBackgroundColor = theme switch
            {
                ElementTheme.Light => Windows.UI.Color.FromArgb(0x33, 0x00, 0x00, 0x00),
                ElementTheme.Dark => Windows.UI.Color.FromArgb(0x33, 0xFF, 0xFF, 0xFF),
                _ => Colors.Transparent
            };

            App.MainWindow.AppWindow.TitleBar.ButtonPressedBackgroundColor = theme switch
            {
                ElementTheme.Light => Windows.UI.Color.FromArgb(0x66, 0x00, 0x00, 0x00),
                ElementTheme.Dark => Windows.UI.Color.FromArgb(0x66, 0xFF, 0xFF, 0xFF),
                _ => Colors.Transparent
            };

            App.MainWindow.AppWindow.TitleBar.BackgroundColor = Colors.Transparent;

            var hWnd = WindowNative.GetWindowHandle(App.MainWindow);
            // Each pair of messages ends in the window's current state. An active window goes
            // inactive then active again, and an inactive one goes active then inactive, so the
            // buttons repaint without changing the window's apparent activation.
            if (hWnd == GetActiveWindow())
            {
                // Force a WM_ACTIVATE message be sent to the window
                SendMessage(hWnd, WMACTIVATE, WAINACTIVE, IntPtr.Zero);
                SendMessage(hWnd, WMACTIVATE, WAACTIVE, IntPtr.Zero);
            }
            else
            {
                // Force a WM_ACTIVATE message be sent to the window
                SendMessage(hWnd, WMACTIVATE, WAACTIVE, IntPtr.Zero);
                SendMessage(hWnd, WMACTIVATE, WAINACTIVE, IntPtr.Zero);
            }
        }
    }

    /// <summary>
    /// Re-applies the caption button colors for the title bar's current theme
    /// (see <see cref="UpdateTitleBar"/>).
    /// </summary>
    public static void ApplySystemThemeToCaptionButtons()
    {
        // If the title bar element is not set or is not a FrameworkElement, nothing happens.
        if (App.AppTitlebar is FrameworkElement titlebar)
        {
            UpdateTitleBar(titlebar.ActualTheme);
        }
    }
}
