/*
 * Turns a server usage-limit check into an overnight enforcement result and combines two such
 * results into one. FromServer maps the server's binding constraint, decides whether a violation
 * exists, and picks the enforcement level from the limits to decide on forced shutdown. Merge
 * combines two results so that any shutdown or time-bank pause from either side carries over, the
 * shorter runway is kept, and the binding and charging-day fields come from one dominant result.
 * The engine keeps no state between calls.
 */
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Models.Usage.OwningDay;
using AlriTra.Core.Services.DTO.V2.Settings;
using AlriTra.Core.Services.DTO.V2.Usage;

namespace AlriTra.Core.Services;

public sealed class OwningDayDecisionEngine : IOwningDayDecisionEngine
{
    public OvernightEnforcementResult FromServer(UsageLimitCheckResultDTO server, UsageLimitsDTO limits)
    {
        // A null or unrecognised constraint becomes None, which later makes IsRunwayBounded false.
        var binding = ParseBinding(server.BindingConstraint);
        // Either being over the limit or being outside the allowed time range counts as a
        // violation.
        var hasViolation = !server.IsWithinLimit || !server.IsWithinAllowedTimeRange;
        var level = ResolveEnforcement(binding, limits);
        // A violation under a Warning or Info level still leaves IsAllowed true; only
        // ForceShutdown denies.
        var forceShutdown = hasViolation && level == OwningDayEnforcementLevel.ForceShutdown;

        // A null or unparseable ChargingDay gives a null owning day instead of throwing.
        DateOnly? owningDay = DateOnly.TryParse(server.ChargingDay, out var d) ? d : null;

        // Pause dates are copied only while paused, and a negative remaining time is clamped to
        // zero runway.
        return new OvernightEnforcementResult
        {
            Applies = true,
            Source = OvernightDecisionSource.Server,
            HasViolation = hasViolation,
            IsAllowed = !forceShutdown,
            ShouldForceShutdown = forceShutdown,
            CanStartTimeBank = server.CanUseTimeBank && !server.TimeBankPaused,
            TimeBankPaused = server.TimeBankPaused,
            TimeBankPausedThroughDate = server.TimeBankPaused ? server.TimeBankPausedThroughDate : null,
            TimeBankPausedAtUtc = server.TimeBankPaused ? server.TimeBankPausedAtUtc : null,

            RemainingRunway = server.RemainingTime > TimeSpan.Zero ? server.RemainingTime : TimeSpan.Zero,
            IsRunwayBounded = binding != OwningDayBindingConstraint.None,

            BindingConstraint = binding,
            ChargingDay = owningDay,
            ChargingDayFlipsIn = server.ChargingDayFlipsIn,
        };
    }

    /// <summary>
    /// When neither result applies, secondary is returned unchanged.
    /// </summary>
    public OvernightEnforcementResult Merge(OvernightEnforcementResult primary, OvernightEnforcementResult secondary)
    {
        if (!primary.Applies)
        {
            return secondary;
        }

        if (!secondary.Applies)
        {
            return primary;
        }

        // A hard allowed-hours denial dominates the "source of truth"; otherwise the
        // result with the shorter remaining runway wins.
        var dominant = primary.HasViolation && primary.BindingConstraint == OwningDayBindingConstraint.AllowedHours
            ? primary
            : secondary.HasViolation && secondary.BindingConstraint == OwningDayBindingConstraint.AllowedHours
                ? secondary
                : (primary.RemainingRunway <= secondary.RemainingRunway ? primary : secondary);

        // Shutdown is kept if either side demands it; for example, primary forcing and secondary
        // allowing gives IsAllowed false.
        var shouldForceShutdown = primary.ShouldForceShutdown || secondary.ShouldForceShutdown;
        // Pause details are taken from primary when primary is paused, otherwise from secondary.
        var paused = primary.TimeBankPaused || secondary.TimeBankPaused;

        return new OvernightEnforcementResult
        {
            Applies = true,
            Source = primary.Source == OvernightDecisionSource.Server || secondary.Source == OvernightDecisionSource.Server
                ? OvernightDecisionSource.Server
                : OvernightDecisionSource.Fallback,
            HasViolation = primary.HasViolation || secondary.HasViolation,
            IsAllowed = !shouldForceShutdown,
            ShouldForceShutdown = shouldForceShutdown,

            // Any source that reports a pause must suppress the option.
            CanStartTimeBank = (primary.CanStartTimeBank || secondary.CanStartTimeBank) && !paused,
            TimeBankPaused = paused,
            TimeBankPausedThroughDate = primary.TimeBankPaused
                ? primary.TimeBankPausedThroughDate
                : secondary.TimeBankPausedThroughDate,
            TimeBankPausedAtUtc = primary.TimeBankPaused
                ? primary.TimeBankPausedAtUtc
                : secondary.TimeBankPausedAtUtc,

            RemainingRunway = primary.RemainingRunway <= secondary.RemainingRunway
                ? primary.RemainingRunway
                : secondary.RemainingRunway,
            IsRunwayBounded = primary.IsRunwayBounded || secondary.IsRunwayBounded,

            BindingConstraint = dominant.BindingConstraint,
            ChargingDay = dominant.ChargingDay,
            ChargingDayFlipsIn = dominant.ChargingDayFlipsIn,
        };
    }

    /// <summary>
    /// Window maps to AllowedHours; null and any other value map to None.
    /// </summary>
    private static OwningDayBindingConstraint ParseBinding(UsageLimitBindingConstraintDTO? value)
        => value switch
        {
            UsageLimitBindingConstraintDTO.Daily => OwningDayBindingConstraint.Daily,
            UsageLimitBindingConstraintDTO.Weekly => OwningDayBindingConstraint.Weekly,
            UsageLimitBindingConstraintDTO.Window => OwningDayBindingConstraint.AllowedHours,
            _ => OwningDayBindingConstraint.None,
        };

    // Weekly allowance and allowed hours carry their own level; every other
    // binding uses the general enforcement setting.
    private static OwningDayEnforcementLevel ResolveEnforcement(OwningDayBindingConstraint binding, UsageLimitsDTO limits)
    {
        // A missing WeeklyAllowance or AllowedHours section yields null here, which resolves to
        // Warning below.
        var raw = binding switch
        {
            OwningDayBindingConstraint.Weekly => limits.WeeklyAllowance?.Enforcement,
            OwningDayBindingConstraint.AllowedHours => limits.AllowedHours?.Enforcement,
            _ => limits.Enforcement,
        };

        // The match ignores case, so "forceshutdown" also selects ForceShutdown.
        if (string.Equals(raw, "ForceShutdown", StringComparison.OrdinalIgnoreCase))
        {
            return OwningDayEnforcementLevel.ForceShutdown;
        }

        if (string.Equals(raw, "Info", StringComparison.OrdinalIgnoreCase))
        {
            return OwningDayEnforcementLevel.Info;
        }

        // Any other text, including null or empty, falls back to Warning.
        return OwningDayEnforcementLevel.Warning;
    }
}
