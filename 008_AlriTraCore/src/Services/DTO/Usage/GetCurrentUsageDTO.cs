/*
 * Holds a family user's game and screen time for a date, with its limits.
 */
namespace AlriTra.Core.Services.DTO.Usage;

public record GetCurrentUsageDTO(string FamilyUserId, double GameTime, double ScreenTime, string Date, double GameTimeLimit, double ScreenTimeLimit)
{ }
