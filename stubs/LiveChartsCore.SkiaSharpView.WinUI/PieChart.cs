// Stand-in for PieChart from LiveChartsCore.SkiaSharpView.WinUI (not served here). The package
// draws the chart with SkiaSharp; this control holds the properties 001_AlriTra's XAML sets and
// draws nothing.
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace LiveChartsCore.SkiaSharpView.WinUI;

public class PieChart : Control
{
    public static readonly DependencyProperty SeriesProperty =
        DependencyProperty.Register(nameof(Series), typeof(IEnumerable<ISeries>), typeof(PieChart),
            new PropertyMetadata(null));

    /// <summary>
    /// The slices to show.
    /// </summary>
    public IEnumerable<ISeries>? Series
    {
        get => (IEnumerable<ISeries>?)GetValue(SeriesProperty);
        set => SetValue(SeriesProperty, value);
    }
}
