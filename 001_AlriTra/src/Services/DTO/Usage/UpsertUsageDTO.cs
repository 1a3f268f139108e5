/*
 * Immutable record pairing a family user id with game and screen time values.
 */
namespace AlriTra.Services.DTO.Usage
{
    public record UpsertUsageDTO(string FamilyUserId, double GameTime, double ScreenTime);
}
