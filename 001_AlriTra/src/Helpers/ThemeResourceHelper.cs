/*
 * Looks up a brush by key for the theme that an element actually shows. GetBrush first resolves
 * "Light" or "Dark" from the host element, its root, the main window or the application. It then
 * searches the themed dictionaries of the host and the application, then their plain entries, and
 * otherwise returns a new transparent brush. Themed searches recurse through merged dictionaries,
 * and the first match wins.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;

namespace AlriTra.Helpers;

/// <summary>
/// Resolves theme-specific brush values so runtime UI matches the page theme.
/// </summary>
public static class ThemeResourceHelper
{
    public static Brush GetBrush(string resourceKey, FrameworkElement? themeHost = null)
    {
        var activeTheme = ResolveThemeDictionaryKey(themeHost);

        // Themed entries beat plain ones, and at each level host entries beat application ones. A
        // null host makes both host steps fail.
        if (TryGetThemedBrush(themeHost?.Resources, activeTheme, resourceKey, out var themedHostBrush))
        {
            return themedHostBrush!;
        }

        if (TryGetThemedBrush(Application.Current.Resources, activeTheme, resourceKey, out var themedAppBrush))
        {
            return themedAppBrush!;
        }

        if (themeHost?.Resources.TryGetValue(resourceKey, out var localResource) == true
            && localResource is Brush localBrush)
        {
            return localBrush;
        }

        if (Application.Current.Resources.TryGetValue(resourceKey, out var resource) && resource is Brush brush)
        {
            return brush;
        }

        // Avoid throwing in helper code; callers can still assign transparent safely.
        return new SolidColorBrush(Microsoft.UI.Colors.Transparent);
    }

    /// <summary>
    /// Checks the dictionary's own theme dictionaries (active theme, then "Default") before any
    /// merged dictionary, and visits merged ones in list order. A null dictionary returns false.
    /// </summary>
    private static bool TryGetThemedBrush(
        ResourceDictionary? dictionary,
        string themeKey,
        string resourceKey,
        out Brush? brush)
    {
        brush = null;
        if (dictionary is null)
        {
            return false;
        }

        if (TryGetBrushFromThemeDictionary(dictionary, themeKey, resourceKey, out brush)
            || TryGetBrushFromThemeDictionary(dictionary, "Default", resourceKey, out brush))
        {
            return true;
        }

        foreach (var merged in dictionary.MergedDictionaries)
        {
            if (TryGetThemedBrush(merged, themeKey, resourceKey, out brush))
            {
                return true;
            }
        }

        return false;
    }

    private static bool TryGetBrushFromThemeDictionary(
        ResourceDictionary dictionary,
        string themeKey,
        string resourceKey,
        out Brush? brush)
    {
        brush = null;

        // A theme entry that is not a ResourceDictionary, or a value that is not a Brush, counts
        // as a miss rather than an error.
        if (dictionary.ThemeDictionaries.TryGetValue(themeKey, out var themeDictionaryObj)
            && themeDictionaryObj is ResourceDictionary themeDictionary
            && themeDictionary.TryGetValue(resourceKey, out var resource)
            && resource is Brush themedBrush)
        {
            brush = themedBrush;
            return true;
        }

        return false;
    }

    private static string ResolveThemeDictionaryKey(FrameworkElement? themeHost)
    {
        var hostTheme = themeHost?.ActualTheme ?? ElementTheme.Default;
        // When the host reports Default, its XamlRoot content is consulted, then the main window.
        // A Default that remains maps to the application's requested theme: Dark, or otherwise
        // Light.
        if (hostTheme == ElementTheme.Default && themeHost?.XamlRoot?.Content is FrameworkElement root)
        {
            hostTheme = root.ActualTheme;
        }

        if (hostTheme == ElementTheme.Default)
        {
            hostTheme = WindowTheme();
        }

        return hostTheme switch
        {
            ElementTheme.Light => "Light",
            ElementTheme.Dark => "Dark",
            _ => Application.Current.RequestedTheme == ApplicationTheme.Dark ? "Dark" : "Light"
        };
    }

    private static ElementTheme WindowTheme()
    {
        try
        {
            // ActualTheme is read only on the window's dispatcher thread. Off that thread, or if
            // anything throws, Default is returned so the caller falls back to the application
            // theme.
            if ((App.MainWindow as Window)?.Content is FrameworkElement content
                && content.DispatcherQueue is { HasThreadAccess: true })
            {
                return content.ActualTheme;
            }

            return ElementTheme.Default;
        }
        catch (System.Exception)
        {
            return ElementTheme.Default;
        }
    }
}
