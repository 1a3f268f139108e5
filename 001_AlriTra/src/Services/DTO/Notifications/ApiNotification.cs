using System.Text.Json.Serialization;

namespace AlriTra.Services.DTO.Notifications;

/// <summary>
/// One notification as the server's /api/notification feed returns it. Metadata is the raw JSON
/// string the readers parse themselves; the related entity fields may be missing.
/// </summary>
public class ApiNotification
{
    public string Id { get; set; } = string.Empty;

    /// <summary>
    /// The server sends the type by name (see <see cref="NotificationType"/>).
    /// </summary>
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public NotificationType Type { get; set; }

    public string Title { get; set; } = string.Empty;
    public string Content { get; set; } = string.Empty;
    public DateTime CreatedAt { get; set; }

    /// <summary>
    /// Set locally as well when the user marks the notification read.
    /// </summary>
    public bool IsRead { get; set; }

    public bool IsReceived { get; set; }
    public string? Metadata { get; set; }
    public string? RelatedEntityId { get; set; }
    public string? RelatedEntityType { get; set; }
}
