using System.Text.Json.Serialization;

namespace AlriTra.Core.Services.DTO.V2.ChoreRewards;

/// <summary>
/// The reward a chore grants: Minutes of the limit type named in LimitType.
/// </summary>
public sealed class ChoreRewardDetailDTO
{
    [JsonPropertyName("limitType")]
    public string LimitType { get; set; } = string.Empty;

    [JsonPropertyName("minutes")]
    public int Minutes { get; set; }
}
