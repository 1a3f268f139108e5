/*
 * Colours an input's border or text from its bound error message. A non-empty string gives opaque
 * red; null, empty or non-string values give opaque gray (118,118,118). A new brush is created on
 * every conversion, and converting back is not supported.
 */
using Microsoft.UI;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Media;
using System;

namespace AlriTra.Helpers.Validators;

public class ValidationToBrushConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, string language)
    {
        if (value is string errorMessage && !string.IsNullOrEmpty(errorMessage))
        {
            return new SolidColorBrush(Windows.UI.Color.FromArgb(255, 255, 0, 0)); // Red color for errors
        }
        else
        {
            return new SolidColorBrush(Windows.UI.Color.FromArgb(255, 118, 118, 118)); // Gray color for valid input
        }
    }

    public object ConvertBack(object value, Type targetType, object parameter, string language)
    {
        throw new NotSupportedException();
    }
}
