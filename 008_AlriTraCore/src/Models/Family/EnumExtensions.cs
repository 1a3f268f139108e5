using System.ComponentModel;
using System.Reflection;

namespace AlriTra.Core.Models.Family;

public static class EnumExtensions
{
    /// <summary>
    /// The text of the value's [Description], or its name when it has none.
    /// </summary>
    public static string GetDescription(this Enum value)
    {
        var field = value.GetType().GetField(value.ToString());
        return field?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? value.ToString();
    }

    /// <summary>
    /// Reads a value by its description or its name, ignoring case; throws ArgumentException for
    /// any other text, null included.
    /// </summary>
    public static T ToEnum<T>(this string value) where T : struct, Enum
    {
        foreach (var candidate in Enum.GetValues<T>())
        {
            if (string.Equals(candidate.GetDescription(), value, StringComparison.OrdinalIgnoreCase))
            {
                return candidate;
            }
        }

        return Enum.Parse<T>(value ?? throw new ArgumentException("An enum value is required.", nameof(value)), ignoreCase: true);
    }
}
