/*
 * Turns a time bank history item into two lines of text (the action and limit type, then the local
 * creation time); any other value gives an empty string.
 */
using AlriTra.Core.Services.DTO.V2.Usage;
using Microsoft.UI.Xaml.Data;

namespace AlriTra.Helpers;

public class TimeBankHistoryDescriptionConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, string language)
    {
        if (value is TimeBankHistoryItemDTO item)
        {
            // Any type other than "Added" (ignoring case), including null, reads as Spent.
            // LimitType is matched exactly, so anything but "ScreenTime" reads as Game Time.
            var action = string.Equals(item.TransactionType, "Added", StringComparison.OrdinalIgnoreCase)
                ? "Added"
                : "Spent";
            var limitTypeLabel = item.LimitType == "ScreenTime" ? "Screen Time" : "Game Time";
            return $"{action} ({limitTypeLabel})\n{AlriTra.Helpers.UtcDateTimeDisplay.Format(item.CreatedAt, "g")}";
        }

        return string.Empty;
    }

    public object ConvertBack(object value, Type targetType, object parameter, string language)
    {
        throw new NotImplementedException();
    }
}
