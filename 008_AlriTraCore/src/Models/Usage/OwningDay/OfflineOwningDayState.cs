using AlriTra.Core.Services.DTO.V2.Settings;

namespace AlriTra.Core.Models.Usage.OwningDay;

/// <summary>
/// Persisted offline owning-day state (schema v4). Rules and time zone carry their
/// own refresh timestamps, which fall back to the whole-state refresh timestamp
/// when they were never recorded.
/// </summary>
public sealed class OfflineOwningDayState
{
    /// <summary>
    /// Written into new states through SchemaVersion; a loaded state keeps whatever version it was
    /// stored with.
    /// </summary>
    public const int CurrentSchemaVersion = 4;

    /// <summary>
    /// Nullable backing fields let the getters tell "never recorded" from a real timestamp, which a
    /// plain DateTime cannot.
    /// </summary>
    private DateTime? _rulesRefreshedAtUtc;
    private DateTime? _timeZoneRefreshedAtUtc;

    public int SchemaVersion { get; set; } = CurrentSchemaVersion;

    public string UserId { get; set; } = string.Empty;

    public string FamilyId { get; set; } = string.Empty;

    public string FamilyTimeZoneId { get; set; } = string.Empty;

    /// <summary>
    /// Kept apart from the id because an empty id alone cannot show whether the family chose a
    /// zone.
    /// </summary>
    public bool FamilyTimeZoneConfigured { get; set; }

    /// <summary>
    /// Whole-state refresh timestamp. Reads fall back to this when a
    /// domain-specific timestamp was never recorded.
    /// </summary>
    public DateTime RefreshedAtUtc { get; set; }

    /// <summary>Falls back to <see cref="RefreshedAtUtc"/> when unrecorded.</summary>
    public DateTime RulesRefreshedAtUtc
    {
        // A state with no rules timestamp reports the whole-state time, so rules are treated as
        // exactly as old as the state.
        get => _rulesRefreshedAtUtc ?? RefreshedAtUtc;
        set => _rulesRefreshedAtUtc = value;
    }

    public DateTime TimeZoneRefreshedAtUtc
    {
        // Same fallback as the rules timestamp, for the time zone.
        get => _timeZoneRefreshedAtUtc ?? RefreshedAtUtc;
        set => _timeZoneRefreshedAtUtc = value;
    }

    public bool BackendSupportsOwningDay { get; set; }

    public List<HouseRuleDTO> ScheduledInterruptionRules { get; set; } = new();

    public UsageLimitsDTO? UsageLimits { get; set; }

    /// <summary>
    /// Starts at 1, so an acknowledgement of 0 means nothing has been acknowledged yet.
    /// </summary>
    public long NextSequence { get; set; } = 1;

    /// <summary>The highest command sequence the backend has acknowledged.</summary>
    public long AcknowledgedThroughSequence { get; set; }

    public List<OfflineDailyUsageBaseline> DailyBaselines { get; set; } = new();

    /// <summary>
    /// Each entry carries its own sequence; entries at or below the acknowledged sequence are the
    /// ones the backend has confirmed.
    /// </summary>
    public List<OfflineUsageLedgerEntry> Ledger { get; set; } = new();

    /// <summary>
    /// The <c>yyyy-MM-dd</c> selected day for which the no-snapshot warning was already
    /// emitted; null when none was.
    /// </summary>
    public string? LastNoSnapshotWarningDate { get; set; }
}

public sealed class OfflineDailyUsageBaseline
{
    /// <summary>
    /// Day key, compared as a string, in the same yyyy-MM-dd form as the warning date.
    /// </summary>
    public string Date { get; set; } = string.Empty;

    public TimeSpan AllowanceScreenTime { get; set; }

    public TimeSpan AllowanceGameTime { get; set; }

    /// <summary>Approved extension minutes for this day in the screen-time domain.</summary>
    public int ApprovedExtensionScreenTimeMinutes { get; set; }

    /// <summary>
    /// Approved extension minutes for this day in the game-time domain.
    /// See <see cref="ApprovedExtensionScreenTimeMinutes"/>.
    /// </summary>
    public int ApprovedExtensionGameTimeMinutes { get; set; }
}

public sealed class OfflineUsageLedgerEntry
{
    public long Sequence { get; set; }

    public OwningDayLimitType LimitType { get; set; }

    /// <summary>
    /// UTC endpoints; the day an entry counts toward is derived from them.
    /// </summary>
    public DateTime StartUtc { get; set; }

    public DateTime EndUtc { get; set; }
}
