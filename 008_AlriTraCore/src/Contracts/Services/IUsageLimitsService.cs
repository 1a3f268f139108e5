/*
 * Contract for reading a family member's usage limits by family user id, which may return null,
 * and for writing them back.
 */
using System.Threading.Tasks;
using AlriTra.Core.Models.Family;

namespace AlriTra.Core.Contracts.Services;

public interface IUsageLimitsService
{
    Task<FamilyMemberUsageLimits?> GetUsageLimitsAsync(string familyUserId);
    Task UpdateUsageLimitsAsync(FamilyMemberUsageLimits usageLimits);
}
