/*
 * Contract for usage data: upserting usage, reading current usage by family user id, and reading
 * weekly usage.
 */
using System.Threading.Tasks;
using AlriTra.Core.Models.Family;
using AlriTra.Core.Services.DTO.Usage;

namespace AlriTra.Core.Contracts.Services;

public interface IUsageService
{
    Task UpsertUsage(UpsertUsageDTO upsertUsageDTO);
    Task<GetCurrentUsageDTO?> GetUsage(string familyUserId);
    Task<GetCurrentUsageDTO?> GetUsage(string familyUserId, FamilyMemberUsageLimits usageLimits);
    /// <summary>
    /// This is the only synchronous overload, so it works from the usage limits and weekly data the
    /// caller passes in.
    /// </summary>
    GetCurrentUsageDTO GetUsage(string familyUserId, FamilyMemberUsageLimits usageLimits, GetWeeklyUsageDTOs weeklyData);
    Task<GetWeeklyUsageDTOs> GetWeeklyUsage(string familyUserId);
}
