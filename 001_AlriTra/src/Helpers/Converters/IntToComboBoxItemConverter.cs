/*
 * Maps an integer to the ComboBoxItem whose Tag text equals it, and maps the item back to an
 * integer. Convert needs the ComboBox itself as the converter parameter and returns
 * DependencyProperty.UnsetValue when the value is not an int, the target type is not ComboBoxItem
 * or no Tag matches. ConvertBack parses the item's Tag and falls back to 0.
 */
using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Data;

namespace AlriTra.Helpers.Converters
{
    public class IntToComboBoxItemConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            if (value is int intValue && targetType == typeof(ComboBoxItem))
            {
                string tagValue = intValue.ToString(); // Convert int to string

                if (parameter is ItemsControl comboBox)
                {
                    foreach (ComboBoxItem item in comboBox.Items)
                    {
                        // Tags are compared as text, so the int 5 selects an item whose Tag is the
                        // string "5" or a boxed 5; the first match wins.
                        if (item.Tag?.ToString() == tagValue)
                        {
                            return item; // Return the matching ComboBoxItem
                        }
                    }
                }

                return DependencyProperty.UnsetValue; // No matching item found
            }

            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            if (value is ComboBoxItem item && targetType == typeof(int))
            {
                if (int.TryParse(item.Tag?.ToString(), out int result))
                {
                    return result; // Convert back to int
                }
            }
            return 0; // Default value
        }
    }
}
