/*
 * Picks a foreground brush for a notification action status: Expired and Pending get their own
 * opaque colours, and every other status or non-status input falls back to white.
 */
namespace AlriTra.Helpers;

using AlriTra.Models;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Media;
using System;
using Windows.UI;

public class ActionStatusToForegroundConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, string language)
    {
        if (value is NotificationActionStatus actionStatus)
        {
            // Unlisted statuses share the white default, so a new status needs a case here only if
            // white does not suit it.
            return actionStatus switch
            {
                NotificationActionStatus.Expired => new SolidColorBrush(Color.FromArgb(255, 107, 114, 128)),
                NotificationActionStatus.Pending => new SolidColorBrush(Color.FromArgb(255, 120, 53, 15)),
                _ => new SolidColorBrush(Microsoft.UI.Colors.White)
            };
        }
        return new SolidColorBrush(Microsoft.UI.Colors.White);
    }

    public object ConvertBack(object value, Type targetType, object parameter, string language)
        => throw new NotImplementedException();
}
