using AlriTra.Core.Services.DTO.V2.Settings;

namespace AlriTra.Core.Models.Usage.OwningDay;

/// <summary>
/// A pre-derived usage interval, already closed or capped and clipped by the caller.
/// </summary>
public sealed class OwningDayUsageInterval
{
    /// <summary>
    /// The caller closes or clips the interval first, so the end is expected to be no earlier than
    /// the start.
    /// </summary>
    public DateTime StartUtc { get; init; }

    public DateTime EndUtc { get; init; }

    /// <summary>
    /// The session's own persisted start day, not the local date of <see cref="StartUtc"/>.
    /// </summary>
    public DateOnly SessionStartDay { get; init; }
}

/// <summary>
/// Everything the owning-day evaluation needs, as a single already-assembled value.
/// </summary>
public sealed class OwningDayEvaluationRequest
{
    /// <summary>
    /// Passed in rather than read from the clock, so an evaluation can be repeated with the same
    /// inputs.
    /// </summary>
    public DateTime NowUtc { get; init; }

    public string FamilyTimeZoneId { get; init; } = string.Empty;

    /// <summary>
    /// When false, the time zone id is not to be relied on even if it holds a value.
    /// </summary>
    public bool FamilyTimeZoneConfigured { get; init; }

    /// <summary>
    /// Picks the domain that the baseline, extension and interval inputs all belong to.
    /// </summary>
    public OwningDayLimitType LimitType { get; init; }

    /// <summary>
    /// Baseline usage per day for the selected domain; a day with no entry has no baseline.
    /// </summary>
    public IReadOnlyDictionary<DateOnly, TimeSpan> BaselineUsageByDay { get; init; }
        = new Dictionary<DateOnly, TimeSpan>();

    /// <summary>Approved extension minutes per day, pre-aggregated by the caller.</summary>
    public IReadOnlyDictionary<DateOnly, int> DailyExtensionMinutesByDay { get; init; }
        = new Dictionary<DateOnly, int>();

    /// <summary>The selected domain's usage limits.</summary>
    public AlriTra.Core.Services.DTO.V2.Settings.UsageLimitsDTO? UsageLimits { get; init; }

    /// <summary>Local usage intervals for the selected domain.</summary>
    public IReadOnlyList<OwningDayUsageInterval> LocalUsageIntervals { get; init; } = Array.Empty<OwningDayUsageInterval>();
}
