/*
 * Swaps the accent colour ramp in the running application's resource dictionary between two fixed
 * seven-entry palettes. Apply first looks up the application resources and returns without change
 * when none can be reached. It then picks the dark or light table through ResolveIsDark and writes
 * every key/colour pair into that dictionary, replacing entries of the same name. For the Default
 * theme the choice falls to the application's requested theme, and a COM failure while reading it
 * yields the light palette.
 */
namespace AlriTra.Helpers;

using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.UI.Xaml;
using Windows.UI;

/// <summary>
/// Applies the SystemAccent colour ramp directly to the application resource dictionary.
/// </summary>
public static class AccentThemeApplier
{
    /// <summary>
    /// Light-theme values keyed by resource name; both palettes carry the same seven keys, so
    /// switching themes overwrites every entry the other palette set.
    /// </summary>
    private static readonly IReadOnlyDictionary<string, Color> LightPalette = new Dictionary<string, Color>
    {
        ["SystemAccentColor"] = Color.FromArgb(255, 83, 9, 102),
        ["SystemAccentColorLight1"] = Color.FromArgb(255, 101, 21, 121),
        ["SystemAccentColorLight2"] = Color.FromArgb(255, 146, 92, 173),
        ["SystemAccentColorLight3"] = Color.FromArgb(255, 238, 230, 240),
        ["SystemAccentColorDark1"] = Color.FromArgb(255, 83, 9, 102),
        ["SystemAccentColorDark2"] = Color.FromArgb(255, 61, 5, 73),
        ["SystemAccentColorDark3"] = Color.FromArgb(255, 42, 3, 51),
    };

    private static readonly IReadOnlyDictionary<string, Color> DarkPalette = new Dictionary<string, Color>
    {
        ["SystemAccentColor"] = Color.FromArgb(255, 176, 124, 200),
        ["SystemAccentColorLight1"] = Color.FromArgb(255, 201, 154, 224),
        ["SystemAccentColorLight2"] = Color.FromArgb(255, 176, 124, 200),
        ["SystemAccentColorLight3"] = Color.FromArgb(255, 223, 192, 237),
        ["SystemAccentColorDark1"] = Color.FromArgb(255, 146, 92, 173),
        ["SystemAccentColorDark2"] = Color.FromArgb(255, 122, 74, 158),
        ["SystemAccentColorDark3"] = Color.FromArgb(255, 94, 58, 122),
    };

    /// <summary>
    /// Updates the SystemAccent resources to match the specified theme.
    /// For <see cref="ElementTheme.Default"/>, falls back to the current
    /// application theme (which mirrors the OS setting).
    /// </summary>
    public static void Apply(ElementTheme theme)
    {
        // A missing application or a COM failure leaves the current resources untouched instead of
        // throwing.
        if (!TryGetApplicationResources(out var resources))
        {
            return;
        }

        var colors = ResolveIsDark(theme) ? DarkPalette : LightPalette;
        foreach (var (key, color) in colors)
        {
            resources[key] = color;
        }
    }

    /// <summary>
    /// An explicit Light or Dark wins; any other value, including Default, defers to the
    /// application's requested theme.
    /// </summary>
    private static bool ResolveIsDark(ElementTheme theme) => theme switch
    {
        ElementTheme.Light => false,
        ElementTheme.Dark => true,
        _ => IsApplicationDarkTheme(),
    };

    private static bool TryGetApplicationResources(out ResourceDictionary resources)
    {
        resources = null!;
        try
        {
            // When Application.Current is null the whole chain yields null and the method reports
            // false.
            var appResources = Microsoft.UI.Xaml.Application.Current?.Resources;
            if (appResources is null)
            {
                return false;
            }

            resources = appResources;
            return true;
        }
        catch (COMException)
        {
            return false;
        }
    }

    private static bool IsApplicationDarkTheme()
    {
        // Only ApplicationTheme.Dark counts as dark; a COM failure reports light.
        try { return Microsoft.UI.Xaml.Application.Current.RequestedTheme == ApplicationTheme.Dark; }
        catch (COMException) { return false; }
    }
}
