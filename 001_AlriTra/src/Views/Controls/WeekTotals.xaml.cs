using AlriTra.Models;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace AlriTra.Views.Controls;

/// <summary>
/// Weekly totals for the dashboard: Gaming and Screen tiles side by
/// side when there's room, stacked when the window narrows.
/// </summary>
public sealed partial class WeekTotals : UserControl
{
    // Pair width at which the tiles move from a stack to a side-by-side row.
    private const double SideBySideMinWidth = 440d;
    /// <summary>
    /// Matches the ColumnSpacing set in XAML for the initial side-by-side layout.
    /// </summary>
    private const double TileSpacing = 12d;

    public WeekTotals()
    {
        InitializeComponent();
    }

    private void TilesGrid_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        bool sideBySide = e.NewSize.Width >= SideBySideMinWidth;

        SecondColumn.Width = sideBySide ? new GridLength(1, GridUnitType.Star) : new GridLength(0);
        // When stacked, the collapsed second column would still leave a 12px gap beside the Screen
        // tile, so column spacing drops to zero; row spacing likewise drops when the second row is
        // empty.
        TilesGrid.ColumnSpacing = sideBySide ? TileSpacing : 0;
        TilesGrid.RowSpacing = sideBySide ? 0 : TileSpacing;
        // Only the Gaming tile moves; the Screen tile stays at row 0, column 0 in both layouts.
        Grid.SetColumn(GamingTile, sideBySide ? 1 : 0);
        Grid.SetRow(GamingTile, sideBySide ? 0 : 1);
    }

    public WeeklySummaryView Summary
    {
        get => (WeeklySummaryView)GetValue(SummaryProperty);
        set => SetValue(SummaryProperty, value);
    }

    public static readonly DependencyProperty SummaryProperty =
        DependencyProperty.Register(nameof(Summary), typeof(WeeklySummaryView), typeof(WeekTotals), new PropertyMetadata(null));
}
