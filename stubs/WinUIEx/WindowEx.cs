// Stand-in for WindowEx from the WinUIEx package (not served here), with only the members
// 001_AlriTra uses, written over the Windows App SDK's Window and AppWindow APIs.
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace WinUIEx;

/// <summary>
/// A WinUI window with the size, state and dialog helpers the app calls on its main window.
/// </summary>
public class WindowEx : Window
{
    /// <summary>
    /// The window's width in device-independent units: the AppWindow's pixel width divided by the
    /// content's scale (1 until content is loaded). For example 1275 pixels at 150% gives 850.
    /// </summary>
    public double Width => AppWindow.Size.Width / (Content?.XamlRoot?.RasterizationScale ?? 1.0);

    /// <summary>
    /// Read from and applied through the overlapped presenter; any other presenter reads as Normal
    /// and ignores a new state.
    /// </summary>
    public WindowState WindowState
    {
        get => AppWindow.Presenter is OverlappedPresenter presenter
            ? presenter.State switch
            {
                OverlappedPresenterState.Minimized => WindowState.Minimized,
                OverlappedPresenterState.Maximized => WindowState.Maximized,
                _ => WindowState.Normal,
            }
            : WindowState.Normal;
        set
        {
            if (AppWindow.Presenter is not OverlappedPresenter presenter)
            {
                return;
            }

            switch (value)
            {
                case WindowState.Minimized:
                    presenter.Minimize();
                    break;
                case WindowState.Maximized:
                    presenter.Maximize();
                    break;
                default:
                    presenter.Restore();
                    break;
            }
        }
    }

    public void Minimize()
    {
        WindowState = WindowState.Minimized;
    }

    /// <summary>
    /// Restores a minimized window, shows it, puts it on top of the z-order and activates it.
    /// </summary>
    public void BringToFront()
    {
        if (WindowState == WindowState.Minimized)
        {
            WindowState = WindowState.Normal;
        }

        AppWindow.Show();
        AppWindow.MoveInZOrderAtTop();
        Activate();
    }

    /// <summary>
    /// Shows a dialog with the text, the title and one OK button over the window's content; the
    /// task ends when the dialog closes.
    /// </summary>
    public async Task ShowMessageDialogAsync(string content, string title)
    {
        var dialog = new ContentDialog
        {
            Title = title,
            Content = content,
            CloseButtonText = "OK",
            XamlRoot = Content.XamlRoot,
        };
        await dialog.ShowAsync();
    }
}
