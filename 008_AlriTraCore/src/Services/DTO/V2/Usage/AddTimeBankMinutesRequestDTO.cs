/*
 * Asks to add minutes to a time bank for a family and a limit type, with an optional reason.
 */
using System.Text.Json.Serialization;

namespace AlriTra.Core.Services.DTO.V2.Usage;

public sealed class AddTimeBankMinutesRequestDTO
{
    public string FamilyId { get; set; } = string.Empty;
    public string LimitType { get; set; } = string.Empty;
    public int Minutes { get; set; }
    public string? Reason { get; set; }
}
