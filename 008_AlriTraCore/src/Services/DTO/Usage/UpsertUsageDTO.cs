/*
 * Records for sending one user's game and screen time, and for returning a weekly list of usage
 * entries, one per date string.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace AlriTra.Core.Services.DTO.Usage
{
    [ExcludeFromCodeCoverage]
    public record UpsertUsageDTO(string FamilyUserId, double GameTime, double ScreenTime);



    [ExcludeFromCodeCoverage]
    public record GetWeeklyUsageDTOs(string FamilyUserId, List<UsageDTO> Usage);

    [ExcludeFromCodeCoverage]
    public record UsageDTO(double GameTime, double ScreenTime, string Date);
}
