namespace AlriTra.Core.Services.DTO.V2.Usage;

/// <summary>
/// Read-side binding constraint of a usage limit.
/// </summary>
public enum UsageLimitBindingConstraintDTO
{
    None,
    Daily,
    Weekly,
    /// <summary>
    /// Window has no AllowedHours member, unlike the owning-day constraint enum, so mapping between
    /// the two needs explicit handling.
    /// </summary>
    Window
}
