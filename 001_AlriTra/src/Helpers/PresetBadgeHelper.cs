/*
 * Maps a status key to a pair of theme brushes. "Force" uses the critical colors, and "Off" or
 * "Unset" use the muted ones. Any other key, null included, falls back to the accent brushes.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;

namespace AlriTra.Helpers;

/// <summary>Theme brushes for grant/status pills.</summary>
public static class PresetBadgeHelper
{
    public static Brush? Background(string? stateKey) => stateKey switch
    {
        "Force" => Resource("SystemFillColorCriticalBackgroundBrush"),
        "Off" or "Unset" => Resource("AppSurfaceSunkenBrush"),
        _ => Resource("AppBadgeBackgroundBrush"),
    };

    public static Brush? Foreground(string? stateKey) => stateKey switch
    {
        "Force" => Resource("SystemFillColorCriticalBrush"),
        "Off" or "Unset" => Resource("AppTextMutedBrush"),
        _ => Resource("AppAccentPrimaryBrush"),
    };

    private static Brush? Resource(string key) => ThemeResourceHelper.GetBrush(key, null);
}
