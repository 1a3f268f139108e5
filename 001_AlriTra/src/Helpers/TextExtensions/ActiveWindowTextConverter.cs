/*
 * Turns an application name into the label "Active Window: name". Names longer than 30 characters
 * are cut to their first 30 plus "...". Null or any non-string value gives an empty string.
 */
using Microsoft.UI.Xaml.Data;
using System;

namespace AlriTra.Helpers.TextExtensions
{
    public class ActiveWindowTextConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            if (value is string appName)
            {
                var displayName = appName.Length > 30 ? appName.Substring(0, 30) + "..." : appName;
                return $"Active Window: {displayName}";
            }
            return "";
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            // Display-only converter; converting back is not supported.
            throw new NotSupportedException();
        }
    }
}
