namespace AlriTra.Core.Services.DTO.V2.Settings;

/// <summary>Family time zone returned for display and identity reconcile.</summary>
public sealed class FamilyTimeZoneDTO
{
    /// <summary>
    /// Defaults to UTC, so IsConfigured is what tells whether the family chose a zone.
    /// </summary>
    public string TimeZoneId { get; set; } = "UTC";
    /// <summary>False when the family has not set timeZoneId yet.</summary>
    public bool IsConfigured { get; set; }
}
