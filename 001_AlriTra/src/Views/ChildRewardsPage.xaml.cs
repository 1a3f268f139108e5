/*
 * Shows a child's rewards page whose view model comes from the app's service container and serves
 * as its data context. Each week row is laid out again whenever it is resized: narrow rows put the
 * label on its own line above the pips and count.
 */
using AlriTra.Models;
using AlriTra.ViewModels;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace AlriTra.Views;

public sealed partial class ChildRewardsPage : Page
{
    private const double WeekRowStackBelowWidth = 342.0;
    private const double WeekRowStackedRowSpacing = 8.0;
    private const double WeekLabelColumnWidth = 72.0;
    private const double WeekPipsGap = 12.0;

    public ChildRewardsViewModel ViewModel { get; }

    public ChildRewardsPage()
    {
        // The view model is assigned before InitializeComponent, so it is already set when the
        // markup loads.
        ViewModel = App.GetService<ChildRewardsViewModel>();
        InitializeComponent();
        DataContext = ViewModel;
    }

    private void WeekRow_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        // The handler returns without changes if the sender isn't a Grid or any of the three named
        // elements can't be found.
        if (sender is not Grid weekRow ||
            weekRow.FindName("WeekPips") is not FrameworkElement pips ||
            weekRow.FindName("WeekLabel") is not FrameworkElement label ||
            weekRow.FindName("WeekCount") is not FrameworkElement count)
        {
            return;
        }

        // For example, a width of 300 is under 342, so the row is narrow: the label column shrinks
        // to 0, the label spans every column, and the pips and count move to row 1.
        var narrow = e.NewSize.Width < WeekRowStackBelowWidth;
        var pipRow = narrow ? 1 : 0;

        weekRow.RowSpacing = narrow ? WeekRowStackedRowSpacing : 0;
        weekRow.ColumnDefinitions[0].Width = new GridLength(
            narrow ? 0.0 : WeekLabelColumnWidth);
        Grid.SetColumnSpan(label, narrow ? weekRow.ColumnDefinitions.Count : 1);
        Grid.SetRow(pips, pipRow);
        Grid.SetRow(count, pipRow);
        // The right gap stays at 12. The left gap is dropped when stacked because the label column
        // beside the pips is gone.
        pips.Margin = new Thickness(
            narrow ? 0.0 : WeekPipsGap,
            0,
            WeekPipsGap,
            0);
    }
}
