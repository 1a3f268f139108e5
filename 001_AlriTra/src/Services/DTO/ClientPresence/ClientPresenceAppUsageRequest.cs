using AlriTra.Models;

namespace AlriTra.Services.DTO.ClientPresence;

/// <summary>
/// One day's per-app totals for this device.
/// </summary>
public sealed class ClientPresenceAppUsageRequest
{
    public string DeviceId { get; set; } = string.Empty;
    public string Date { get; set; } = string.Empty;
    public IReadOnlyList<ShareableAppUsage> Apps { get; set; } = Array.Empty<ShareableAppUsage>();
}
