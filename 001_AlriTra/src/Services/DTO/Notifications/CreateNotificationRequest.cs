using System.Text.Json.Serialization;

namespace AlriTra.Services.DTO.Notifications;

/// <summary>
/// Body of a POST to /api/notification; the server answers with the created
/// <see cref="ApiNotification"/>.
/// </summary>
public class CreateNotificationRequest
{
    public string Title { get; set; } = string.Empty;
    public string Content { get; set; } = string.Empty;

    [JsonConverter(typeof(JsonStringEnumConverter))]
    public NotificationType Type { get; set; }

    public string? Metadata { get; set; }
}
