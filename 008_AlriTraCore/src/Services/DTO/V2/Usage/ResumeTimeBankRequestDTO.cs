namespace AlriTra.Core.Services.DTO.V2.Usage;

/// <summary>Request payload for resuming time-bank charging.</summary>
public sealed class ResumeTimeBankRequestDTO
{
    /// <summary>Family that owns the child's time-bank pause state.</summary>
    public string FamilyId { get; set; } = string.Empty;
}
