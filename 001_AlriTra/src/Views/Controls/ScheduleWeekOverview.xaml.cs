/*
 * Draws a week of per-day timelines. Each ScheduleDayLane in Lanes becomes a grid row with a day
 * label, a 24-hour canvas track and a "playable" readout. If Lanes also raises collection changes,
 * the control listens to it while loaded. Lanes changes, collection changes, theme changes,
 * property changes and crossing the compact width all go through RequestRebuild, which merges
 * requests into one queued Rebuild. Rebuild recreates every row, and each canvas redraws its own
 * bars whenever its size changes, because bar positions depend on its actual width. When
 * IsInteractive is true, taps on bars raise BreakSelected or AllowedBandSelected.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using CommunityToolkit.WinUI.Controls;
using AlriTra.Core.Services.DTO.V2.Settings;
using AlriTra.Helpers;
using AlriTra.Models;
using Microsoft.UI;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Shapes;
using Orientation = Microsoft.UI.Xaml.Controls.Orientation;

namespace AlriTra.Views.Controls;

public sealed partial class ScheduleWeekOverview : UserControl
{
    /// <summary>
    /// Fixed widths of the day-name and readout columns in the wide layout; the compact layout uses
    /// auto widths instead.
    /// </summary>
    private const double DayGutter = 92;
    private const double ReadoutGutter = 104;
    /// <summary>
    /// Widths below this switch the header, the scale and every row to the stacked compact layout.
    /// </summary>
    private const double CompactBelowWidth = 520;
    private const double CompactHeaderRowSpacing = 8;
    private const double CompactLaneRowSpacing = 6;
    private const double ScaleHeight = 14;
    /// <summary>
    /// Sentinel for NowMinutes meaning no current-time marker; it is also the property's default.
    /// </summary>
    private const int NoNow = -1;

    /// <summary>
    /// The collection whose CollectionChanged currently points at this control, kept so the handler
    /// can be removed; null when nothing is subscribed.
    /// </summary>
    private INotifyCollectionChanged _subscribed;
    /// <summary>
    /// True while a rebuild is queued on the dispatcher, so further requests in the same turn are
    /// dropped.
    /// </summary>
    private bool _rebuildPending;
    /// <summary>
    /// Starts false, so the first size below 520 counts as a change and switches to compact.
    /// </summary>
    private bool _isCompact;

    /// <summary>
    /// Subscription follows Loaded and Unloaded: the handler is removed when the control leaves the
    /// tree and added again when it returns, and Loaded always rebuilds with the current lanes.
    /// </summary>
    public ScheduleWeekOverview()
    {
        InitializeComponent();
        SizeChanged += OnSizeChanged;
        Loaded += (_, _) =>
        {
            Subscribe();
            Rebuild();
        };
        Unloaded += (_, _) => Unsubscribe();
        ActualThemeChanged += (_, _) => RequestRebuild();
    }

    public static readonly DependencyProperty LanesProperty =
        DependencyProperty.Register(nameof(Lanes), typeof(object), typeof(ScheduleWeekOverview),
            new PropertyMetadata(null, OnLanesChanged));

    public static readonly DependencyProperty ChildNameProperty =
        DependencyProperty.Register(nameof(ChildName), typeof(string), typeof(ScheduleWeekOverview),
            new PropertyMetadata(string.Empty, OnChildNameChanged));

    public static readonly DependencyProperty NowMinutesProperty =
        DependencyProperty.Register(nameof(NowMinutes), typeof(int), typeof(ScheduleWeekOverview),
            new PropertyMetadata(NoNow, (d, _) => ((ScheduleWeekOverview)d).RequestRebuild()));

    /// <summary>
    /// Title shares the ChildName callback, so a change to it only refreshes the header text and
    /// leaves the rows alone.
    /// </summary>
    public static readonly DependencyProperty TitleProperty =
        DependencyProperty.Register(nameof(Title), typeof(string), typeof(ScheduleWeekOverview),
            new PropertyMetadata(string.Empty, OnChildNameChanged));

    public static readonly DependencyProperty IsInteractiveProperty =
        DependencyProperty.Register(nameof(IsInteractive), typeof(bool), typeof(ScheduleWeekOverview),
            new PropertyMetadata(true, (d, _) => ((ScheduleWeekOverview)d).RequestRebuild()));

    public event EventHandler<HouseRuleDTO> BreakSelected;

    public event EventHandler AllowedBandSelected;

    public object Lanes
    {
        get => GetValue(LanesProperty);
        set => SetValue(LanesProperty, value);
    }

    public string ChildName
    {
        get => (string)GetValue(ChildNameProperty);
        set => SetValue(ChildNameProperty, value);
    }

    public int NowMinutes
    {
        get => (int)GetValue(NowMinutesProperty);
        set => SetValue(NowMinutesProperty, value);
    }

    /// <summary>
    /// Unsubscribe runs first on purpose. Subscribe returns early when the new value cannot raise
    /// collection changes, so without it the old collection would keep its handler.
    /// </summary>
    private static void OnLanesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var overview = (ScheduleWeekOverview)d;
        overview.Unsubscribe();
        overview.Subscribe();
        overview.RequestRebuild();
    }

    public string Title
    {
        get => (string)GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    public bool IsInteractive
    {
        get => (bool)GetValue(IsInteractiveProperty);
        set => SetValue(IsInteractiveProperty, value);
    }

    private static void OnChildNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) =>
        ((ScheduleWeekOverview)d).UpdateTitle();

    /// <summary>
    /// A non-blank Title wins. Otherwise a blank ChildName gives "This week", and a ChildName "X"
    /// gives "X's week". IsInteractive has no callback of its own that updates this text; it
    /// reaches here through RequestRebuild and then Rebuild.
    /// </summary>
    private void UpdateTitle()
    {
        TitleText.Text = !string.IsNullOrWhiteSpace(Title)
            ? Title
            : string.IsNullOrWhiteSpace(ChildName) ? "This week" : $"{ChildName}'s week";
        HelperText.Text = IsInteractive
            ? "Allowed hours with every scheduled break on top. Click a break to edit it."
            : "When you are allowed to play, with every break your parent scheduled on top.";
    }

    /// <summary>
    /// Anything that is not an IEnumerable of ScheduleDayLane, including null, gives an empty list,
    /// and the control then shows no rows. The list is a fresh snapshot each time it is read.
    /// </summary>
    private System.Collections.Generic.IReadOnlyList<ScheduleDayLane> LaneItems =>
        (Lanes as System.Collections.Generic.IEnumerable<ScheduleDayLane>)?.ToList()
        ?? new System.Collections.Generic.List<ScheduleDayLane>();

    private void Subscribe()
    {
        // Returning when the same collection is already subscribed keeps a second handler from
        // being attached.
        if (Lanes is not INotifyCollectionChanged collection || ReferenceEquals(collection, _subscribed))
        {
            return;
        }
        Unsubscribe();
        collection.CollectionChanged += OnLanesCollectionChanged;
        _subscribed = collection;
    }

    private void Unsubscribe()
    {
        if (_subscribed is null)
        {
            return;
        }
        _subscribed.CollectionChanged -= OnLanesCollectionChanged;
        _subscribed = null;
    }

    private void OnLanesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) => RequestRebuild();

    /// <summary>
    /// Several triggers in one dispatcher turn, such as a Lanes change followed by a theme change,
    /// produce a single Rebuild.
    /// </summary>
    private void RequestRebuild()
    {
        if (_rebuildPending)
        {
            return;
        }

        _rebuildPending = true;
        // If the work cannot be queued, the flag is cleared and the rebuild runs at once, so a
        // later request is not blocked forever.
        if (!DispatcherQueue.TryEnqueue(() =>
        {
            _rebuildPending = false;
            Rebuild();
        }))
        {
            _rebuildPending = false;
            Rebuild();
        }
    }

    /// <summary>
    /// Only crossing the threshold matters. Going from 600 to 500 switches to compact, while going
    /// from 500 to 480 does nothing here. Other width changes reach each canvas through its own
    /// SizeChanged.
    /// </summary>
    private void OnSizeChanged(object sender, SizeChangedEventArgs e)
    {
        var compact = e.NewSize.Width < CompactBelowWidth;
        if (compact == _isCompact)
        {
            return;
        }
        _isCompact = compact;
        ApplyHeaderLayout();
        RequestRebuild();
    }

    private void ApplyHeaderLayout()
    {
        // In compact mode the legend moves under the title, and the shared scale is hidden because
        // the first lane row draws its own tick row.
        HeaderGrid.RowSpacing = _isCompact ? CompactHeaderRowSpacing : 0;
        Grid.SetRow(Legend, _isCompact ? 1 : 0);
        Grid.SetColumn(Legend, _isCompact ? 0 : 1);
        ScaleGrid.Visibility = _isCompact ? Visibility.Collapsed : Visibility.Visible;
    }

    private void Rebuild()
    {
        // Returns without doing anything when the named LaneHost element is not available.
        if (LaneHost is null)
        {
            return;
        }

        UpdateTitle();
        FillScale(ScaleHost);
        LaneHost.Children.Clear();
        var first = true;
        foreach (var lane in LaneItems)
        {
            // In compact mode only the first row gets its own hour scale.
            LaneHost.Children.Add(BuildLaneRow(lane, _isCompact && first));
            first = false;
        }
    }

    private void FillScale(Grid host)
    {
        host.Children.Clear();
        // The handler is removed before it is added, so refilling the same grid on every rebuild
        // never stacks duplicate handlers.
        host.SizeChanged -= OnScaleSizeChanged;
        host.SizeChanged += OnScaleSizeChanged;

        // Adds nine labels (00, 03 … 24). Each Tag stores the label's fraction of the day, for
        // example hour 9 gives 0.375.
        for (var hour = 0; hour <= 24; hour += 3)
        {
            host.Children.Add(new TextBlock
            {
                Text = $"{hour:D2}",
                FontSize = 10,
                FontFamily = new FontFamily("Segoe UI"),
                Foreground = Brush("AppTextMutedBrush"),
                HorizontalAlignment = HorizontalAlignment.Left,
                Tag = hour / 24.0
            });
        }
        LayoutScale(host);
    }

    private void OnScaleSizeChanged(object sender, SizeChangedEventArgs e) => LayoutScale((Grid)sender);

    /// <summary>
    /// Centres each label on its fraction of the width and clamps it inside the grid. At a width of
    /// 400 and a label width of 14, hour 12 gets a left margin of 193. Hour 0 would be at -7 and is
    /// clamped to 0, and hour 24 would be at 393 and is clamped to 386.
    /// </summary>
    private static void LayoutScale(Grid host)
    {
        var width = host.ActualWidth;
        // Before the first layout the width is 0, so nothing is placed; OnScaleSizeChanged calls
        // back in once a real width exists.
        if (width <= 0)
        {
            return;
        }
        foreach (var label in host.Children.OfType<TextBlock>())
        {
            var fraction = (double)(label.Tag ?? 0.0);
            // The margin is reset before Measure so that DesiredSize reflects only the text's
            // natural width.
            label.Margin = new Thickness(0);
            label.Measure(new Windows.Foundation.Size(double.PositiveInfinity, double.PositiveInfinity));
            var left = width * fraction - label.DesiredSize.Width / 2.0;
            label.Margin = new Thickness(Math.Clamp(left, 0, Math.Max(0, width - label.DesiredSize.Width)), 0, 0, 0);
        }
    }

    /// <summary>
    /// The wide layout uses one row with three columns: 92, star and 104. The compact layout uses
    /// auto-width columns and puts the day and readout in row 0, the optional tick row in row 1,
    /// and the timeline in the last row spanning all columns.
    /// </summary>
    private Grid BuildLaneRow(ScheduleDayLane lane, bool showScale)
    {
        var grid = new Grid { ColumnSpacing = 0, RowSpacing = _isCompact ? CompactLaneRowSpacing : 0 };
        grid.ColumnDefinitions.Add(new ColumnDefinition
        {
            Width = _isCompact ? GridLength.Auto : new GridLength(DayGutter)
        });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        grid.ColumnDefinitions.Add(new ColumnDefinition
        {
            Width = _isCompact ? GridLength.Auto : new GridLength(ReadoutGutter)
        });

        // Wide gives row 0. Compact gives row 2 with the scale or row 1 without it. The loop then
        // adds timelineRow + 1 auto-height rows.
        var timelineRow = _isCompact ? (showScale ? 2 : 1) : 0;
        for (var row = 0; row <= timelineRow; row++)
        {
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        }

        if (showScale)
        {
            var tickRow = new Grid { Height = ScaleHeight };
            Grid.SetRow(tickRow, 1);
            Grid.SetColumnSpan(tickRow, grid.ColumnDefinitions.Count);
            grid.Children.Add(tickRow);
            FillScale(tickRow);
        }

        var day = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 7, VerticalAlignment = VerticalAlignment.Center };
        day.Children.Add(new Ellipse
        {
            Width = 6,
            Height = 6,
            Fill = lane.IsToday ? Brush("AllowedHoursTodayBrush") : new SolidColorBrush(Colors.Transparent),
            VerticalAlignment = VerticalAlignment.Center
        });
        day.Children.Add(new TextBlock
        {
            Text = lane.DayName,
            FontSize = 13,
            FontWeight = FontWeights.SemiBold,
            FontFamily = new FontFamily("Segoe UI"),
            VerticalAlignment = VerticalAlignment.Center
        });
        Grid.SetColumn(day, 0);
        grid.Children.Add(day);

        // The lane is stored in Tag so LayoutLane can redraw from the canvas alone. Every resize
        // redraws the bars at the new width.
        var canvas = new Canvas
        {
            Height = 24,
            Background = new SolidColorBrush(Colors.Transparent),
            Tag = lane
        };
        canvas.SizeChanged += (s, _) => LayoutLane((Canvas)s);
        var lanePanel = new Border
        {
            Background = Brush("AllowedHoursDayBackgroundBrush"),
            BorderBrush = Brush("AllowedHoursLaneBorderBrush"),
            BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(6),
            Height = 26,
            Child = canvas
        };
        Grid.SetRow(lanePanel, timelineRow);
        Grid.SetColumn(lanePanel, _isCompact ? 0 : 1);
        Grid.SetColumnSpan(lanePanel, _isCompact ? grid.ColumnDefinitions.Count : 1);
        grid.Children.Add(lanePanel);

        var readout = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 4,
            HorizontalAlignment = HorizontalAlignment.Right,
            VerticalAlignment = VerticalAlignment.Center
        };
        readout.Children.Add(new TextBlock
        {
            Text = lane.PlayableText,
            FontSize = 12,
            FontWeight = FontWeights.SemiBold,
            FontFamily = new FontFamily("Segoe UI"),
            Foreground = lane.IsReduced ? Brush("AllowedHoursWarningForegroundBrush") : Brush("AppAccentPrimaryBrush"),
            VerticalAlignment = VerticalAlignment.Center
        });
        readout.Children.Add(new TextBlock
        {
            Text = "playable",
            FontSize = 11,
            FontFamily = new FontFamily("Segoe UI"),
            Foreground = Brush("AppTextMutedBrush"),
            VerticalAlignment = VerticalAlignment.Center
        });
        Grid.SetColumn(readout, 2);
        grid.Children.Add(readout);

        // A canvas that has not been laid out yet has an ActualWidth of 0, so this call clears the
        // canvas and returns. The bars appear on its first SizeChanged.
        LayoutLane(canvas);
        return grid;
    }

    /// <summary>
    /// Later children paint over earlier ones, so allowed bands sit under break bars, overlap
    /// outlines sit on top of both, and the now marker is drawn last. The canvas is cleared first
    /// so repeated resizes do not pile up copies.
    /// </summary>
    private void LayoutLane(Canvas canvas)
    {
        if (canvas.Tag is not ScheduleDayLane lane)
        {
            return;
        }

        canvas.Children.Clear();
        var width = canvas.ActualWidth;
        if (width <= 0)
        {
            return;
        }

        var trackHeight = canvas.Height;
        var barTop = 4.0;
        var barHeight = TimelineGeometry.BarHeight(trackHeight);

        foreach (var (start, end) in lane.AllowedSegments)
        {
            var band = new Border
            {
                Background = Brush("AllowedHoursScreenWindowBrush"),
                CornerRadius = new CornerRadius(5),
                Height = barHeight
            };
            Canvas.SetTop(band, barTop);
            TimelineGeometry.Place(band, start, end, width);
            ToolTipService.SetToolTip(band, "Allowed " + AllowedHourWindow.Format(start) + " – " + AllowedHourWindow.Format(end));
            if (IsInteractive)
            {
                // Tap handlers are attached only when IsInteractive is true. Changing that
                // property rebuilds the rows, so stale handlers never survive.
                band.Tapped += OnAllowedBandTapped;
            }
            canvas.Children.Add(band);
        }

        foreach (var barItem in lane.BreakBars)
        {
            var bar = new Border
            {
                Background = Brush("ScheduleBreakBarBrush"),
                CornerRadius = new CornerRadius(5),
                Height = barHeight,
                Tag = barItem.Rule
            };
            Canvas.SetTop(bar, barTop);
            TimelineGeometry.Place(bar, barItem.StartMinutes, barItem.EndMinutes, width);
            ToolTipService.SetToolTip(bar, barItem.Tooltip);
            if (IsInteractive)
            {
                bar.Tapped += OnBreakBarTapped;
            }
            canvas.Children.Add(bar);
        }

        foreach (var (start, end) in lane.OverlapSegments)
        {
            // The outline is inset by 2 at the top and 4 in height (never below 2) so it stays
            // inside the bar. It is not hit-testable, so taps fall through to the bar underneath.
            var hatch = new Border
            {
                BorderBrush = Brush("ScheduleOverlapBrush"),
                BorderThickness = new Thickness(2),
                CornerRadius = new CornerRadius(3),
                Height = Math.Max(2, barHeight - 4),
                IsHitTestVisible = false
            };
            Canvas.SetTop(hatch, barTop + 2);
            TimelineGeometry.Place(hatch, start, end, width);
            canvas.Children.Add(hatch);
        }

        var now = NowMinutes;
        // The marker appears only on today's lane, and only when a current time has been set.
        if (!lane.IsToday || now == NoNow)
        {
            return;
        }

        var marker = new Rectangle { Width = 2, Height = trackHeight, Fill = Brush("AllowedHoursNowBrush"), IsHitTestVisible = false };
        Canvas.SetLeft(marker, TimelineGeometry.XForMinutes(now, width));
        canvas.Children.Add(marker);
    }

    /// <summary>
    /// Resolves a theme brush for this control. This is why ActualThemeChanged forces a rebuild:
    /// brushes already handed out would keep the old theme.
    /// </summary>
    private Brush Brush(string key) => ThemeResourceHelper.GetBrush(key, this);

    /// <summary>
    /// Handled stops the tap from also reaching parent elements.
    /// </summary>
    private void OnBreakBarTapped(object sender, TappedRoutedEventArgs e)
    {
        if (sender is not Border { Tag: HouseRuleDTO rule })
        {
            return;
        }
        BreakSelected?.Invoke(this, rule);
        e.Handled = true;
    }

    private void OnAllowedBandTapped(object sender, TappedRoutedEventArgs e)
    {
        AllowedBandSelected?.Invoke(this, EventArgs.Empty);
        e.Handled = true;
    }
}
