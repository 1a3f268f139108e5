/*
 * Chart legend entry that pairs a required dot brush with a category name and time text; all of
 * its properties are init-only.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;


namespace AlriTra.Models;

public sealed class UsageCategoryLegendItem
{
    public required SolidColorBrush DotBrush { get; init; }

    public string Name { get; init; } = string.Empty;

    public string TimeText { get; init; } = string.Empty;
}
