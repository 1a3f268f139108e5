namespace AlriTra.Core.Models.Usage.OwningDay;

/// <summary>
/// The outcome of an owning-day evaluation.
/// <see cref="IsOvernightSpill"/> distinguishes "allowed because the cross-midnight
/// runway stretches past midnight" from "allowed because the same-day limit hasn't
/// been hit yet".
/// </summary>
public sealed record OwningDayEvaluationResult
{
    /// <summary>True only when the cross-midnight runway — not the ordinary same-day total — is what allowed this.</summary>
    public bool IsOvernightSpill { get; init; }

    /// <summary>
    /// Starts allowed, so a result that sets nothing does not block usage.
    /// </summary>
    public bool IsAllowed { get; init; } = true;

    /// <summary>
    /// Only meaningful as a cap when IsRunwayBounded is true.
    /// </summary>
    public TimeSpan RemainingRunway { get; init; }

    public bool IsRunwayBounded { get; init; }

    /// <summary>
    /// Starts Unrestricted, in step with allowed and unbounded by default.
    /// </summary>
    public OwningDayBindingConstraint BindingConstraint { get; init; } = OwningDayBindingConstraint.Unrestricted;

    /// <summary>The day the usage is charged to, or null when there is none.</summary>
    public DateOnly? ChargingDay { get; init; }

    /// <summary>
    /// Time until <see cref="ChargingDay"/>'s window opens when it lies in the future;
    /// null otherwise.
    /// </summary>
    public TimeSpan? ChargingDayFlipsIn { get; init; }

    public bool HasViolation { get; init; }

    /// <summary>
    /// Separate from HasViolation, so a violation can be reported without a shutdown.
    /// </summary>
    public bool ShouldForceShutdown { get; init; }

    /// <summary>
    /// Defaults to Warning, the milder level, when the evaluation sets none.
    /// </summary>
    public OwningDayEnforcementLevel EnforcementLevel { get; init; } = OwningDayEnforcementLevel.Warning;
}
