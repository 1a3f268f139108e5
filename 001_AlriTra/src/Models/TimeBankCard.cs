/*
 * Plain settable data for one time-bank card: balance minutes, limit type, label and preformatted
 * text.
 */
namespace AlriTra.Models;

public class TimeBankCard
{
    public int BalanceMinutes { get; set; }

    public string LimitType { get; set; } = string.Empty;

    public string Label { get; set; } = string.Empty;

    public string BalanceText { get; set; } = string.Empty;
}
