/*
 * Groups at most one game-time and one screen-time session for a user and family. Either session
 * may be null.
 */
namespace AlriTra.Core.Services.DTO.V2.Usage
{
    public class UsageSessionsDTO
    {
        public string? UserId { get; set; }

        public UsageSessionDTO? GameTimeUsage { get; set; }

        public UsageSessionDTO? ScreenTimeUsage { get; set; }

        /// <summary>Family that owns this usage session.</summary>
        public string FamilyId { get; set; } = string.Empty;
    }
}
