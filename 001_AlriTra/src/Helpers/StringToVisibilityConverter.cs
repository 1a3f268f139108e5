using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;

namespace AlriTra.Helpers;

/// <summary>
/// Shows an element when the bound text has content; null, empty or blank text collapses it.
/// </summary>
public class StringToVisibilityConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, string language)
    {
        // A non-string value counts as no text.
        var hasText = !string.IsNullOrWhiteSpace(value as string);
        // With the "Invert" parameter (any case), the element is visible only when there is no
        // text.
        var invert = parameter?.ToString()?.Equals("Invert", StringComparison.OrdinalIgnoreCase) == true;
        return (invert ? !hasText : hasText) ? Visibility.Visible : Visibility.Collapsed;
    }

    public object ConvertBack(object value, Type targetType, object parameter, string language)
    {
        throw new NotImplementedException();
    }
}
