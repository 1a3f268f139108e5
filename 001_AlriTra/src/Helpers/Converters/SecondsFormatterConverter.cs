/*
 * Appends " seconds" to any non-null value's text, so 30 becomes "30 seconds" and null becomes an
 * empty string.
 */
using System;
using Microsoft.UI.Xaml.Data;

namespace AlriTra.Helpers.Converters
{
    public class SecondsFormatterConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            if (value == null)
                return string.Empty; // Default to empty

            return $"{value} seconds";
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            if (value is string strValue && strValue.EndsWith(" seconds"))
            {
                // Every occurrence of " seconds" is removed before parsing, so "30 seconds" yields
                // 30; text not ending in " seconds" or not numeric gives 0.
                if (int.TryParse(strValue.Replace(" seconds", ""), out int result))
                {
                    return result;
                }
            }
            return 0; // Default value
        }
    }
}
