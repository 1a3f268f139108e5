/*
 * Passes a scheduled interruption evaluation to the warnings service and reports whether it takes
 * over enforcement, meaning it is active, neither reminder-only nor informational, and forces
 * shutdown.
 */
using AlriTra.Contracts.Services;
using AlriTra.Core.Services;

namespace AlriTra.Services;

public static class ScheduledInterruptionHandoff
{
    public static bool ApplyToWarnings(
        IWarningsService warningsService,
        ScheduledInterruptionEvaluation evaluation,
        DateTime? claimUtc = null,
        bool deferEnforcement = false)
    {
        // When deferring, a take-over evaluation is replaced by the default one and false is
        // returned, leaving enforcement to the caller.
        if (deferEnforcement && TakesOverEnforcement(evaluation))
        {
            warningsService.ValidateScheduledInterruption(
                new ScheduledInterruptionEvaluation(false, false, null, null),
                claimUtc);
            return false;
        }

        if (evaluation.IsActive)
        {
            warningsService.FetchUsagesSettings();
        }

        warningsService.ValidateScheduledInterruption(evaluation, claimUtc);
        return TakesOverEnforcement(evaluation);
    }

    public static bool TakesOverEnforcement(ScheduledInterruptionEvaluation evaluation) =>
        evaluation.IsActive
        && !evaluation.IsReminderOnly
        && !evaluation.IsInformational
        && evaluation.ShouldForceShutdown;
}
