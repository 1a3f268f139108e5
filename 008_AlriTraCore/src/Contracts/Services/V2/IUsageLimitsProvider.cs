/*
 * Supplies a member's usage limits by user, family and family-user id, plus today's game and
 * screen limits.
 */
using AlriTra.Core.Models.Family;

namespace AlriTra.Core.Contracts.Services.V2
{
    public interface IUsageLimitsProvider
    {
        Task<FamilyMemberUsageLimits> GetUsageLimitsAsync(string userId, string familyId, string familyUserId);
        Task<GameLimit> GetTodaysGameLimitAsync();
        Task<ScreenLimit> GetTodaysScreenTimeLimitAsync();
    }
}
