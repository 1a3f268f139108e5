/*
 * Record for one notification preference; omitted fields default to an enabled "General"
 * preference on "InApp".
 */
using System.ComponentModel.DataAnnotations;

namespace AlriTra.SharedContracts.DTOs.V2.Settings
{
    public record UpdateNotificationPreferenceDTO(
        string NotificationType = "General",
        string Channel = "InApp",
        bool IsEnabled = true
    )
    {
    }
}
