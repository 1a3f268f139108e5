/*
 * Holds arrays of game-time and screen-time sessions for one user and family. Either array may be
 * null.
 */
namespace AlriTra.Core.Services.DTO.V2.Usage
{
    public class UsageSessionsListDTO
    {
        public string? UserId { get; set; }

        public UsageSessionDTO[]? GameTimeUsages { get; set; }

        public UsageSessionDTO[]? ScreenTimeUsages { get; set; }

        /// <summary>Family that owns these usage sessions.</summary>
        public string FamilyId { get; set; } = string.Empty;
    }
}
