using Microsoft.UI.Xaml.Data;

namespace AlriTra.Helpers;

/// <summary>
/// True when the bound text has content, for example to open an InfoBar while a message is set;
/// null, empty or blank text gives false.
/// </summary>
public class StringToBoolConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, string language)
        => !string.IsNullOrWhiteSpace(value as string);

    /// <summary>
    /// One-way binding only; binding back throws.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, string language)
        => throw new NotImplementedException();
}
