/*
 * Contract for overnight limit checks by user, family and OwningDayLimitType. There is a
 * synchronous offline path and an async path, each with an overload that takes the start time of
 * an open session, plus a call that drops server decisions.
 */
using AlriTra.Core.Models.Usage.OwningDay;

namespace AlriTra.Core.Contracts.Services;

public interface IOvernightEnforcementService
{
    /// <summary>
    /// Offline evaluation for the case where no session start is supplied.
    /// </summary>
    OvernightEnforcementResult EvaluateOffline(
        string userId,
        string familyId,
        OwningDayLimitType limitType);

    /// <summary>
    /// This overload adds openSessionStartUtc so a session that is still running can be counted in
    /// the evaluation.
    /// </summary>
    OvernightEnforcementResult EvaluateOffline(
        string userId,
        string familyId,
        OwningDayLimitType limitType,
        DateTime openSessionStartUtc);

    /// <summary>
    /// The async pair mirrors the offline pair, and each takes an optional CancellationToken.
    /// </summary>
    Task<OvernightEnforcementResult> EvaluateAsync(
        string userId,
        string familyId,
        OwningDayLimitType limitType,
        CancellationToken cancellationToken = default);

    Task<OvernightEnforcementResult> EvaluateAsync(
        string userId,
        string familyId,
        OwningDayLimitType limitType,
        DateTime openSessionStartUtc,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// A synchronous call that takes no user or family, so it applies across every key.
    /// </summary>
    void InvalidateServerDecisions();
}
