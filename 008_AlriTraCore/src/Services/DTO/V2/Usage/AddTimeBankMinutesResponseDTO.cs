/*
 * Returns the child, the limit type and the updated time-bank balance in minutes after an
 * addition, under fixed camelCase JSON names.
 */
using System.Text.Json.Serialization;

namespace AlriTra.Core.Services.DTO.V2.Usage;

public sealed class AddTimeBankMinutesResponseDTO
{
    [JsonPropertyName("childUserId")]
    public string ChildUserId { get; set; } = string.Empty;

    [JsonPropertyName("limitType")]
    public string LimitType { get; set; } = string.Empty;

    [JsonPropertyName("updatedBalanceMinutes")]
    public int UpdatedBalanceMinutes { get; set; }
}
