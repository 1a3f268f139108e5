/*
 * Maps a bool to Visibility for XAML bindings and back. A converter parameter of "Invert", in any
 * letter case, flips the mapping in both directions.
 */
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml;
using System;

namespace AlriTra.Helpers
{
    public class BoolToVisibilityConverter : IValueConverter
    {
        public object Convert(
            object value,
            Type targetType,
            object parameter,
            string language)
        {
            if (value is bool b)
            {
                var result = b;
                // The parameter may be null or a non-string. ToString accepts any object whose
                // text is "invert", and "== true" turns a null result from the chain into false.
                if (parameter?.ToString()?.Equals("Invert", StringComparison.OrdinalIgnoreCase) == true)
                {
                    result = !result;
                }
                return result ? Visibility.Visible : Visibility.Collapsed;
            }

            // Non-bool values, including null, collapse the element.
            return Visibility.Collapsed;
        }

        public object ConvertBack(
            object value,
            Type targetType,
            object parameter,
            string language)
        {
            // Unboxing throws on null or on a value that is not a Visibility.
            var v = (Visibility)value == Visibility.Visible;
            if (parameter?.ToString()?.Equals("Invert", StringComparison.OrdinalIgnoreCase) == true)
            {
                v = !v;
            }
            return v;
        }
    }
}
