using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;

namespace AlriTra.Helpers;

/// <summary>
/// Shows an element, such as a count badge, when the bound number is above zero; zero, a negative
/// number or a non-int value collapses it.
/// </summary>
public class IntToVisibilityConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, string language)
        => value is int count && count > 0 ? Visibility.Visible : Visibility.Collapsed;

    public object ConvertBack(object value, Type targetType, object parameter, string language)
        => throw new NotImplementedException();
}
