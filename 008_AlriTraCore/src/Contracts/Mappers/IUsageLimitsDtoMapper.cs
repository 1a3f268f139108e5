/*
 * Converts usage limits and per-day limit arrays between models and DTOs; ToDto also needs a user
 * id and shutdown flag, FromDto a family user id.
 */
using AlriTra.Core.Models.Family;
using AlriTra.Core.Services.DTO.V2.Settings;

namespace AlriTra.Core.Contracts.Mappers;

public interface IUsageLimitsDtoMapper
{
    UsageLimitsDTO ToDto(FamilyMemberUsageLimits model, string userId, bool forceShutdown);
    FamilyMemberUsageLimits FromDto(UsageLimitsDTO dto, string familyUserId);
    UsageLimitByDayDTO[] ToUsageLimitByDayDto(UsageLimitByDay[] limits);
    UsageLimitByDay[] FromUsageLimitByDayDto(UsageLimitByDayDTO[] dtoLimits);
}
