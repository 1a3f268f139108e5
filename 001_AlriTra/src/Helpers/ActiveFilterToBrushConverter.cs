namespace AlriTra.Helpers;

using Microsoft.UI;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Media;
using System;


/// <summary>
/// Converts a SelectedFilter string to a Brush for toggle-button-style filter highlighting.
/// Returns ActiveBrush when the filter matches the parameter, InactiveBrush otherwise.
/// </summary>
public sealed class ActiveFilterToBrushConverter : IValueConverter
{
    /// <summary>
    /// Shared brush used when ActiveBrush or InactiveBrush is not set in XAML.
    /// </summary>
    private static readonly SolidColorBrush FallbackTransparent
        = new(Colors.Transparent);

    public Brush? ActiveBrush { get; set; }
    public Brush? InactiveBrush { get; set; }

    public object Convert(object value, Type targetType, object parameter, string language)
    {
        var selectedFilter = value as string;
        var filter = parameter as string;
        // The comparison is ordinal and case-sensitive. Two nulls count as equal, so a missing
        // value and missing parameter give the active brush.
        return string.Equals(selectedFilter, filter, StringComparison.Ordinal)
            ? (ActiveBrush ?? FallbackTransparent)
            : (InactiveBrush ?? FallbackTransparent);
    }

    public object ConvertBack(object value, Type targetType, object parameter, string language)
        => throw new NotImplementedException();
}
