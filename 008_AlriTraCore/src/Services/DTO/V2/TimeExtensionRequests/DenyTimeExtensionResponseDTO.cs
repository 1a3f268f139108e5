namespace AlriTra.Core.Services.DTO.V2.TimeExtensionRequests;

/// <summary>
/// Response to a denial. The client only needs the call to succeed, so no field of the body is
/// read.
/// </summary>
public sealed class DenyTimeExtensionResponseDTO
{
}
