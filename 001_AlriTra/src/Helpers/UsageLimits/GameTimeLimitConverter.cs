/*
 * Displays a whole-hour game time limit as text, using "hour" for 1 and "hours" otherwise.
 * Converting back reads an integer from a string.
 */
using Microsoft.UI.Xaml.Data;
using System;

namespace AlriTra.Helpers.UsageLimits;

public class GameTimeLimitConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, string language)
    {
        // The bound value must be a boxed int, or this cast throws.
        var gameTime = (int)value;
        return $"Game Time Limit: {gameTime} hour{(gameTime == 1 ? "" : "s")}";
    }

    public object ConvertBack(object value, Type targetType, object parameter, string language)
    {
        var str = value as string;
        if (str != null)
        {
            string[] parts = str.Split(' ');
            // Only the first space-separated token is parsed, so "3 hours" gives 3. Null,
            // non-string or unparsable input gives 0.
            if (parts.Length > 0 && int.TryParse(parts[0], out int result))
            {
                return result;
            }
        }
        return 0;
    }
}
