/*
 * Turns a time-bank history DTO into display strings: a title from the transaction and limit type,
 * a signed minute amount, an optional trimmed reason, a formatted timestamp, and the balance after
 * in hours and minutes.
 */
using AlriTra.Core.Services.DTO.V2.Usage;
using AlriTra.Helpers;

namespace AlriTra.Models;

public sealed class TimeBankHistoryRowDisplay
{
    public string Title { get; init; } = string.Empty;

    public bool IsAdded { get; init; }

    public string? DetailLine { get; init; }

    public string TimestampText { get; init; } = string.Empty;

    public string AmountText { get; init; } = string.Empty;

    public string BalanceAfterText { get; init; } = string.Empty;

    public string LimitTypeGlyph { get; init; } = "\uE8F1";

    public bool HasDetailLine => !string.IsNullOrWhiteSpace(DetailLine);

    public static TimeBankHistoryRowDisplay FromDto(TimeBankHistoryItemDTO dto)
    {
        // The match ignores case, and any other transaction type, null included, is shown as
        // spent.
        bool isAdded = string.Equals(dto.TransactionType, "Added", StringComparison.OrdinalIgnoreCase);
        // The check is exact and case-sensitive, so any other limit type, null included, is shown
        // as gaming time.
        string limitNoun = dto.LimitType == "ScreenTime" ? "screen time" : "gaming time";
        string title = isAdded ? $"Added {limitNoun}" : $"Spent {limitNoun}";
        string limitTypeGlyph = dto.LimitType == "ScreenTime" ? "\uE8F1" : "\uE7FC";

        // Spent rows use a typographic minus sign rather than a hyphen.
        string sign = isAdded ? "+" : "−";
        // The sign comes only from the transaction type: Added with -15 minutes still shows "+15
        // min".
        int absMin = Math.Abs(dto.Minutes);
        string amountText = absMin == 1 ? $"{sign}1 min" : $"{sign}{absMin} min";

        return new TimeBankHistoryRowDisplay
        {
            IsAdded = isAdded,
            Title = title,
            DetailLine = string.IsNullOrWhiteSpace(dto.Reason) ? null : dto.Reason.Trim(),
            TimestampText = UtcDateTimeDisplay.Format(dto.CreatedAt, "MMM d, yyyy · h:mm tt"),
            AmountText = amountText,
            BalanceAfterText = $"Balance after: {FormatBalance(dto.BalanceAfterMinutes)}",
            LimitTypeGlyph = limitTypeGlyph,
        };
    }

    /// <summary>
    /// Zero or negative balances show "0m"; otherwise 125 gives "2h 5m", 120 gives "2h" and 45
    /// gives "45m".
    /// </summary>
    private static string FormatBalance(int minutes)
    {
        if (minutes <= 0)
        {
            return "0m";
        }

        int hours = minutes / 60;
        int mins = minutes % 60;
        if (hours > 0 && mins > 0)
        {
            return $"{hours}h {mins}m";
        }

        if (hours > 0)
        {
            return $"{hours}h";
        }

        return $"{mins}m";
    }
}
