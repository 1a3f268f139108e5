using AlriTra.Core.Models.Family;
using Microsoft.UI.Xaml.Data;

namespace AlriTra.Helpers;

/// <summary>
/// Labels a day's time limit, e.g. "Daily limit: 2h 30m". The tracking services set the limit to
/// <see cref="FamilyMemberUsageLimits.NoDailyLimit"/> when none applies, which reads "No daily limit".
/// </summary>
public class TimeSpanToDailyLimitLabelConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, string language)
    {
        if (value is not TimeSpan limit)
        {
            return string.Empty;
        }

        if (limit >= FamilyMemberUsageLimits.NoDailyLimit)
        {
            return "No daily limit";
        }

        // Partial minutes are dropped, as in the other duration labels.
        return $"Daily limit: {DayScheduleHelper.FormatMinutesAsHours((int)limit.TotalMinutes)}";
    }

    public object ConvertBack(object value, Type targetType, object parameter, string language)
        => throw new NotImplementedException();
}
