namespace AlriTra.Core.Services.DTO.V2.Settings;

public sealed class UpdateFamilyTimeZoneDTO
{
    /// <summary>IANA zone id (e.g. "Africa/Johannesburg") or Windows alias (null to clear).</summary>
    public string? TimeZoneId { get; set; } = string.Empty;
}
