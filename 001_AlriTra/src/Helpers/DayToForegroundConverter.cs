/*
 * Picks a text brush for a day label. A string value gets a new brush in the app's accent color,
 * and any other value gets the default foreground brush from the application resources.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Media;
using System;

namespace AlriTra.Helpers;

public class DayToForegroundConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, string language)
    {
        const string defaultResource = "SystemControlForegroundBaseHighBrush";
        const string currentDayResource = "SystemAccentColor";

        // Only the runtime type is checked, so every string, including an empty one, gets the
        // accent brush.
        if (value is string)
        {
            // This resource holds a Color rather than a brush, so each call wraps it in a new
            // brush.
            return new SolidColorBrush(
                (Windows.UI.Color)Application.Current.Resources[currentDayResource]);
        }

        return (Brush)Application.Current.Resources[defaultResource];
    }

    public object ConvertBack(object value, Type targetType, object parameter, string language)
    {
        throw new NotImplementedException();
    }
}
