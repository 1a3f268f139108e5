// Stand-in for CartesianChart from LiveChartsCore.SkiaSharpView.WinUI (not served here). The
// package draws the chart with SkiaSharp; this control holds the properties 001_AlriTra's XAML
// sets and draws nothing.
using LiveChartsCore.Painting;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace LiveChartsCore.SkiaSharpView.WinUI;

public class CartesianChart : Control
{
    public static readonly DependencyProperty LegendTextPaintProperty =
        DependencyProperty.Register(nameof(LegendTextPaint), typeof(Paint), typeof(CartesianChart),
            new PropertyMetadata(null));

    /// <summary>
    /// The paint of the legend's text.
    /// </summary>
    public Paint? LegendTextPaint
    {
        get => (Paint?)GetValue(LegendTextPaintProperty);
        set => SetValue(LegendTextPaintProperty, value);
    }
}
