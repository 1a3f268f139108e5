/*
 * Shows a DateTime as its 24-hour time of day, such as 14:05:09, and drops the date.
 */
using Microsoft.UI.Xaml.Data;
using System;

namespace AlriTra.Helpers.TextExtensions;

public class DateTimeToStringConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, string language)
    {
        if (value is DateTime dateTimeValue)
        {
            // In .NET custom formats the colon is the culture's time separator, so other cultures
            // may show a different separator.
            return dateTimeValue.ToString("HH:mm:ss");
        }
        return value; // Return as is if not a DateTime
    }

    public object ConvertBack(object value, Type targetType, object parameter, string language)
    {
        throw new NotSupportedException();
    }
}
