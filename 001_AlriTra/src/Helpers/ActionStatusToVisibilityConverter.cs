/*
 * Shows an element for any notification action status except the enum's default (zero) value; that
 * default and any non-status input both collapse it.
 */
namespace AlriTra.Helpers;

using AlriTra.Models;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;
using System;

public class ActionStatusToVisibilityConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, string language)
    {
        if (value is NotificationActionStatus actionStatus)
        {
            return actionStatus != default(NotificationActionStatus) ? Visibility.Visible : Visibility.Collapsed;
        }
        return Visibility.Collapsed;
    }

    public object ConvertBack(object value, Type targetType, object parameter, string language)
        => throw new NotImplementedException();
}
