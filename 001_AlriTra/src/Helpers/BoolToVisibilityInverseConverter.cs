/*
 * Maps true to Collapsed and false to Visible, the reverse of the plain visibility mapping.
 */
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml;
using System;

namespace AlriTra.Helpers
{
    public class BoolToVisibilityInverseConverter : IValueConverter
    {
        /// <summary>
        /// A non-bool value, including null, gives Collapsed, the same as true.
        /// </summary>
        public object Convert(
            object value,
            System.Type targetType,
            object parameter,
            string language) => value is bool b ?
            b ? Visibility.Collapsed : Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// Only Collapsed converts back to true.
        /// </summary>
        public object ConvertBack(
            object value,
            System.Type targetType,
            object parameter,
            string language) => value is Visibility v ? v == Visibility.Collapsed : false;
    }
}
