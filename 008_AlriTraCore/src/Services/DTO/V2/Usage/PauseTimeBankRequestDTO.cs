namespace AlriTra.Core.Services.DTO.V2.Usage;

/// <summary>
/// Request body for pausing time-bank charging for a family's child.
/// </summary>
public sealed class PauseTimeBankRequestDTO
{
    public string FamilyId { get; set; } = string.Empty;
    /// <summary>Optional family-local end date (date-only).</summary>
    public DateOnly? PausedThroughDate { get; set; }
}
