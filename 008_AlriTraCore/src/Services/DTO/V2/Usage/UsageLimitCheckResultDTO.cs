using Newtonsoft.Json;

namespace AlriTra.Core.Services.DTO.V2.Usage;

/// <summary>
/// Result of a usage limit check; daily and weekly figures are reported separately.
/// </summary>
public sealed class UsageLimitCheckResultDTO
{
    /// <summary>
    /// Backing fields let the setters record that each value was assigned, even when assigned null.
    /// </summary>
    private string? _chargingDay;
    private TimeSpan? _chargingDayFlipsIn;

    public bool IsWithinLimit { get; set; }
    public string Reason { get; set; } = string.Empty;
    public TimeSpan CurrentUsage { get; set; }
    public TimeSpan DailyLimit { get; set; }
    public TimeSpan RemainingTime { get; set; }
    public TimeSpan WeeklyLimit { get; set; }
    public TimeSpan WeeklyCurrentUsage { get; set; }
    public TimeSpan WeeklyRemainingTime { get; set; }
    public bool IsWithinAllowedTimeRange { get; set; }
    /// <summary>
    /// Family-local calendar day (yyyy-MM-dd) used for daily charging. Null when the
    /// child carries overnight session debt across midnight and accounting is held.
    /// </summary>
    public string? ChargingDay
    {
        get => _chargingDay;
        set
        {
            _chargingDay = value;
            // Marks presence so an explicit null can be told apart from a value that was never
            // set.
            ChargingDayWasPresent = true;
        }
    }
    /// <summary>
    /// Duration until the running daily-accounting window reopens when overnight
    /// session debt is held. Null when accounting is available.
    /// </summary>
    public TimeSpan? ChargingDayFlipsIn
    {
        get => _chargingDayFlipsIn;
        set
        {
            _chargingDayFlipsIn = value;
            // Same presence tracking as ChargingDay, for the held-accounting countdown.
            ChargingDayFlipsInWasPresent = true;
        }
    }

    /// <summary>
    /// Presence flags are local bookkeeping and are kept out of the JSON.
    /// </summary>
    [JsonIgnore]
    public bool ChargingDayWasPresent { get; private set; }

    [JsonIgnore]
    public bool ChargingDayFlipsInWasPresent { get; private set; }

    /// <summary>
    /// True only when both owning-day fields were assigned, whether to a value or to null.
    /// </summary>
    [JsonIgnore]
    public bool HasOwningDayFields => ChargingDayWasPresent && ChargingDayFlipsInWasPresent;

    /// <summary>
    /// The 0 to 2 codes match the Info, Warning and ForceShutdown enforcement names.
    /// </summary>
    public int SeverityLevel { get; set; } // 0=info, 1=warning, 2=force shutdown
    public bool CanUseTimeBank { get; set; }
    public int TimeBankAvailableMinutes { get; set; }
    public bool TimeBankPaused { get; set; }
    public DateOnly? TimeBankPausedThroughDate { get; set; }
    public DateTime? TimeBankPausedAtUtc { get; set; }
    public UsageLimitBindingConstraintDTO? BindingConstraint { get; set; }
}
