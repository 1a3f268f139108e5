/*
 * Immutable trend chart bar for one day, carrying its label, separate heights for the game and
 * other segments, and the tooltip text.
 */
namespace AlriTra.ViewModels;

/// <summary>Bar item for the usage trend chart.</summary>
public sealed class TrendBarItem
{
    public TrendBarItem(string dayLabel, double gameBarHeight, double otherBarHeight, string tooltipText)
    {
        DayLabel = dayLabel;
        GameBarHeight = gameBarHeight;
        OtherBarHeight = otherBarHeight;
        TooltipText = tooltipText;
    }

    public string DayLabel { get; }

    public double GameBarHeight { get; }

    public double OtherBarHeight { get; }

    public string TooltipText { get; }
}
