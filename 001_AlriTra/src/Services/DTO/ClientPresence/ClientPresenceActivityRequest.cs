namespace AlriTra.Services.DTO.ClientPresence;

/// <summary>
/// The fields the parent's "Current activity" row shows; State is the ClientActivityState name.
/// The break fields are empty when no break is in effect.
/// </summary>
public sealed class ClientPresenceActivityRequest
{
    public string DeviceId { get; set; } = string.Empty;
    public string State { get; set; } = string.Empty;
    public string? AppName { get; set; }
    public bool IsGame { get; set; }
    public bool IsOnBreak { get; set; }
    public string? BreakTitle { get; set; }
    public DateTime? BreakEndsAtUtc { get; set; }
    public bool BreakGamesOnly { get; set; }
}
