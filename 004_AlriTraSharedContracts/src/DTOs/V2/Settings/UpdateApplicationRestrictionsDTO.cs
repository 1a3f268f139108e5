/*
 * Positional record for changing application restrictions; only Enforcement is Required, and both
 * app lists default to null when omitted.
 */
using System.ComponentModel.DataAnnotations;

namespace AlriTra.SharedContracts.DTOs.V2.Settings
{
    public record UpdateApplicationRestrictionsDTO(
        bool IsEnabled,
        [Required] string Enforcement,
        string Title = "Application Restriction",
        string Description = "",
        List<string>? BlockedApps = null,
        List<string>? AllowedApps = null
    );
}
