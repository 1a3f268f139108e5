/*
 * Negates a bool in both binding directions.
 */
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml;
using System;

namespace AlriTra.Helpers
{
    public class InverseBoolConverter : IValueConverter
    {
        /// <summary>
        /// Non-bool values, including null, give false rather than true, and ConvertBack behaves
        /// the same way.
        /// </summary>
        public object Convert(
            object value,
            Type targetType,
            object parameter,
            string language) => value is bool b && !b;

        public object ConvertBack(
            object value,
            Type targetType,
            object parameter,
            string language) => value is bool b && !b;
    }
}
