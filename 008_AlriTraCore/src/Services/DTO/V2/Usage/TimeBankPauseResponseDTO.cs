namespace AlriTra.Core.Services.DTO.V2.Usage;

/// <summary>Child's current time-bank charging pause state.</summary>
public sealed class TimeBankPauseResponseDTO
{
    /// <summary>Child user identifier.</summary>
    public string ChildUserId { get; set; } = string.Empty;
    /// <summary>Whether time-bank charging is currently paused.</summary>
    public bool Paused { get; set; }
    /// <summary>
    /// Optional family-local inclusive date through which the pause applies. Null
    /// means the pause is active until an explicit resume.
    /// </summary>
    public DateOnly? PausedThroughDate { get; set; }
}
