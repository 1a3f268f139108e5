/*
 * Formats a double as "prefix: value%" with up to two decimals. The prefix comes from the
 * parameter or defaults to "Progress". The value is not scaled, so 0.5 shows as "Progress: 0.5%".
 * A value that is not a double shows "Unknown Progress".
 */
using Microsoft.UI.Xaml.Data;

namespace AlriTra.Helpers;

public class ProgressToTextConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, string culture)
    {
        if (value is double progress)
        {
            var percentage = progress;
            var labelPrefix = parameter?.ToString() ?? "Progress";
            return $"{labelPrefix}: {percentage:0.##}%";
        }
        return "Unknown Progress";
    }

    public object ConvertBack(object value, Type targetType, object parameter, string culture)
    {
        if (value is string progressText)
        {
            try
            {
                // Takes the text after the first colon. For "Done: 42.5%" this leaves "42.5". With
                // no colon, IndexOf returns -1 and the whole string is parsed.
                var percentageString = progressText.Substring(progressText.IndexOf(':') + 1).Replace("%", "").Trim();
                if (double.TryParse(percentageString, out var percentage))
                {
                    return percentage;
                }
            }
            catch
            {
                return 0;
            }
        }
        // A non-string value, or text that does not parse, ends here with an exception.
        throw new ArgumentException("Invalid progress string", nameof(value));
    }
}
