/*
 * Evaluates scheduled interruptions for a user and family at a UTC time, for games or not.
 */
using AlriTra.Core.Services;

namespace AlriTra.Services;

public interface IScheduledInterruptionEnforcementService
{
    ScheduledInterruptionEvaluation Evaluate(
        string userId,
        string familyId,
        bool isGame,
        DateTime nowUtc);
}
