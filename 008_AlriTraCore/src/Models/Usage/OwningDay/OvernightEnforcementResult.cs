namespace AlriTra.Core.Models.Usage.OwningDay;

/// <summary>
/// The owning-day decision handed to the app. A new result does not apply and allows everything,
/// so the app keeps its existing behaviour.
/// </summary>
public record OvernightEnforcementResult
{
    public bool Applies { get; init; }
    public OvernightDecisionSource Source { get; init; } = OvernightDecisionSource.ExistingBehavior;
    public bool HasViolation { get; init; }
    public bool IsAllowed { get; init; } = true;
    public bool ShouldForceShutdown { get; init; }
    public bool CanStartTimeBank { get; init; }
    public bool TimeBankPaused { get; init; }
    public DateTime? TimeBankPausedAtUtc { get; init; }
    public DateOnly? TimeBankPausedThroughDate { get; init; }
    public OwningDayBindingConstraint BindingConstraint { get; init; } = OwningDayBindingConstraint.None;
    public bool IsRunwayBounded { get; init; }
    public TimeSpan RemainingRunway { get; init; }
    public DateOnly? ChargingDay { get; init; }
    public TimeSpan? ChargingDayFlipsIn { get; init; }
}
