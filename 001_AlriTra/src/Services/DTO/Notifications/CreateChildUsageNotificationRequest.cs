/*
 * Holds a child usage notification request. GameName and UsageType start empty, ViolationReason
 * starts as "None", and the allowed window and metadata start null.
 */
namespace AlriTra.Services.DTO.Notifications;

public class CreateChildUsageNotificationRequest
{
    public string GameName { get; set; } = string.Empty;
    public string UsageType { get; set; } = string.Empty;
    public string? ViolationReason { get; set; } = "None";
    public double RemainingMinutes { get; set; }
    public string? AllowedStart { get; set; }
    public string? AllowedEnd { get; set; }
    public string? Metadata { get; set; }
}
