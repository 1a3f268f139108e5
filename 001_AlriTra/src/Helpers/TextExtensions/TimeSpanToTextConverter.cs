/*
 * Renders a TimeSpan as a comma-separated English phrase of its nonzero day, hour, minute and
 * second parts, adding a plural s above one. Any other value passes through unchanged, and
 * converting back is not supported.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.UI.Xaml.Data;

namespace AlriTra.Helpers.TextExtensions;

public class TimeSpanToTextConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, string language)
    {
        if (value is TimeSpan timeSpan)
        {
            if (timeSpan == TimeSpan.Zero)
                return "0 seconds";

            string result = string.Empty;

            if (timeSpan.Days > 0)
                result += $"{timeSpan.Days} day{(timeSpan.Days > 1 ? "s" : string.Empty)}, ";

            if (timeSpan.Hours > 0)
                result += $"{timeSpan.Hours} hour{(timeSpan.Hours > 1 ? "s" : string.Empty)}, ";

            if (timeSpan.Minutes > 0)
                result += $"{timeSpan.Minutes} minute{(timeSpan.Minutes > 1 ? "s" : string.Empty)}, ";

            // Milliseconds are dropped, so a span under one second gives an empty string. A
            // negative span, whose parts are all below zero, gives one too.
            if (timeSpan.Seconds > 0)
                result += $"{timeSpan.Seconds} second{(timeSpan.Seconds > 1 ? "s" : string.Empty)}, ";

            // Removes the separator left after the last part.
            if (result.EndsWith(", "))
                result = result[..^2];

            return result;
        }
        else
        {
            return value;
        }
    }

    public object ConvertBack(object value, Type targetType, object parameter, string language)
    {
        throw new NotSupportedException();
    }
}
