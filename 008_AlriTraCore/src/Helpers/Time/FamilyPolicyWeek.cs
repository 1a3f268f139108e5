namespace AlriTra.Core.Helpers.Time;

/// <summary>
/// Resolved family-policy local calendar week. Monday is the first day of the
/// week, matching the existing schedule UI.
/// </summary>
public sealed record FamilyPolicyWeek(DateOnly Start, IPolicyClock Clock)
{
    /// <summary>
    /// End is exclusive: the week covers Start through Start plus six days.
    /// </summary>
    public DateOnly End => Start.AddDays(7);

    public static FamilyPolicyWeek For(FamilyPolicyDay day)
    {
        ArgumentNullException.ThrowIfNull(day);

        // Maps Sunday=0 to 6 and Monday=1 to 0, so a Wednesday goes back 2 days to Monday.
        var mondayOffset = ((int)day.DayOfWeek + 6) % 7;
        return new FamilyPolicyWeek(day.Date.AddDays(-mondayOffset), day.Clock);
    }

    public bool Contains(DateTime? utcInstant)
    {
        if (utcInstant is null)
        {
            return false;
        }

        // An unspecified Kind is treated as UTC rather than converted from local time.
        var day = Clock.GetDay(DateTime.SpecifyKind(utcInstant.Value, DateTimeKind.Utc));
        return day >= Start && day < End;
    }

    public DateOnly DayOf(DateTime utcInstant)
        => Clock.GetDay(DateTime.SpecifyKind(utcInstant, DateTimeKind.Utc));
}
