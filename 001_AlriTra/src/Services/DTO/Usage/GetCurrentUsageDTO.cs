/*
 * Immutable record of one family user's game and screen time on a date.
 */
namespace AlriTra.Services.DTO.Usage
{
    public record GetCurrentUsageDTO(string FamilyUserId, double GameTime, double ScreenTime, string Date);
}
