using AlriTra.Core.Models.Usage.OwningDay;

namespace AlriTra.Core.Contracts.Services;

/// <summary>
/// Stateless evaluator: the same request always yields a result without reading or changing stored
/// state.
/// </summary>
public interface IOwningDayEvaluator
{
    /// <summary>
    /// Evaluates a stateless overnight snapshot, including the active session.
    /// No persisted child/device state is read or advanced.
    /// </summary>
    OwningDayEvaluationResult Evaluate(OwningDayEvaluationRequest request);
}
