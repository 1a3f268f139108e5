using Microsoft.UI.Xaml.Data;

namespace AlriTra.Helpers;

/// <summary>
/// Negates a bool, for example to disable a button while the view model is busy. A non-bool
/// value gives false in both directions.
/// </summary>
public class InvertBoolConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, string language)
        => value is bool b && !b;

    public object ConvertBack(object value, Type targetType, object parameter, string language)
        => value is bool b && !b;
}
