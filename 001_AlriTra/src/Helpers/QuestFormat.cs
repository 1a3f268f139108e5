namespace AlriTra.Helpers;

public static class QuestFormat
{
    /// <summary>
    /// Both spellings count as the gaming limit; any other value, null included, is treated as
    /// screen time.
    /// </summary>
    public static bool IsGamingTime(string limitType) =>
        limitType is "GameTime" or "GamingTime";

    public static string RewardGlyph(string limitType) =>
        IsGamingTime(limitType) ? "\uE7FC" : "\uE7F4";

    /// Whole-minute count → "25 min" / "2h" / "1h 30m".
    public static string Duration(int minutes)
    {
        if (minutes < 60)
            return $"{minutes} min";
        // Minutes of 60 or more split into whole hours and leftover minutes, e.g. 90 gives "1h
        // 30m" and 120 gives "2h".
        var h = minutes / 60;
        var m = minutes % 60;
        return m == 0 ? $"{h}h" : $"{h}h {m}m";
    }

    /// How long until a pending quest un-gates. A whole day or more reads
    /// as a count of days.
    public static string Wait(TimeSpan? wait)
    {
        if (wait is not { } w) return "–";
        if (w < TimeSpan.FromMinutes(1)) return "<1 min";
        // Partial minutes are dropped, so 59.9 minutes reads "59 min".
        if (w < TimeSpan.FromDays(1)) return Duration((int)w.TotalMinutes);
        // Rounded to the nearest day, so 1 day 11 hours reads "1 day" and 1 day 13 hours reads "2
        // days".
        var days = (int)Math.Round(w.TotalDays);
        return days == 1 ? "1 day" : $"{days} days";
    }

    /// Signed weekly total: "+30m", "-2h", "-1h 30m".
    /// Unlike Duration this always shows the sign.
    public static string WeeklyDelta(int minutes)
    {
        var sign = minutes < 0 ? "-" : "+";
        var total = Math.Abs(minutes);
        var h = total / 60;
        var m = total % 60;
        // Zero reads "+0m", since only negative totals get a minus sign.
        var magnitude = h == 0 ? $"{m}m" : m == 0 ? $"{h}h" : $"{h}h {m}m";
        return $"{sign}{magnitude}";
    }

    /// "Reward" column cell: "1h screen time" / "25 min gaming time".
    public static string Reward(string limitType, int minutes) =>
        $"{Duration(minutes)} {(IsGamingTime(limitType) ? "gaming time" : "screen time")}";

    /// Server time → "2 min ago" / "1 hour ago" / "3 days ago".
    /// null → empty.
    public static string Ago(DateTime? utcInstant, DateTime utcNow)
    {
        if (utcInstant is null) return string.Empty;
        // The instant is relabelled as UTC without conversion, so a value that is really local
        // time would come out offset.
        var t = utcNow - DateTime.SpecifyKind(utcInstant.Value, DateTimeKind.Utc);
        if (t.TotalMinutes < 1) return "just now";
        if (t.TotalHours < 1) return $"{(int)t.TotalMinutes} min ago";
        if (t.TotalHours < 24)
        {
            var h = (int)t.TotalHours;
            return h == 1 ? "1 hour ago" : $"{h} hours ago";
        }
        // From 24 up to 48 hours reads "yesterday"; from 48 hours the day count is truncated, so
        // 71 hours reads "2 days ago".
        if (t.TotalHours < 48) return "yesterday";
        return $"{(int)t.TotalDays} days ago";
    }

    /// Avatar letter: first letter of the username, or "?".
    public static string Initial(string name)
        => string.IsNullOrWhiteSpace(name) ? "?" : char.ToUpperInvariant(name.Trim()[0]).ToString();

    /// <summary>
    /// Three names give "A, B and C"; no comma comes before "and".
    /// </summary>
    public static string JoinNames(IReadOnlyList<string> names) => names.Count switch
    {
        0 => string.Empty,
        1 => names[0],
        _ => $"{string.Join(", ", names.Take(names.Count - 1))} and {names[^1]}",
    };

    public static string Children(int count) => count == 1 ? "1 child" : $"{count} children";
    public static string Quests(this int count) => count == 1 ? "1 quest" : $"{count} quests";
}
