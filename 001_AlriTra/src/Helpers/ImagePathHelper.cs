using Microsoft.UI.Xaml;

namespace AlriTra.Helpers;

/// <summary>
/// Paths of the app's themed icons. Each icon has a light and a dark variant, named like the theme
/// previews: "/Assets/Icons/LogoutLight.png", "/Assets/Icons/LogoutDark.png".
/// </summary>
public static class ImagePathHelper
{
    /// <summary>
    /// The variant for the theme the window shows now, so callers ask again after a theme change.
    /// </summary>
    public static string GetPath(string iconName)
    {
        var dark = (App.MainWindow?.Content as FrameworkElement)?.ActualTheme == ElementTheme.Dark;
        return $"/Assets/Icons/{iconName}{(dark ? "Dark" : "Light")}.png";
    }
}
