namespace AlriTra.Helpers;

/// <summary>Pure parent-overview triage copy (child names only; never a request/quest id in text).</summary>
public static class ParentTriageFormatter
{
    /// <summary>
    /// Zero or a negative count produces the all-clear title.
    /// </summary>
    public static string TitleText(int count) => count switch
    {
        <= 0 => "Nothing needs you right now",
        1 => "1 thing needs you",
        _ => $"{count} things need you",
    };

    /// <summary>Wall-age of the oldest item, or <c>string.Empty</c> when the system has no trustworthy age.</summary>
    public static string OldestText(DateTime? oldestCreatedUtc, DateTime nowUtc)
    {
        // A created time later than now gives a negative age, which reads as "just now".
        if (oldestCreatedUtc is not { } created)
        {
            // A missing CreatedAt gives no age. A fabricated "just now" against rows that have real
            // ages is worse than saying nothing.
            return string.Empty;
        }
        var age = nowUtc - created;
        // The age is truncated, not rounded. For example, 119 minutes reads "1 hour old" and 47
        // hours reads "1 day old".
        if (age.TotalMinutes < 1) return "Oldest came in just now";
        if (age.TotalHours < 1) return $"Oldest is {(int)age.TotalMinutes} min old";
        if (age.TotalDays < 1)
        {
            var h = (int)age.TotalHours;
            return $"Oldest is {h} hour{(h == 1 ? "" : "s")} old";
        }
        var d = (int)age.TotalDays;
        return $"Oldest is {d} day{(d == 1 ? "" : "s")} old";
    }

    public static string RequestTitle(string childName, int minutes, bool isGameTime) =>
        $"{childName} · +{minutes} min {(isGameTime ? "gaming" : "screen")}";

    public static string QuestTitle(string childName, int count) =>
        count == 1 ? $"{childName} · quest turned in" : $"{childName} · {count} quests turned in";
}
