/*
 * Turns an integer index into a row background: light gray for even indexes, white for odd ones.
 */
namespace AlriTra.Helpers;

using Microsoft.UI;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Media;
using System;


public class AlternationIndexToBackgroundConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, string language)
    {
        // The unboxing cast accepts only an int; for -3, -3 % 2 is -1, so negative odd values
        // still get white.
        var index = (int)value;
        return index % 2 == 0 ? new SolidColorBrush(Colors.LightGray) : new SolidColorBrush(Colors.White);
    }

    public object ConvertBack(object value, Type targetType, object parameter, string language)
        => throw new NotImplementedException();
}
