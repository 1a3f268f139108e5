/*
 * Converts between a bool and its "True"/"False" text for XAML bindings. A bool passes through
 * Convert unchanged, and ConvertBack turns only the exact text "True" into true.
 */
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml;
using System;

namespace AlriTra.Helpers
{
    public class BoolToIsActiveConverter : IValueConverter
    {
        private const string TRUE = "True";
        private const string FALSE = "False";

        public object Convert(object value, System.Type targetType, object parameter, string language)
        {
            if (value is bool boolValue)
            {
                return boolValue;
            }
            // Any non-bool input, including null, gives the string "False" rather than a bool.
            return FALSE;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, string language)
        {
            // The switch compares case-sensitively, so "true" or "TRUE" reach the default arm and
            // give false. A non-string value also gives false.
            return value is string strValue ?
                strValue switch
                {
                    TRUE => true,
                    FALSE => false,
                    _ => false
                } : false;
        }
    }

}
