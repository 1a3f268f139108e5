/*
 * Maps a notification action status to an opaque solid background brush for XAML bindings, with
 * one fixed colour per listed status and a transparent brush for anything else, including input
 * that is not a NotificationActionStatus.
 */
namespace AlriTra.Helpers;

using AlriTra.Models;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Media;
using System;
using Windows.UI;

public class ActionStatusToBrushConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, string language)
    {
        if (value is NotificationActionStatus actionStatus)
        {
            // A new brush is built on every call, so bound elements never share a brush instance.
            return actionStatus switch
            {
                NotificationActionStatus.Approved => new SolidColorBrush(Color.FromArgb(255, 22, 163, 74)),
                NotificationActionStatus.Denied => new SolidColorBrush(Color.FromArgb(255, 220, 38, 38)),
                NotificationActionStatus.Modified => new SolidColorBrush(Color.FromArgb(255, 37, 99, 235)),
                NotificationActionStatus.Expired => new SolidColorBrush(Color.FromArgb(255, 156, 163, 175)),
                NotificationActionStatus.Pending => new SolidColorBrush(Color.FromArgb(255, 245, 158, 11)), // orange/amber
                _ => new SolidColorBrush(Microsoft.UI.Colors.Transparent)
            };
        }
        return new SolidColorBrush(Microsoft.UI.Colors.Transparent);
    }

    /// <summary>
    /// One-way only: binding a value back throws.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, string language)
        => throw new NotImplementedException();
}
