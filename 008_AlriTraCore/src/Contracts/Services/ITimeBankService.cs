/*
 * Contract for a child's time bank in a family: balances, availability by limit type, adding
 * minutes, pausing and resuming, and transaction history.
 */
using AlriTra.Core.Services.DTO.V2.Usage;

namespace AlriTra.Core.Contracts.Services;

public interface ITimeBankService
{
    Task<TimeBankBalancesDTO?> GetBalancesAsync(string childUserId, string familyId);

    Task<TimeBankAvailabilityDTO?> GetAvailabilityAsync(string childUserId, string familyId, string limitType);

    /// <summary>
    /// limitType is passed as a string, reason defaults to null, and the call returns an int.
    /// </summary>
    Task<int> AddMinutesAsync(string childUserId, string familyId, string limitType, int minutes, string? reason = null);

    /// <summary>
    /// pausedThroughDate is nullable.
    /// </summary>
    Task PauseAsync(string childUserId, string familyId, DateOnly? pausedThroughDate);

    Task ResumeAsync(string childUserId, string familyId);

    /// <summary>
    /// Every filter is optional and defaults to null, and take defaults to 200.
    /// </summary>
    Task<IReadOnlyList<TimeBankHistoryItemDTO>> GetHistoryAsync(
        string childUserId,
        string familyId,
        string? limitType = null,
        string? transactionType = null,
        DateTime? fromUtc = null,
        DateTime? toUtc = null,
        int take = 200);
}
