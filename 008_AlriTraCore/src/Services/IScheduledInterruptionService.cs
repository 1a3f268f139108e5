/*
 * Declares cancellable, family-scoped calls that create, list, update, toggle and delete scheduled
 * interruption house rules, plus one synchronous evaluation.
 */
using AlriTra.Core.Services.DTO.V2.Settings;

namespace AlriTra.Core.Services;

public interface IScheduledInterruptionService
{
    Task<IReadOnlyList<HouseRuleDTO>> GetRulesAsync(string familyId, CancellationToken cancellationToken = default);

    Task<HouseRuleDTO> CreateAsync(ScheduledInterruptionRuleCreateDTO rule, string familyId, CancellationToken cancellationToken = default);

    Task<HouseRuleDTO> UpdateAsync(string ruleId, ScheduledInterruptionRuleUpdateDTO rule, string familyId, CancellationToken cancellationToken = default);

    Task<HouseRuleDTO> ToggleAsync(string ruleId, bool isEnabled, string familyId, CancellationToken cancellationToken = default);

    Task DeleteAsync(string ruleId, string familyId, CancellationToken cancellationToken = default);

    /// <summary>
    /// Takes the rules, the family time zone, whether that zone is configured and the UTC instant
    /// from the caller, with a game flag and an optional user id, and returns the evaluation.
    /// </summary>
    ScheduledInterruptionEvaluation EvaluateActive(
        IEnumerable<HouseRuleDTO> rules,
        string? familyTimeZoneId,
        bool familyTimeZoneConfigured,
        DateTime nowUtc,
        bool isGame,
        string? userId);
}
