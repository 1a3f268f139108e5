/*
 * Static builders for LiveCharts series and axes. Each call returns a new object whose Values is
 * the given ObservableCollection, so the chart redraws as that collection changes. Callers supply
 * only names, data and paints, and the builders fix the styling.
 */
using System;
using System.Collections.ObjectModel;
using LiveChartsCore;
using LiveChartsCore.Kernel;
using LiveChartsCore.Measure;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Drawing.Geometries;
using LiveChartsCore.SkiaSharpView.Painting;
using SkiaSharp;
using Axis = LiveChartsCore.SkiaSharpView.Axis;

namespace AlriTra.Helpers.LiveChart.Factories
{
    public class LiveChartFactory
    {
        /// <summary>
        /// strole may be null, which leaves Stroke unset. LineSmoothness 0 draws straight segments
        /// between points.
        /// </summary>
        public static LineSeries<double> CreateLineSeries(string title, ObservableCollection<double> values, SolidColorPaint strole = null)
        {
            return new LineSeries<double>
            {
                Name = title,
                Values = values,
                Stroke = strole,
                LineSmoothness = 0
            };
        }

        public static StackedAreaSeries<double> CreateStackedAreaSeries(string title, ObservableCollection<double> values)
        {
            return new StackedAreaSeries<double>
            {
                Name = title,
                Values = values
            };
        }

        /// <summary>
        /// dataLabelsPaint must not be null, since its Color also fills the bars. The label
        /// formatter treats each value as hours, so 1.5 shows as "01:30".
        /// </summary>
        public static ColumnSeries<double> CreateColumnSeries(string title, ObservableCollection<double> values, SolidColorPaint dataLabelsPaint)
        {
            return new ColumnSeries<double>
            {
                Name = title,
                Values = values,
                Fill = new SolidColorPaint
                {
                    Color = dataLabelsPaint.Color
                },
                DataLabelsPaint = dataLabelsPaint,
                DataLabelsFormatter = (ChartPoint<double, RoundedRectangleGeometry, LabelGeometry> point) => $"{TimeSpan.FromHours(point.Model):hh\\:mm}"
            };
        }

        /// <summary>
        /// Curved line with 0.65 smoothing and no area fill. Each point gets a white marker of size
        /// 10 outlined in the series color.
        /// </summary>
        public static LineSeries<double> CreateSmoothLineSeries(string title, ObservableCollection<double> values, SKColor color)
        {
            return new LineSeries<double>
            {
                Name = title,
                Values = values,
                Stroke = new SolidColorPaint(color, 3),
                Fill = null,
                GeometrySize = 10,
                GeometryStroke = new SolidColorPaint(color, 2),
                GeometryFill = new SolidColorPaint(SKColors.White),
                LineSmoothness = 0.65
            };
        }
        /// <summary>
        /// InnerRadius 50 leaves a hole in the middle, making the pie a donut; slices have no
        /// outline.
        /// </summary>
        public static PieSeries<double> CreateDonutSeries(string title, ObservableCollection<double> values, SKColor color)
        {
            return new PieSeries<double>
            {
                Name = title,
                Values = values,
                Fill = new SolidColorPaint(color),
                InnerRadius = 50,
                Stroke = null
            };
        }

        /// <summary>
        /// Bars are filled with one color, have no outline and are capped at 22 wide.
        /// </summary>
        public static ColumnSeries<double> CreateCategoryColumnSeries(string title, ObservableCollection<double> values, SKColor color)
        {
            return new ColumnSeries<double>
            {
                Name = title,
                Values = values,
                Fill = new SolidColorPaint(color),
                Stroke = null,
                MaxBarWidth = 22
            };
        }

        /// <summary>
        /// Every argument is optional. Paints and labels left null pass through as null.
        /// </summary>
        public static Axis CreateAxis(
           string name = null,
           SolidColorPaint namePaint = null,
           ObservableCollection<string> labels = null,
           SolidColorPaint labelsPaint = null,
           double? labelsRotation = null,
           SolidColorPaint separatorsPaint = null,
           SolidColorPaint ticksPaint = null,
           bool? forceStepToMin = null,
           double? minStep = null)
        {
            // Unset numbers fall back to rotation 0, ForceStepToMin false and MinStep 0.
            return new Axis
            {
                Name = name,
                NamePaint = namePaint,
                Labels = labels,
                LabelsPaint = labelsPaint,
                LabelsRotation = labelsRotation ?? 0,
                SeparatorsPaint = separatorsPaint,
                TicksPaint = ticksPaint,
                ForceStepToMin = forceStepToMin ?? false,
                MinStep = minStep ?? 0
            };
        }
    }
}
