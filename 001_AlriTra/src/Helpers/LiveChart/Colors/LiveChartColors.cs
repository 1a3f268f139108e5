/*
 * Shared paints and colors for LiveCharts. The readonly fields are single instances reused by
 * every chart that reads them. CreateDashedSeparatorPaint instead builds a new paint on each call.
 */
using LiveChartsCore.Drawing;
using LiveChartsCore.SkiaSharpView.Drawing;
using LiveChartsCore.SkiaSharpView.Painting;
using LiveChartsCore.SkiaSharpView.Painting.Effects;
using SkiaSharp;

namespace AlriTra.Helpers.LiveChart.Colors
{
    public static class LiveChartColors
    {
        public static SolidColorPaint CreateDashedSeparatorPaint()
        {
            // One-pixel light-gray stroke whose DashEffect draws 6 units and then leaves a gap of
            // 6.
            return new SolidColorPaint(SKColor.Parse("#D4D4D4"))
            {
                StrokeThickness = 1,
                PathEffect = new DashEffect(new float[] { 6, 6 })
            };
        }

        /// <summary>
        /// The second constructor argument is the stroke thickness, so these strokes are 2 wide.
        /// </summary>
        public static readonly SolidColorPaint RedStrokePaint = new SolidColorPaint(new SKColor(255, 0, 0), 2);
        public static readonly SolidColorPaint BlueStrokePaint = new SolidColorPaint(new SKColor(0, 0, 255), 2);
        public static readonly SolidColorPaint LabelPaint = new(new SKColor(0, 191, 255), 2);
        public static readonly SolidColorPaint SeparatorPaint = new(new SKColor(200, 200, 200));
        public static readonly SolidColorPaint TickPaint = new(new SKColor(35, 35, 35));

        // Palette for child app series (used when coloring stacked child series)
        public static readonly SKColor[] ChildSeriesPalette = new[]
        {
            SKColor.Parse("#811DC9"), SKColor.Parse("#3B82F6"), SKColor.Parse("#FB923C"),
            SKColor.Parse("#22C38E"), SKColor.Parse("#E64D4D"), SKColor.Parse("#F4AD43")
        };

        // Default colors for series
        public static readonly SKColor GameTimeColor = SKColor.Parse("#811DC9");      // Game time series
        public static readonly SKColor OtherScreenTimeColor = SKColor.Parse("#3B82F6"); // Other screen time series
    }
}
