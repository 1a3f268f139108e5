/*
 * Carries a device id and parent credentials for a disable request; each field defaults to an
 * empty string.
 */
namespace AlriTra.Services.DTO.ClientPresence;

public sealed class ClientPresenceDisableRequest
{
    public string DeviceId { get; set; } = string.Empty;
    public string ParentUserId { get; set; } = string.Empty;
    public string ParentPassword { get; set; } = string.Empty;
}
