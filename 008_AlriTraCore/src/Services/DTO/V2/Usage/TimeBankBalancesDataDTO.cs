/*
 * Holds integer time-bank balances for screen time and game time, each with a separate this-week
 * figure, under camelCase JSON names.
 */
using System.Text.Json.Serialization;

namespace AlriTra.Core.Services.DTO.V2.Usage;

public sealed class TimeBankBalancesDataDTO
{
    [JsonPropertyName("screenTime")]
    public int ScreenTime { get; set; }

    [JsonPropertyName("gameTime")]
    public int GameTime { get; set; }

    [JsonPropertyName("screenTimeThisWeek")]
    public int ScreenTimeThisWeek { get; set; }

    [JsonPropertyName("gameTimeThisWeek")]
    public int GameTimeThisWeek { get; set; }
}
