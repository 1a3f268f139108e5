/*
 * Nested per-day usage limits for one family user: each day entry holds separate game and
 * screen-time restrictions, each a numeric limit plus a start–end range.
 */
namespace AlriTra.SharedContracts.DTOs.V2.Settings;

public class TimeRange
{
    /// <summary>
    /// Start and End are plain strings with no format checked here.
    /// </summary>
    public string Start { get; set; }
    public string End { get; set; }
}

public class TimeRestriction
{
    public int TimeLimit { get; set; }
    public TimeRange TimeRange { get; set; }
}

public class UsageLimitByDay
{
    public string Day { get; set; }
    public TimeRestriction Game { get; set; }
    public TimeRestriction Screentime { get; set; }
}

public class UsageLimitsDTO
{
    public string Id { get; set; }
    public UsageLimitByDay[] UsageLimitByDay { get; set; }
    public string FamilyUserId { get; set; }
}
