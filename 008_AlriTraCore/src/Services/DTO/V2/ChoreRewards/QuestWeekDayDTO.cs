using System.Text.Json.Serialization;

namespace AlriTra.Core.Services.DTO.V2.ChoreRewards;

/// <summary>
/// One day of a quest week. Date is kept as the raw string sent and is not parsed.
/// </summary>
public sealed class QuestWeekDayDTO
{
    [JsonPropertyName("date")]
    public string Date { get; set; } = string.Empty;

    [JsonPropertyName("turnedIn")]
    public bool TurnedIn { get; set; }

    [JsonPropertyName("isToday")]
    public bool IsToday { get; set; }
}
