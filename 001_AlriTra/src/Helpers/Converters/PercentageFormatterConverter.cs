/*
 * Shows an int as a percent string and parses it back. Convert turns 99 into "99%" and any non-int
 * into "0%".
 */
using System;
using Microsoft.UI.Xaml.Data;

namespace AlriTra.Helpers.Converters
{
    public class PercentageFormatterConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            if (value is int intValue)
            {
                return $"{intValue}%"; // Format as "99%"
            }
            return "0%"; // Default value
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            if (value is string strValue && strValue.EndsWith("%"))
            {
                // Only the last character is dropped, so "12%" parses to 12, while "abc%" or text
                // without a trailing % gives 0.
                if (int.TryParse(strValue.Substring(0, strValue.Length - 1), out int result))
                {
                    return result; // Convert back to int
                }
            }
            return 0; // Default value
        }
    }
}
