/*
 * Wraps a list of notifications that starts empty rather than null.
 */
using System.Collections.Generic;

namespace AlriTra.Services.DTO.Notifications;

public class NotificationResponseWrapper
{
    public List<ApiNotification> Notifications { get; set; } = new();
}
