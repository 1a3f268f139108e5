using System.Text.Json.Serialization;

namespace AlriTra.Core.Services.DTO.V2.Usage;

/// <summary>
/// One time-bank transaction: minutes added to or spent from a child's bank, with the balance
/// left afterwards.
/// </summary>
public sealed class TimeBankHistoryItemDTO
{
    /// <summary>
    /// ScreenTime or GameTime.
    /// </summary>
    [JsonPropertyName("limitType")]
    public string LimitType { get; set; } = string.Empty;

    /// <summary>
    /// Added for a credit; any other value is a spend.
    /// </summary>
    [JsonPropertyName("transactionType")]
    public string TransactionType { get; set; } = string.Empty;

    [JsonPropertyName("reason")]
    public string? Reason { get; set; }

    [JsonPropertyName("createdAt")]
    public DateTime CreatedAt { get; set; }

    [JsonPropertyName("minutes")]
    public int Minutes { get; set; }

    [JsonPropertyName("balanceAfterMinutes")]
    public int BalanceAfterMinutes { get; set; }
}
