/*
 * Draws a bar chart with one stacked column per day: each column splits a total into a bottom
 * gaming part and an other-screen part above it, and an optional horizontal layer marks an
 * average. Refresh is the central path: it builds or reuses the columns, picks an axis maximum,
 * writes the axis labels, and sizes each bar with star-sized grid rows. Property callbacks,
 * collection change events and the Loaded and Unloaded events all lead into Refresh, while brush
 * and width changes only restyle the existing elements. PlayEntrance should be called after bars
 * exist, since it only animates columns already built.
 */
using AlriTra.Helpers;
using AlriTra.Models;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;
using Microsoft.UI.Xaml.Shapes;
using Windows.Foundation;
using Windows.UI.ViewManagement;
using System.Collections.Specialized;

namespace AlriTra.Views.Controls;

public sealed partial class WeeklyStackedChart : UserControl
{
    /// <summary>
    /// Typed as object so any value can be bound, but only an IList of WeeklyBarPoint is drawn;
    /// anything else is treated as zero days.
    /// </summary>
    public static readonly DependencyProperty PointsProperty =
        DependencyProperty.Register(nameof(Points), typeof(object), typeof(WeeklyStackedChart),
            new PropertyMetadata(null, OnPointsChanged));

    public static readonly DependencyProperty AverageHoursProperty =
        DependencyProperty.Register(nameof(AverageHours), typeof(double), typeof(WeeklyStackedChart),
            new PropertyMetadata(0.0, (d, _) => ((WeeklyStackedChart)d).Refresh()));

    public static readonly DependencyProperty TodayLabelProperty =
        DependencyProperty.Register(nameof(TodayLabel), typeof(string), typeof(WeeklyStackedChart),
            new PropertyMetadata(string.Empty, (d, _) => ((WeeklyStackedChart)d).Refresh()));

    /// <summary>
    /// Only forwards the value to the root grid's MinHeight; it does not trigger a redraw.
    /// </summary>
    public static readonly DependencyProperty ChartHeightProperty =
        DependencyProperty.Register(nameof(ChartHeight), typeof(double), typeof(WeeklyStackedChart),
            new PropertyMetadata(268.0, (d, e) => ((WeeklyStackedChart)d).RootGrid.MinHeight = (double)e.NewValue));

    public static readonly DependencyProperty MaxBarWidthProperty =
        DependencyProperty.Register(nameof(MaxBarWidth), typeof(double), typeof(WeeklyStackedChart),
            new PropertyMetadata(46.0, (d, _) => ((WeeklyStackedChart)d).ApplyBarWidth()));

    public static readonly DependencyProperty GamingBrushProperty = RegisterBrush(nameof(GamingBrush));
    public static readonly DependencyProperty OtherBrushProperty = RegisterBrush(nameof(OtherBrush));
    public static readonly DependencyProperty GridLineBrushProperty = RegisterBrush(nameof(GridLineBrush));
    public static readonly DependencyProperty BaselineBrushProperty = RegisterBrush(nameof(BaselineBrush));
    public static readonly DependencyProperty AccentBrushProperty = RegisterBrush(nameof(AccentBrush));
    public static readonly DependencyProperty LabelBrushProperty = RegisterBrush(nameof(LabelBrush));

    /// <summary>
    /// Shared by all instances; it is only read to check whether the system allows animations.
    /// </summary>
    private static readonly UISettings UiSettings = new();
    private static readonly CornerRadius TopRounded = new(6, 6, 0, 0);

    /// <summary>
    /// The four tick labels defined in markup, filled in order from the labels returned for the
    /// current axis maximum.
    /// </summary>
    private readonly TextBlock[] _axisLabels;
    /// <summary>
    /// Holds one entry per drawn day, kept index-aligned with _dayLabels and with the points list.
    /// </summary>
    private readonly List<BarParts> _bars = new();
    private readonly List<TextBlock> _dayLabels = new();
    /// <summary>
    /// The collection currently subscribed to, kept so its handler can be detached before another
    /// list is observed or when the control unloads.
    /// </summary>
    private INotifyCollectionChanged? _observedPoints;

    public WeeklyStackedChart()
    {
        InitializeComponent();
        _axisLabels = new[] { AxisLabel0, AxisLabel1, AxisLabel2, AxisLabel3 };
        // The collection is only observed while the control is loaded, so an unloaded chart is not
        // kept updating through the event subscription.
        Loaded += (_, _) => ObservePoints(Points as IList<WeeklyBarPoint>);
        Unloaded += (_, _) => ObservePoints(null);
        // Styles the fixed markup elements once; bars created later are styled by EnsureColumns.
        ApplyBrushes();
    }

    public object? Points
    {
        get => GetValue(PointsProperty);
        set => SetValue(PointsProperty, value);
    }

    public double AverageHours
    {
        get => (double)GetValue(AverageHoursProperty);
        set => SetValue(AverageHoursProperty, value);
    }

    public string TodayLabel
    {
        get => (string)GetValue(TodayLabelProperty);
        set => SetValue(TodayLabelProperty, value);
    }

    public double ChartHeight
    {
        get => (double)GetValue(ChartHeightProperty);
        set => SetValue(ChartHeightProperty, value);
    }

    public double MaxBarWidth
    {
        get => (double)GetValue(MaxBarWidthProperty);
        set => SetValue(MaxBarWidthProperty, value);
    }

    public Brush? GamingBrush
    {
        get => (Brush?)GetValue(GamingBrushProperty);
        set => SetValue(GamingBrushProperty, value);
    }

    public Brush? OtherBrush
    {
        get => (Brush?)GetValue(OtherBrushProperty);
        set => SetValue(OtherBrushProperty, value);
    }

    public Brush? GridLineBrush
    {
        get => (Brush?)GetValue(GridLineBrushProperty);
        set => SetValue(GridLineBrushProperty, value);
    }

    public Brush? BaselineBrush
    {
        get => (Brush?)GetValue(BaselineBrushProperty);
        set => SetValue(BaselineBrushProperty, value);
    }

    public Brush? AccentBrush
    {
        get => (Brush?)GetValue(AccentBrushProperty);
        set => SetValue(AccentBrushProperty, value);
    }

    public Brush? LabelBrush
    {
        get => (Brush?)GetValue(LabelBrushProperty);
        set => SetValue(LabelBrushProperty, value);
    }

    /// <summary>
    /// Each bar is first collapsed to ScaleY 0 and then grows back to full height, starting 40 ms
    /// after the previous bar. With seven bars the last one starts at 240 ms and finishes at 560
    /// ms.
    /// </summary>
    public void PlayEntrance()
    {
        // Nothing happens with no bars or when the system setting turns animations off, so bars
        // stay at their current scale.
        if (_bars.Count == 0 || !UiSettings.AnimationsEnabled)
        {
            return;
        }

        var storyboard = new Storyboard();
        for (int index = 0; index < _bars.Count; index++)
        {
            var scale = _bars[index].Scale;
            scale.ScaleY = 0;
            var animation = new DoubleAnimation
            {
                From = 0,
                To = 1,
                Duration = TimeSpan.FromMilliseconds(320),
                BeginTime = TimeSpan.FromMilliseconds(40 * index),
                EasingFunction = new ExponentialEase { EasingMode = EasingMode.EaseOut, Exponent = 5 }
            };
            Storyboard.SetTarget(animation, scale);
            Storyboard.SetTargetProperty(animation, "ScaleY");
            storyboard.Children.Add(animation);
        }
        storyboard.Begin();
    }

    /// <summary>
    /// All six brush properties share this registration; any change restyles the whole chart
    /// without recomputing its layout.
    /// </summary>
    private static DependencyProperty RegisterBrush(string name) =>
        DependencyProperty.Register(name, typeof(Brush), typeof(WeeklyStackedChart),
            new PropertyMetadata(null, (d, _) => ((WeeklyStackedChart)d).ApplyBrushes()));

    private static void OnPointsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var chart = (WeeklyStackedChart)d;
        // While loaded, ObservePoints moves the subscription to the new list and then refreshes;
        // before loading only a redraw is done, and the Loaded handler subscribes later.
        if (chart.IsLoaded)
        {
            chart.ObservePoints(e.NewValue as IList<WeeklyBarPoint>);
        }
        else
        {
            chart.Refresh();
        }
    }

    /// <summary>
    /// Detaches from the old list before attaching to the new one, so a single list never gets two
    /// handlers. A null argument or a list without change notification just leaves nothing
    /// observed. It always ends with a redraw.
    /// </summary>
    private void ObservePoints(IList<WeeklyBarPoint>? points)
    {
        if (_observedPoints is not null)
        {
            _observedPoints.CollectionChanged -= Points_CollectionChanged;
        }
        _observedPoints = points as INotifyCollectionChanged;
        if (_observedPoints is not null)
        {
            _observedPoints.CollectionChanged += Points_CollectionChanged;
        }
        Refresh();
    }

    private void Points_CollectionChanged(object? sender, NotifyCollectionChangedEventArgs e) => Refresh();

    /// <summary>
    /// Builds the vertical scale from the larger of the average and the tallest day, so neither
    /// overflows the axis. For example, an average of 1.5 hours gives 90 minutes; if one day totals
    /// 200 minutes, 200 is passed to AxisMaxMinutes.
    /// </summary>
    private void Refresh()
    {
        var points = Points as IList<WeeklyBarPoint>;
        int count = points?.Count ?? 0;
        EnsureColumns(count);

        // Negative averages count as zero. The hours are converted to minutes, the unit the bar
        // totals and the axis are compared in.
        double average = Math.Max(0, AverageHours) * 60d;
        for (int index = 0; index < count; index++)
        {
            average = Math.Max(average, WeeklyChartScale.Split(
                points![index].ScreenTimeHours,
                points[index].GameTimeHours).Item1);
        }

        int axisMax = WeeklyChartScale.AxisMaxMinutes(average);
        var labels = WeeklyChartScale.AxisLabels(axisMax);
        // Assumes AxisLabels returns at least as many entries as the four fixed tick labels.
        for (int index = 0; index < _axisLabels.Length; index++)
        {
            _axisLabels[index].Text = labels[index];
        }

        for (int index = 0; index < count; index++)
        {
            UpdateBar(index, points![index], axisMax);
        }

        // The two star rows split the height in proportion to minutes. With axisMax 240 and an
        // average of 90 minutes, the rows get 150* and 90*, so the boundary sits 90/240 of the way
        // up. The layer is hidden when there are no days or the average is zero.
        double averageHeight = Math.Clamp(Math.Max(0, AverageHours) * 60d, 0, axisMax);
        if (averageHeight > 0 && count > 0)
        {
            AboveAverageRow.Height = new GridLength(axisMax - averageHeight, GridUnitType.Star);
            BelowAverageRow.Height = new GridLength(averageHeight, GridUnitType.Star);
            AverageLayer.Visibility = Visibility.Visible;
        }
        else
        {
            AverageLayer.Visibility = Visibility.Collapsed;
        }
    }

    /// <summary>
    /// Sizes one column with three star rows whose weights add up to axisMax, so the filled part
    /// equals total/axisMax of the height. For example, axisMax 240, total 90 and gaming 30 give
    /// rows of 150*, 60* and 30*.
    /// </summary>
    private void UpdateBar(int index, WeeklyBarPoint point, int axisMax)
    {
        var parts = _bars[index];
        var (total, gaming, other) = WeeklyChartScale.Split(point.ScreenTimeHours, point.GameTimeHours);
        // Totals above the axis are capped, and gaming is capped to the total, so no row weight
        // goes negative.
        total = Math.Min(total, axisMax);
        gaming = Math.Min(gaming, total);
        other = total - gaming;

        parts.EmptyRow.Height = new GridLength(axisMax - total, GridUnitType.Star);
        parts.OtherRow.Height = new GridLength(other, GridUnitType.Star);
        parts.GamingRow.Height = new GridLength(gaming, GridUnitType.Star);
        // The top of the bar gets the rounded corners: the other segment when it has minutes,
        // otherwise the gaming segment.
        parts.GamingSegment.CornerRadius = other > 0 ? default : TopRounded;

        // An empty TodayLabel never matches, so no column is highlighted; the match ignores case.
        bool isToday = !string.IsNullOrEmpty(TodayLabel)
            && string.Equals(point.DayLabel, TodayLabel, StringComparison.OrdinalIgnoreCase);
        // The ring is hidden on an empty day, because it would outline a bar with no height.
        parts.TodayRing.Visibility = isToday && total > 0 ? Visibility.Visible : Visibility.Collapsed;

        var dayLabel = _dayLabels[index];
        dayLabel.Text = isToday ? "Today" : point.DayLabel;
        dayLabel.FontWeight = isToday ? Microsoft.UI.Text.FontWeights.SemiBold : Microsoft.UI.Text.FontWeights.Normal;
        dayLabel.Foreground = isToday ? AccentBrush : LabelBrush;

        string toolTipText = $"{point.DayLabel}\nTotal {Format(total)}\nGaming {Format(gaming)}\nOther screen {Format(other)}";
        // The tooltip is only replaced when its text changes, so repeated refreshes with the same
        // data leave the existing tooltip alone.
        if (!string.Equals(parts.ToolTipText, toolTipText, StringComparison.Ordinal))
        {
            parts.ToolTipText = toolTipText;
            ToolTipService.SetToolTip(parts.Host, toolTipText);
        }
    }

    private static string Format(double minutes) =>
        ChildOverviewHeroFormatter.Compact(TimeSpan.FromMinutes(minutes));

    /// <summary>
    /// Columns are only rebuilt when the number of days changes; with the same count, the existing
    /// elements are reused and just resized.
    /// </summary>
    private void EnsureColumns(int count)
    {
        if (_bars.Count == count)
        {
            return;
        }

        BarColumns.Children.Clear();
        BarColumns.ColumnDefinitions.Clear();
        DayLabels.Children.Clear();
        DayLabels.ColumnDefinitions.Clear();
        _bars.Clear();
        _dayLabels.Clear();

        for (int index = 0; index < count; index++)
        {
            BarColumns.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            DayLabels.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            var parts = CreateBar();
            Grid.SetColumn(parts.Host, index);
            BarColumns.Children.Add(parts.Host);
            _bars.Add(parts);

            var day = new TextBlock
            {
                FontSize = 12,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Bottom
            };
            Grid.SetColumn(day, index);
            DayLabels.Children.Add(day);
            _dayLabels.Add(day);
        }

        // The newly created bars and day labels have no brushes yet, so they are styled here.
        ApplyBrushes();
    }

    /// <summary>
    /// Builds one column. Its rows from top to bottom are the empty space, the other segment and
    /// the gaming segment; the today ring spans both filled rows.
    /// </summary>
    private BarParts CreateBar()
    {
        var scale = new ScaleTransform();
        var host = new Grid
        {
            MaxWidth = MaxBarWidth,
            Background = new SolidColorBrush(Microsoft.UI.Colors.Transparent),
            RenderTransformOrigin = new Point(0.5, 1),
            RenderTransform = scale
        };

        var emptyRow = new RowDefinition { Height = new GridLength(1, GridUnitType.Star) };
        var otherRow = new RowDefinition { Height = new GridLength(0, GridUnitType.Star) };
        var gamingRow = new RowDefinition { Height = new GridLength(0, GridUnitType.Star) };
        host.RowDefinitions.Add(emptyRow);
        host.RowDefinitions.Add(otherRow);
        host.RowDefinitions.Add(gamingRow);

        var otherSegment = new Border { CornerRadius = TopRounded };
        Grid.SetRow(otherSegment, 1);
        var gamingSegment = new Border();
        Grid.SetRow(gamingSegment, 2);
        var todayRing = new Border { BorderThickness = new Thickness(2), CornerRadius = TopRounded, Visibility = Visibility.Collapsed };
        Grid.SetRow(todayRing, 1);
        Grid.SetRowSpan(todayRing, 2);

        host.Children.Add(otherSegment);
        host.Children.Add(gamingSegment);
        host.Children.Add(todayRing);
        return new BarParts(host, emptyRow, otherRow, gamingRow, otherSegment, gamingSegment, todayRing, scale);
    }

    /// <summary>
    /// Changes the width of the existing bars only; new bars read MaxBarWidth in CreateBar.
    /// </summary>
    private void ApplyBarWidth()
    {
        foreach (var parts in _bars)
        {
            parts.Host.MaxWidth = MaxBarWidth;
        }
    }

    private void ApplyBrushes()
    {
        GridLine0.Background = GridLineBrush;
        GridLine1.Background = GridLineBrush;
        GridLine2.Background = GridLineBrush;
        GridLine3.Background = GridLineBrush;
        Baseline.Background = BaselineBrush;
        AverageLine.Stroke = AccentBrush;
        AxisLabelZero.Foreground = LabelBrush;

        // Guards against a brush callback running before the constructor has assigned the array.
        foreach (var label in _axisLabels ?? Array.Empty<TextBlock>())
        {
            label.Foreground = LabelBrush;
        }

        foreach (var parts in _bars)
        {
            parts.OtherSegment.Background = OtherBrush;
            parts.GamingSegment.Background = GamingBrush;
            parts.TodayRing.BorderBrush = AccentBrush;
        }

        // Recomputes which day label is today, so a brush change keeps the highlight colour
        // without a full redraw.
        var points = Points as IList<WeeklyBarPoint>;
        for (int index = 0; index < _dayLabels.Count; index++)
        {
            bool isToday = points is not null && index < points.Count
                && string.Equals(points[index].DayLabel, TodayLabel, StringComparison.OrdinalIgnoreCase);
            _dayLabels[index].Foreground = isToday ? AccentBrush : LabelBrush;
        }
    }

    /// <summary>
    /// Keeps the elements of one column that later updates need, so they are not searched for in
    /// the visual tree. ToolTipText caches the last tooltip set on Host.
    /// </summary>
    private sealed class BarParts
    {
        public BarParts(Grid host, RowDefinition emptyRow, RowDefinition otherRow, RowDefinition gamingRow,
            Border otherSegment, Border gamingSegment, Border todayRing, ScaleTransform scale)
        {
            Host = host;
            EmptyRow = emptyRow;
            OtherRow = otherRow;
            GamingRow = gamingRow;
            OtherSegment = otherSegment;
            GamingSegment = gamingSegment;
            TodayRing = todayRing;
            Scale = scale;
        }

        public Grid Host { get; }
        public RowDefinition EmptyRow { get; }
        public RowDefinition OtherRow { get; }
        public RowDefinition GamingRow { get; }
        public Border OtherSegment { get; }
        public Border GamingSegment { get; }
        public Border TodayRing { get; }
        public ScaleTransform Scale { get; }
        public string? ToolTipText { get; set; }
    }
}
