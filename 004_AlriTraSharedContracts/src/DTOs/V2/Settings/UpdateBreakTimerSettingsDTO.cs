/*
 * Positional record of break-timer settings where every parameter has a default, so an empty body
 * yields a disabled 45-minute interval with 15-minute breaks.
 */
using System.ComponentModel.DataAnnotations;

namespace AlriTra.SharedContracts.DTOs.V2.Settings
{
    /// <summary>
    /// The Range bounds let a 0-minute warning pass validation, but a 0-minute interval or break
    /// fails.
    /// </summary>
    public record UpdateBreakTimerSettingsDTO(
        bool IsEnabled = false,
        string Enforcement = "Warning",
        string Title = "Break Timer",
        string Description = "",
        [Range(1, 480)] int IntervalMinutes = 45,
        [Range(1, 60)] int BreakDurationMinutes = 15,
        [Range(0, 30)] int WarningMinutesBefore = 5,
        bool SuspendDuringQuietHours = false,
        string? QuietHoursStart = null,
        string? QuietHoursEnd = null,
        List<string>? ExemptUserIds = null
    );
}
