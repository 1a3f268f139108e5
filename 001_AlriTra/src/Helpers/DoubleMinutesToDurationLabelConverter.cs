using Microsoft.UI.Xaml.Data;

namespace AlriTra.Helpers;

/// <summary>
/// Shows a number of minutes as a duration, e.g. 150 gives "2h 30m" and 45 gives "45m".
/// </summary>
public class DoubleMinutesToDurationLabelConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, string language)
    {
        if (value is not double minutes)
        {
            return string.Empty;
        }

        // Partial minutes are dropped; zero or less reads "0m".
        return DayScheduleHelper.FormatMinutesAsHours((int)minutes);
    }

    public object ConvertBack(object value, Type targetType, object parameter, string language)
        => throw new NotImplementedException();
}
