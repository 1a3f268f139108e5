namespace AlriTra.Services.DTO.ClientPresence;

/// <summary>
/// The whole heartbeat body. The device id is read from common data when the beat is sent.
/// </summary>
public sealed class ClientPresenceHeartbeatRequest
{
    public string DeviceId { get; set; } = string.Empty;
}
