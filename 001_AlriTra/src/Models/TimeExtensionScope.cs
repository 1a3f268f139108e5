namespace AlriTra.Models;

/// <summary>Time-extension scope values, mirroring server enum ids.</summary>
public static class TimeExtensionScope
{
    public const string Daily = "Daily";
    public const string Weekly = "Weekly";

    /// <summary>
    /// Today's allowance and window plus the selected top-up from the weekly reserve.
    /// The top-up does not increase today's max window and must never exceed the weekly limit.
    /// </summary>
    public const string Both = "Both";

    /// <summary>Child-facing label (layman copy).</summary>
    public static string Label(string? scope)
    {
        return Normalize(scope) switch
        {
            Weekly => "This week",
            Both => "Today + week",
            _ => "Today",
        };
    }

    /// <summary>Sentence fragment for child-facing grant copy (e.g. "+15 min game time today").</summary>
    public static string SentenceLabel(string? scope)
    {
        return Normalize(scope) switch
        {
            Weekly => "this week",
            Both => "today and the whole week",
            _ => "today",
        };
    }

    /// <summary>
    /// Case-insensitive match; null, empty or unknown values all become Daily, so Label and
    /// SentenceLabel never fail and default to today's wording.
    /// </summary>
    public static string Normalize(string? scope)
    {
        if (string.Equals(scope, Weekly, StringComparison.OrdinalIgnoreCase))
        {
            return Weekly;
        }

        if (string.Equals(scope, Both, StringComparison.OrdinalIgnoreCase))
        {
            return Both;
        }

        // Daily is the fallback for every value that is not Weekly or Both.
        return Daily;
    }
}
