using CommunityToolkit.Mvvm.ComponentModel;

namespace AlriTra.Models;

/// <summary>
/// Represents a navigation sidebar item with an icon, label,
/// and optional badge count.
/// </summary>
public partial class NavigationItemModel : ObservableObject
{
    /// <summary>
    /// Gets the display label for this navigation item.
    /// </summary>
    public required string Label { get; init; }

    /// <summary>
    /// Gets the icon glyph character for this item.
    /// </summary>
    public required string IconGlyph { get; init; }

    /// <summary>
    /// Gets the page key that identifies which page to show.
    /// </summary>
    public required string PageKey { get; init; }

    /// <summary>
    /// Gets a value indicating whether this navigation item represents the currently active page.
    /// </summary>
    [ObservableProperty]
    private bool _isActive;

    /// <summary>
    /// Gets the badge count.
    /// </summary>
    [ObservableProperty]
    private int _badgeCount;
}
