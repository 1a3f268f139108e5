/*
 * Records one activity entry: its type, details and time, and the user and family-user ids it
 * concerns.
 */
using AlriTra.Core.Services.DTO.Auth;

namespace AlriTra.Core.Models.Usage;

public class ActivityLog
{
    public string? ActivityDetails { get; set; }
    public DateTime ActivityTime { get; set; }
    public ActivityType ActivityType { get; set; } 
    public string? FamilyUserId { get; set; }
    public string? UserId { get; set; }
}
