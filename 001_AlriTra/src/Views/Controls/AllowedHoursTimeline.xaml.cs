using System.Collections.Specialized;
using AlriTra.Models;
using Microsoft.UI;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Input;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Shapes;

namespace AlriTra.Views.Controls;

/// <summary>
/// A 24 hour timeline of every day of the week on one screen.
///
/// Each day is one row with a screen time lane above a gaming lane. Dragging
/// across an empty stretch of a lane adds a window, dragging a window's edges or
/// middle changes it, and clicking a window opens a small editor for it. Nothing
/// here knows about the database or the sync service; it only reads and writes
/// the <see cref="DayScheduleItem"/> copies it is handed.
/// </summary>
public sealed partial class AllowedHoursTimeline : UserControl
{
    private const double LaneHeight = 26;
    private const double BarInset = 4;
    private const double MinimumLabelWidth = 56;
    private const int GridDivisions = 8;
    private const double MinimumTickSpacing = 44;
    private const double TickLabelOverhang = 30;
    private const double DragThreshold = 4;
    private const double ResizeHandleWidth = 8;
    private const int MinutesPerDay = 1440;
    private const int LastMinuteOfDay = MinutesPerDay - 1;
    private const int MinimumWindowMinutes = 30;

    /// <summary>
    /// The lane's day and whether it is the gaming lane, kept in the Canvas's Tag.
    /// </summary>
    private sealed record LaneContext(DayScheduleItem Day, bool IsGame);

    private enum DragMode
    {
        Create,
        Move,
        ResizeStart,
        ResizeEnd,
    }

    /// <summary>
    /// One pointer gesture on a lane. Created on press, moved on drag, and
    /// committed on release or when the pointer capture is lost.
    /// </summary>
    private sealed record DragState(
        Canvas Lane,
        LaneContext Context,
        DragMode Mode,
        int OriginMinutes,
        double OriginX,
        Border Visual,
        AllowedHourWindow? Window,
        int InitialStart,
        int InitialEnd,
        int LowerBound,
        int UpperBound)
    {
        /// <summary>
        /// These are used only in Create mode: the drawn range, with From never after To.
        /// </summary>
        public int FromMinutes { get; set; } = OriginMinutes;
        public int ToMinutes { get; set; } = OriginMinutes;

        // The edited window's own extent while the gesture is in progress. Kept
        // apart from the model until release so the bar can follow the pointer.
        public int Start { get; set; } = InitialStart;
        public int End { get; set; } = InitialEnd;

        // Below the drag threshold this is a click, which edits the window rather
        // than moving it.
        public bool Moved { get; set; }
    }

    private INotifyCollectionChanged? _subscribedSource;
    private readonly List<DayScheduleItem> _subscribedDays = [];
    private bool _rebuildPending;
    private DragState? _drag;

    public AllowedHoursTimeline()
    {
        InitializeComponent();

        Loaded += OnLoaded;
        Unloaded += OnUnloaded;
    }

    /// <summary>
    /// The week to show, as a list or sequence of <see cref="DayScheduleItem"/>.
    /// </summary>
    public static readonly DependencyProperty DaysProperty = DependencyProperty.Register(
        nameof(Days),
        typeof(object),
        typeof(AllowedHoursTimeline),
        new PropertyMetadata(null, OnDaysChanged));

    public object? Days
    {
        get => GetValue(DaysProperty);
        set => SetValue(DaysProperty, value);
    }

    /// <summary>
    /// Whether the lanes can be edited. A read-only timeline shows the same
    /// picture without the hint, tooltips or pointer editing.
    /// </summary>
    public static readonly DependencyProperty IsEditableProperty = DependencyProperty.Register(
        nameof(IsEditable),
        typeof(bool),
        typeof(AllowedHoursTimeline),
        new PropertyMetadata(true, OnVisualPropertyChanged));

    public bool IsEditable
    {
        get => (bool)GetValue(IsEditableProperty);
        set => SetValue(IsEditableProperty, value);
    }

    /// <summary>
    /// How many windows a lane may hold per day. The note under each row says how
    /// many the plan allows once a lane reaches it.
    /// </summary>
    public static readonly DependencyProperty WindowCapProperty = DependencyProperty.Register(
        nameof(WindowCap),
        typeof(int),
        typeof(AllowedHoursTimeline),
        new PropertyMetadata(1, OnVisualPropertyChanged));

    public int WindowCap
    {
        get => (int)GetValue(WindowCapProperty);
        set => SetValue(WindowCapProperty, value);
    }

    /// <summary>
    /// Marks the current day row. Left unset it falls back to the machine's own
    /// day.
    /// </summary>
    public static readonly DependencyProperty TodayProperty = DependencyProperty.Register(
        nameof(Today),
        typeof(object),
        typeof(AllowedHoursTimeline),
        new PropertyMetadata(null, OnVisualPropertyChanged));

    public DayOfWeek? Today
    {
        // The value is stored as object, so a value that is not a DayOfWeek is read as null, which
        // means the machine's own day.
        get => GetValue(TodayProperty) as DayOfWeek?;
        set => SetValue(TodayProperty, value);
    }

    /// <summary>Raised after a drag or the editor changes a window, so the caller can persist the week.</summary>
    public event EventHandler? WindowsChanged;

    private static void OnDaysChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var timeline = (AllowedHoursTimeline)d;
        timeline.Unsubscribe();
        timeline.Subscribe();
        // Subscribe only attaches to days not yet in _subscribedDays. Unsubscribing first drops
        // the days of the old week, so they no longer trigger rebuilds.
        timeline.RequestRebuild();
    }

    private static void OnVisualPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((AllowedHoursTimeline)d).RequestRebuild();
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        Subscribe();
        Rebuild();
    }

    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
        Unsubscribe();
    }

    /// <summary>
    /// A sequence that is not a list is copied on every read, so every access sees a fresh list.
    /// </summary>
    private IReadOnlyList<DayScheduleItem> DayItems =>
        Days as IReadOnlyList<DayScheduleItem>
        ?? (IReadOnlyList<DayScheduleItem>?)(Days as IEnumerable<DayScheduleItem>)?.ToList()
        ?? Array.Empty<DayScheduleItem>();

    private void Subscribe()
    {
        if (Days is INotifyCollectionChanged changed && !ReferenceEquals(changed, _subscribedSource))
        {
            if (_subscribedSource is not null)
            {
                _subscribedSource.CollectionChanged -= OnDayCollectionChanged;
            }

            changed.CollectionChanged += OnDayCollectionChanged;
            _subscribedSource = changed;
        }

        SubscribeDayWindows();
    }

    private void SubscribeDayWindows()
    {
        // Only attach to days not already attached to, so no handler runs twice.
        foreach (var day in DayItems)
        {
            if (_subscribedDays.Contains(day))
            {
                continue;
            }

            day.ScreenWindows.CollectionChanged += OnWindowCollectionChanged;
            day.GameWindows.CollectionChanged += OnWindowCollectionChanged;
            _subscribedDays.Add(day);
        }
    }

    private void Unsubscribe()
    {
        if (_subscribedSource is not null)
        {
            _subscribedSource.CollectionChanged -= OnDayCollectionChanged;
            _subscribedSource = null;
        }

        UnsubscribeDayWindows();
    }

    private void UnsubscribeDayWindows()
    {
        foreach (var day in _subscribedDays)
        {
            day.ScreenWindows.CollectionChanged -= OnWindowCollectionChanged;
            day.GameWindows.CollectionChanged -= OnWindowCollectionChanged;
        }

        _subscribedDays.Clear();
    }

    private void OnDayCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // The day list changed, so every per-day handler is detached and then attached again to
        // the current days, which covers both removed and added days.
        UnsubscribeDayWindows();
        SubscribeDayWindows();
        RequestRebuild();
    }

    private void OnWindowCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        RequestRebuild();
    }

    /// <summary>
    /// Several changes often land together, so the rows are rebuilt once on the
    /// dispatcher rather than on every add or remove.
    /// </summary>
    private void RequestRebuild()
    {
        // Only one rebuild is queued at a time. Further requests before it runs are folded into
        // it.
        if (_rebuildPending)
        {
            return;
        }

        _rebuildPending = true;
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

    private void Rebuild()
    {
        // Rebuild can be called from the Days property callback before the view is built.
        if (DaysHost is null)
        {
            return;
        }

        DaysHost.Children.Clear();
        HintBorder.Visibility = IsEditable ? Visibility.Visible : Visibility.Collapsed;

        BuildTicks();

        // The machine's own day by default.
        var todayName = (Today ?? DateTime.Now.DayOfWeek).ToString();

        foreach (var day in DayItems)
        {
            DaysHost.Children.Add(
                BuildDay(day, day.DayName.Equals(todayName, StringComparison.OrdinalIgnoreCase)));
        }
    }

    /// <summary>
    /// One shared hour axis above all the rows, so the eye can tell which windows
    /// line up across the week. Column spans keep the labels centred on their own
    /// hour line.
    /// </summary>
    private void BuildTicks()
    {
        TickHost.Children.Clear();
        TickHost.ColumnDefinitions.Clear();

        for (var i = 0; i < GridDivisions; i++)
        {
            TickHost.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        }

        for (var division = 0; division <= GridDivisions; division++)
        {
            // Each of the 8 divisions covers 3 hours, so the labels run 00:00, 03:00 … 24:00.
            var hours = division * 24 / GridDivisions;
            var tick = new TextBlock
            {
                Text = $"{hours:D2}:00",
                FontSize = 10,
                FontFamily = new FontFamily("Segoe UI"),
                Foreground = (Brush)Application.Current.Resources["AppTextMutedBrush"],
                HorizontalAlignment = division switch
                {
                    GridDivisions => HorizontalAlignment.Right,
                    0 => HorizontalAlignment.Left,
                    _ => HorizontalAlignment.Center,
                },
                Margin = division switch
                {
                    GridDivisions => new Thickness(-TickLabelOverhang, 0, 0, 0),
                    0 => new Thickness(0, 0, -TickLabelOverhang, 0),
                    _ => new Thickness(-TickLabelOverhang, 0, -TickLabelOverhang, 0),
                },
            };

            // Inner labels span the two columns either side of their hour line.
            // Midnight keeps the first column to itself and 24:00 the last.
            Grid.SetColumn(tick, Math.Clamp(division - 1, 0, GridDivisions - 1));
            Grid.SetColumnSpan(tick, division is 0 or GridDivisions ? 1 : 2);
            TickHost.Children.Add(tick);
        }

        TickHost.SizeChanged -= OnTickHostSizeChanged;
        TickHost.SizeChanged += OnTickHostSizeChanged;
        ThinTicks();
    }

    /// <summary>
    /// Thinning straight away can see a width of zero, so it is checked again
    /// once the axis's width is known.
    /// </summary>
    private void OnTickHostSizeChanged(object sender, SizeChangedEventArgs e)
    {
        ThinTicks();
    }

    /// <summary>
    /// Keeps at least <see cref="MinimumTickSpacing"/> between the hour labels by
    /// showing only every second, fourth or eighth label when the axis is narrow.
    /// </summary>
    private void ThinTicks()
    {
        var divisionWidth = TickHost.ActualWidth / GridDivisions;
        var step = 1;
        // The step doubles until labels sit at least 44 px apart, up to every eighth label. For
        // example, a 240 px axis gives 30 px per division, so every second label is shown.
        while (step < GridDivisions && divisionWidth * step < MinimumTickSpacing)
        {
            step *= 2;
        }

        for (var i = 0; i < TickHost.Children.Count; i++)
        {
            // Children were added in division order, so a child's index is its division.
            TickHost.Children[i].Visibility = i % step == 0 ? Visibility.Visible : Visibility.Collapsed;
        }
    }

    private Border BuildDay(DayScheduleItem day, bool isToday)
    {
        var row = new Border
        {
            Background = (Brush)Application.Current.Resources["AllowedHoursDayBackgroundBrush"],
            BorderBrush = isToday
                ? (Brush)Application.Current.Resources["AllowedHoursTodayBrush"]
                : (Brush)Application.Current.Resources["AllowedHoursDayBorderBrush"],
            BorderThickness = new Thickness(isToday ? 2 : 1),
            CornerRadius = new CornerRadius(10),
            Padding = new Thickness(10, 9, 10, 9),
        };

        var layout = new Grid();
        layout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(90) });
        layout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        layout.ColumnSpacing = 10;

        // The day's name column, with the badge for today's row.
        var nameColumn = new StackPanel
        {
            Spacing = 3,
            VerticalAlignment = VerticalAlignment.Top,
        };
        nameColumn.Children.Add(new TextBlock
        {
            Text = day.DayName,
            FontSize = 13,
            FontWeight = FontWeights.Bold,
            FontFamily = new FontFamily("Segoe UI"),
            Foreground = (Brush)Application.Current.Resources["TextFillColorPrimaryBrush"],
        });

        if (isToday)
        {
            nameColumn.Children.Add(new Border
            {
                Background = (Brush)Application.Current.Resources["AllowedHoursTodayBrush"],
                CornerRadius = new CornerRadius(999),
                Padding = new Thickness(7, 1, 7, 1),
                HorizontalAlignment = HorizontalAlignment.Left,
                Child = new TextBlock
                {
                    Text = "TODAY",
                    FontSize = 9,
                    FontWeight = FontWeights.Bold,
                    FontFamily = new FontFamily("Segoe UI"),
                    Foreground = new SolidColorBrush(Colors.White),
                },
            });
        }

        Grid.SetColumn(nameColumn, 0);
        layout.Children.Add(nameColumn);

        // Both lanes, one above the other, each with its own label.
        var lanes = new StackPanel { Spacing = 6 };
        lanes.Children.Add(BuildRail(day, isGame: false, isToday));
        lanes.Children.Add(BuildRail(day, isGame: true, isToday));
        Grid.SetColumn(lanes, 1);
        layout.Children.Add(lanes);

        var notes = BuildNotes(day);
        if (notes is not null)
        {
            Grid.SetRow(notes, 1);
            Grid.SetColumnSpan(notes, 2);
            layout.Children.Add(notes);
        }

        row.Child = layout;
        return row;
    }

    /// <summary>
    /// One lane: its label, and the strip the windows are drawn on. The lane is a
    /// column cell rather than a child sized by its own width, so it receives
    /// pointer input at its full cell width without any extra wiring.
    /// </summary>
    private Grid BuildRail(DayScheduleItem day, bool isGame, bool isToday)
    {
        var rail = new Grid { ColumnSpacing = 10, VerticalAlignment = VerticalAlignment.Center };
        rail.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(76) });
        rail.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

        var brush = WindowBrush(isGame);

        var label = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 6, VerticalAlignment = VerticalAlignment.Center };
        label.Children.Add(new Rectangle
        {
            Width = 9,
            Height = 9,
            RadiusX = 2,
            RadiusY = 2,
            Fill = brush,
            VerticalAlignment = VerticalAlignment.Center,
        });
        label.Children.Add(new TextBlock
        {
            Text = isGame ? "Gaming" : "Screen",
            FontSize = 12,
            FontWeight = FontWeights.Bold,
            FontFamily = new FontFamily("Segoe UI"),
            Foreground = brush,
            VerticalAlignment = VerticalAlignment.Center,
        });
        Grid.SetColumn(label, 0);
        rail.Children.Add(label);

        var laneBorder = new Border
        {
            Background = (Brush)Application.Current.Resources["AllowedHoursLaneBrush"],
            BorderBrush = (Brush)Application.Current.Resources["AllowedHoursLaneBorderBrush"],
            BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(6),
            Height = LaneHeight,
        };

        var lane = new Canvas
        {
            Background = new SolidColorBrush(Colors.Transparent),
            Height = LaneHeight - laneBorder.BorderThickness.Top - laneBorder.BorderThickness.Bottom,
            Tag = new LaneContext(day, isGame),
        };

        if (IsEditable)
        {
            lane.PointerPressed += OnLanePointerPressed;
            lane.PointerMoved += OnLanePointerMoved;
            lane.PointerReleased += OnLanePointerReleased;
            lane.PointerCaptureLost += OnLanePointerCaptureLost;
            lane.PointerExited += OnLanePointerExited;
            ToolTipService.SetToolTip(lane, "Drag a window's edge to change it, its middle to move it, or an empty stretch to add one");
        }

        // Bars are placed from ActualWidth, which is zero until layout, so each lane lays itself
        // out again whenever it is resized.
        lane.SizeChanged += (_, _) => LayoutLane(lane, isToday);

        laneBorder.Child = lane;
        Grid.SetColumn(laneBorder, 1);
        rail.Children.Add(laneBorder);

        LayoutLane(lane, isToday);
        return rail;
    }

    /// <summary>
    /// Places the bars for one lane. A window from the previous day that runs past
    /// midnight draws a fainter continuation bar at the start of this lane.
    /// </summary>
    private void LayoutLane(Canvas lane, bool isToday)
    {
        if (lane.Tag is not LaneContext context)
        {
            return;
        }

        lane.Children.Clear();

        var laneWidth = lane.ActualWidth;
        if (laneWidth <= 0)
        {
            return;
        }

        var laneHeight = lane.Height;

        // A faint line under each inner hour label of the shared axis.
        var gridBrush = (Brush)Application.Current.Resources["AllowedHoursGridLineBrush"];
        for (var division = 1; division < GridDivisions; division++)
        {
            var majorTick = new Rectangle
            {
                Width = 1,
                Height = laneHeight,
                Fill = gridBrush,
                IsHitTestVisible = false,
            };
            Canvas.SetLeft(majorTick, laneWidth * division / GridDivisions);
            lane.Children.Add(majorTick);
        }

        var previousDay = PreviousDay(context.Day);
        if (previousDay is not null)
        {
            // Only the spill-over of windows whose end lies after midnight is drawn. An end of 0
            // would add nothing.
            foreach (var window in previousDay.WindowsFor(context.IsGame).Where(w => w.CrossesMidnight && w.EndMinutes > 0))
            {
                var bar = BuildBar(context.IsGame, "→ " + window.EndText, isContinuation: true);
                PositionBar(bar, 0, window.EndMinutes, laneWidth);
                lane.Children.Add(bar);
            }
        }

        var windows = context.Day.WindowsFor(context.IsGame);
        for (var i = 0; i < windows.Count; i++)
        {
            var window = windows[i];
            var bar = BuildBar(context.IsGame, window.Label, isContinuation: false);
            // The tag pairs the lane with the window's list index. LaneBarFor and OnWindowTapped
            // rely on it, so it stays valid only until the list is reordered and rebuilt.
            bar.Tag = (context, i);
            if (IsEditable)
            {
                ToolTipService.SetToolTip(bar, "Drag an edge to change the time, the middle to move it, or click to edit");
            }

            // A crossing window is drawn to the right edge, and its rest appears as the next day's
            // continuation bar.
            var barEnd = window.CrossesMidnight ? MinutesPerDay : window.EndMinutes;
            if (window.CrossesMidnight)
            {
                bar.CornerRadius = new CornerRadius(5, 0, 0, 5);
            }

            PositionBar(bar, window.StartMinutes, barEnd, laneWidth);
            lane.Children.Add(bar);
        }

        if (isToday)
        {
            var now = DateTime.Now.TimeOfDay.TotalMinutes;
            var nowLine = new Rectangle
            {
                Width = 2,
                Height = laneHeight,
                Fill = (Brush)Application.Current.Resources["AllowedHoursNowBrush"],
                IsHitTestVisible = false,
            };
            Canvas.SetLeft(nowLine, laneWidth * now / MinutesPerDay);
            lane.Children.Add(nowLine);
        }
    }

    private Border BuildBar(bool isGame, string label, bool isContinuation)
    {
        var bar = new Border
        {
            Background = WindowBrush(isGame),
            CornerRadius = new CornerRadius(5),
            Height = LaneHeight - 2 * BarInset - 2,
            Opacity = isContinuation ? 0.75 : 1,
            Child = new TextBlock
            {
                Text = label,
                FontSize = 10,
                FontWeight = FontWeights.Bold,
                FontFamily = new FontFamily("Segoe UI"),
                Foreground = (Brush)Application.Current.Resources["AllowedHoursWindowForegroundBrush"],
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                TextTrimming = TextTrimming.Clip,
            },
        };

        if (isContinuation)
        {
            bar.CornerRadius = new CornerRadius(0, 5, 5, 0);
        }

        Canvas.SetTop(bar, BarInset);
        return bar;
    }

    private static void PositionBar(Border bar, int startMinutes, int endMinutes, double laneWidth)
    {
        var left = laneWidth * startMinutes / MinutesPerDay;
        var right = laneWidth * endMinutes / MinutesPerDay;

        Canvas.SetLeft(bar, left);
        // The bar is kept at least 2 px wide so a zero-length preview is still visible.
        bar.Width = Math.Max(2, right - left);

        // A bar too narrow for its "16:00-19:00" label hides the label.
        if (bar.Child is TextBlock label)
        {
            label.Visibility = bar.Width >= MinimumLabelWidth ? Visibility.Visible : Visibility.Collapsed;
        }
    }

    private FrameworkElement? BuildNotes(DayScheduleItem day)
    {
        var notes = new StackPanel { Spacing = 5, Margin = new Thickness(0, 6, 0, 0) };

        if (HasGameWindowOutsideScreenCoverage(day))
        {
            notes.Children.Add(BuildWarning("This gaming window falls outside screen time coverage and will have no effect there."));
        }

        // The cap is never taken below one, matching how the pointer code applies it.
        var cap = Math.Max(1, WindowCap);
        if (IsEditable && (day.ScreenWindows.Count >= cap || day.GameWindows.Count >= cap))
        {
            notes.Children.Add(new TextBlock
            {
                Text = $"Your plan allows {cap} {(cap == 1 ? "window" : "windows")} per day and type.",
                FontSize = 11,
                FontFamily = new FontFamily("Segoe UI"),
                TextWrapping = TextWrapping.Wrap,
                Foreground = (Brush)Application.Current.Resources["AppTextMutedBrush"],
            });
        }

        return notes.Children.Count == 0 ? null : notes;
    }

    private static Border BuildWarning(string message)
    {
        var inner = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 6 };
        inner.Children.Add(new FontIcon
        {
            Glyph = "\uE7BA",
            FontSize = 12,
            Foreground = (Brush)Application.Current.Resources["AllowedHoursWarningForegroundBrush"],
            FontFamily = new FontFamily("Segoe MDL2 Assets"),
            VerticalAlignment = VerticalAlignment.Top,
        });
        inner.Children.Add(new TextBlock
        {
            Text = message,
            FontSize = 11,
            FontFamily = new FontFamily("Segoe UI"),
            TextWrapping = TextWrapping.Wrap,
            Foreground = (Brush)Application.Current.Resources["AllowedHoursWarningForegroundBrush"],
        });

        return new Border
        {
            Background = (Brush)Application.Current.Resources["AllowedHoursWarningBackgroundBrush"],
            CornerRadius = new CornerRadius(6),
            Padding = new Thickness(8, 5, 8, 5),
            Child = inner,
        };
    }

    // --- Time coverage ---

    /// <summary>
    /// Whether a gaming window covers time that no screen time window covers on a
    /// day that has screen time windows at all.
    /// </summary>
    private static bool HasGameWindowOutsideScreenCoverage(DayScheduleItem day)
    {
        // A day with no screen time windows gives no warning, even when it has gaming windows.
        if (day.ScreenWindows.Count == 0)
        {
            return false;
        }

        var coverage = day.ScreenWindows
            .SelectMany(w => w.ToSegments())
            .Where(s => s.endMinutes > s.startMinutes)
            .OrderBy(s => s.startMinutes)
            .ToList();

        return day.GameWindows
            .SelectMany(w => w.ToSegments())
            .Where(s => s.endMinutes > s.startMinutes)
            .Any(segment => !IsCovered(segment, coverage));
    }

    /// <summary>Whether one segment sits entirely inside the merged screen time coverage.</summary>
    private static bool IsCovered((int Start, int End) segment, IReadOnlyList<(int Start, int End)> coverage)
    {
        // Coverage is sorted by start. The walk pushes position forward through each segment that
        // begins at or before it. A gap before the next segment starts ends the walk, leaving the
        // segment uncovered.
        var position = segment.Start;
        foreach (var (covered, coveredEnd) in coverage)
        {
            if (covered > position)
            {
                break;
            }

            if (coveredEnd > position)
            {
                position = coveredEnd;
            }

            if (position >= segment.End)
            {
                return true;
            }
        }

        return position >= segment.End;
    }

    private static Brush WindowBrush(bool isGame) => (Brush)Application.Current.Resources[
        isGame ? "AllowedHoursGameWindowBrush" : "AllowedHoursScreenWindowBrush"];

    private DayScheduleItem? PreviousDay(DayScheduleItem day)
    {
        var days = DayItems;
        // Days are matched by reference. The first day wraps round to the last one, so the week is
        // treated as a cycle.
        var index = days.ToList().IndexOf(day);
        if (index < 0 || days.Count == 0)
        {
            return null;
        }

        return days[(index - 1 + days.Count) % days.Count];
    }

    // --- Pointer handling ---

    private void OnLanePointerPressed(object sender, PointerRoutedEventArgs e)
    {
        if (sender is not Canvas { Tag: LaneContext context } lane)
        {
            return;
        }

        var width = lane.ActualWidth;
        if (width <= 0)
        {
            return;
        }

        var x = e.GetCurrentPoint(lane).Position.X;
        var cursor = MinutesAt(x, width);
        var windows = context.Day.WindowsFor(context.IsGame);

        if (HitTestWindow(windows, x, width) is var (index, mode))
        {
            var window = windows[index];
            var (lowerBound, upperBound) = NeighbourBounds(windows, index);
            // If the bar cannot be found, a detached Border stands in so that PositionBar and
            // SetBarLabel still have something to write to during the drag.
            _drag = new DragState(
                lane, context, mode, cursor, x,
                LaneBarFor(lane, index) ?? new Border(), window,
                window.StartMinutes, window.CrossesMidnight ? MinutesPerDay : window.EndMinutes,
                lowerBound, upperBound);
        }
        else if (windows.Count >= Math.Max(1, WindowCap))
        {
            // Nothing to drag and nowhere to draw one.
            return;
        }
        else
        {
            // Drawing. The preview bar is only for feedback; the stored windows are
            // untouched until the pointer is released.
            var preview = BuildBar(context.IsGame, string.Empty, false);
            preview.Opacity = 0.55;
            preview.IsHitTestVisible = false;
            PositionBar(preview, cursor, cursor, width);
            lane.Children.Add(preview);

            _drag = new DragState(
                lane, context, DragMode.Create, cursor, x, preview, null,
                cursor, cursor, 0, LastMinuteOfDay);
        }

        // Capture keeps move and release events coming to this lane even after the pointer leaves
        // it, so a drag can run past the lane's ends.
        lane.CapturePointer(e.Pointer);
        e.Handled = true;
    }

    /// <summary>
    /// Decides what a press landed on: one of a window's two edges, its middle, or
    /// empty lane. Edges are given a little room to grab and shrink to stay there
    /// when a window is narrower than that room.
    /// </summary>
    private static (int Index, DragMode Mode)? HitTestWindow(
        IReadOnlyList<AllowedHourWindow> windows, double x, double width)
    {
        for (var i = 0; i < windows.Count; i++)
        {
            var window = windows[i];
            var end = window.CrossesMidnight ? MinutesPerDay : window.EndMinutes;
            var startX = width * window.StartMinutes / MinutesPerDay;
            var endX = width * end / MinutesPerDay;
            // Windows are checked in list order and the first one containing x wins. Where bars
            // touch at a shared minute, the earlier window takes the press.
            if (x < startX || x > endX)
            {
                continue;
            }

            // The grab zone is a third of the bar, held between 2 and 8 px. On a 12 px bar each
            // edge gets 4 px, so some middle is left for moving.
            var grab = Math.Clamp((endX - startX) / 3, 2, ResizeHandleWidth);
            if (x <= startX + grab)
            {
                return (i, DragMode.ResizeStart);
            }

            // A crossing window's right edge is drawn by its continuation on the
            // other side, so only its own left edge and middle are grabbable.
            if (window.CrossesMidnight)
            {
                return (i, DragMode.Move);
            }

            return (i, x >= endX - grab ? DragMode.ResizeEnd : DragMode.Move);
        }

        return null;
    }

    /// <summary>
    /// How far an edited window may travel before it reaches the windows either
    /// side of it, so two windows are never dragged over each other.
    /// </summary>
    private static (int LowerBound, int UpperBound) NeighbourBounds(IReadOnlyList<AllowedHourWindow> windows, int index)
    {
        var lowerBound = 0;
        var upperBound = LastMinuteOfDay;

        if (index > 0)
        {
            var previous = windows[index - 1];
            // A previous window that crosses midnight owns the rest of the day, so this window can
            // only move within the last minute.
            lowerBound = previous.CrossesMidnight ? LastMinuteOfDay : previous.EndMinutes;
        }

        if (index + 1 < windows.Count)
        {
            upperBound = windows[index + 1].StartMinutes;
        }

        // When the neighbours overlap or touch, the upper bound is raised to the lower one, so the
        // clamps in ApplyEditDrag always get a minimum no greater than their maximum. Math.Clamp
        // throws if min exceeds max.
        return (lowerBound, Math.Max(lowerBound, upperBound));
    }

    private static Border? LaneBarFor(Canvas lane, int index)
    {
        return lane.Children.OfType<Border>().FirstOrDefault(b => b.Tag is (LaneContext, int i) && i == index);
    }

    private static int MinutesAt(double x, double width)
    {
        return AllowedHourWindow.Snap((int)(x / width * MinutesPerDay));
    }

    private void OnLanePointerMoved(object sender, PointerRoutedEventArgs e)
    {
        if (sender is not Canvas { Tag: LaneContext context } lane)
        {
            return;
        }

        var width = lane.ActualWidth;
        if (width <= 0)
        {
            return;
        }

        var x = e.GetCurrentPoint(lane).Position.X;

        // Moves on any lane other than the one being dragged only update the hover cursor.
        if (_drag is null || !ReferenceEquals(_drag.Lane, lane))
        {
            UpdateHoverCursor(context, x, width);
            return;
        }

        // Until the pointer travels 4 px from the press, the gesture still counts as a click.
        if (!_drag.Moved && Math.Abs(x - _drag.OriginX) < DragThreshold)
        {
            return;
        }

        _drag.Moved = true;
        var cursor = MinutesAt(x, width);

        if (_drag.Mode == DragMode.Create)
        {
            _drag.FromMinutes = Math.Min(_drag.OriginMinutes, cursor);
            _drag.ToMinutes = Math.Max(_drag.OriginMinutes, cursor);

            PositionBar(_drag.Visual, _drag.FromMinutes, _drag.ToMinutes, width);
            SetBarLabel(_drag.Visual, _drag.FromMinutes, _drag.ToMinutes);
        }
        else
        {
            ApplyEditDrag(_drag, cursor, x, width);
            PositionBar(_drag.Visual, _drag.Start, _drag.End, width);
            SetBarLabel(_drag.Visual, _drag.Start, _drag.End);
        }

        e.Handled = true;
    }

    /// <summary>
    /// Moves one of an existing window's edges, or the whole window, for the current
    /// pointer position. Each works in the gesture's own copy of the window's start
    /// and end, so releasing without a real move leaves the model untouched.
    /// </summary>
    private static void ApplyEditDrag(DragState drag, int cursor, double x, double width)
    {
        // Dragging one edge never squeezes a window below half an hour.
        const int minimumLength = MinimumWindowMinutes;

        switch (drag.Mode)
        {
            case DragMode.ResizeStart:
                // The upper limit is held at or above LowerBound so the clamp stays valid even
                // when the window is already shorter than half an hour. In that case the start
                // cannot move right at all.
                drag.Start = Math.Clamp(cursor, drag.LowerBound, Math.Max(drag.LowerBound, drag.End - minimumLength));
                break;

            case DragMode.ResizeEnd:
                // Mirrors the start edge: the lower limit is capped at UpperBound, so a window
                // boxed in by its next neighbour cannot be pushed past it to reach the minimum
                // length.
                drag.End = Math.Clamp(cursor, Math.Min(drag.UpperBound, drag.Start + minimumLength), drag.UpperBound);
                break;

            case DragMode.Move:
                // Moving keeps the length fixed. The pointer offset is turned into minutes against
                // the original press, not the snapped cursor, so the window does not jump by a
                // snap step on the first move. For example, 36 px on a 720 px lane is 72 minutes
                // before snapping.
                var length = drag.InitialEnd - drag.InitialStart;
                var minutesMoved = (int)Math.Round((x - drag.OriginX) / width * MinutesPerDay);
                var movedStart = AllowedHourWindow.Snap(drag.InitialStart + minutesMoved);
                // The start is clamped so that start plus length stays within UpperBound. If the
                // window is longer than the gap, it stays pinned at LowerBound and can overrun
                // UpperBound.
                // A window that crosses midnight moves its end with it, on the next day or back in
                // this one, so its start may travel up to UpperBound and its bar runs at most to the
                // right edge.
                var crossing = drag.Window is { CrossesMidnight: true };
                movedStart = Math.Clamp(movedStart, drag.LowerBound, crossing ? drag.UpperBound : Math.Max(drag.LowerBound, drag.UpperBound - length));
                drag.Start = movedStart;
                drag.End = crossing
                    ? Math.Min(MinutesPerDay, movedStart + MinutesPerDay - drag.InitialStart + drag.Window!.EndMinutes)
                    : movedStart + length;
                break;
        }
    }

    private static void SetBarLabel(Border bar, int startMinutes, int endMinutes)
    {
        if (bar.Child is TextBlock label)
        {
            label.Text = $"{AllowedHourWindow.Format(startMinutes)}–{AllowedHourWindow.Format(endMinutes)}";
        }
    }

    /// <summary>
    /// Shows what a press would grab before it happens, so the two edges are
    /// discoverable rather than learned from a disappointing drag.
    /// </summary>
    private void UpdateHoverCursor(LaneContext context, double x, double width)
    {
        var hit = HitTestWindow(context.Day.WindowsFor(context.IsGame), x, width);
        // A null cursor goes back to the default arrow over empty lane.
        var cursor = hit?.Mode switch
        {
            DragMode.Move => InputSystemCursor.Create(InputSystemCursorShape.SizeAll),
            DragMode.ResizeStart or DragMode.ResizeEnd => InputSystemCursor.Create(InputSystemCursorShape.SizeWestEast),
            _ => null,
        };

        ProtectedCursor = cursor;
    }

    private void OnLanePointerExited(object sender, PointerRoutedEventArgs e)
    {
        if (_drag is null)
        {
            ProtectedCursor = null;
        }
    }

    private void OnLanePointerReleased(object sender, PointerRoutedEventArgs e)
    {
        if (sender is Canvas lane)
        {
            lane.ReleasePointerCapture(e.Pointer);
        }

        CommitDrag();
    }

    private void OnLanePointerCaptureLost(object sender, PointerRoutedEventArgs e)
    {
        CommitDrag();
    }

    private void CommitDrag()
    {
        // The state is cleared before any work is done. Release and capture loss can both arrive
        // for one gesture, and the second call must then do nothing.
        var drag = _drag;
        _drag = null;
        if (drag is null)
        {
            return;
        }

        if (drag.Mode == DragMode.Create)
        {
            CommitCreate(drag);
            return;
        }

        if (drag.Window is not { } window)
        {
            return;
        }

        if (!drag.Moved)
        {
            // A plain click opens the editor and leaves the window where it was.
            var anchor = drag.Visual.Parent is not null ? (FrameworkElement)drag.Visual : drag.Lane;
            ShowWindowEditor(anchor, drag.Context, window);
            return;
        }

        var crossedMidnight = window.CrossesMidnight;
        window.StartMinutes = drag.Start;
        // The end of a window that crosses midnight lies on the next day and is not what the bar's
        // right edge shows, so a resize writes back only its start and a move shifts its end by
        // the same amount.
        if (crossedMidnight && drag.Mode == DragMode.Move)
        {
            window.EndMinutes = ((window.EndMinutes + drag.Start - drag.InitialStart) % MinutesPerDay + MinutesPerDay) % MinutesPerDay;
        }
        else if (!crossedMidnight)
        {
            // A bar dragged to the right edge reaches 1440. The stored end is kept within the day
            // as 1439, the last minute.
            window.EndMinutes = drag.End >= MinutesPerDay
                ? LastMinuteOfDay
                : drag.End;
        }

        ReorderWindows(drag.Context);
        drag.Context.Day.SyncLegacyRange(drag.Context.IsGame);

        WindowsChanged?.Invoke(this, EventArgs.Empty);
        RequestRebuild();
    }

    private void CommitCreate(DragState drag)
    {
        // Replaced by a freshly positioned bar once the collection changes and the
        // lane rebuilds, so the preview is simply removed.
        drag.Lane.Children.Remove(drag.Visual);

        // This check runs before the cap check, so a press without a drag, where From equals To,
        // adds nothing and only removes the preview.
        if (drag.ToMinutes - drag.FromMinutes < MinimumWindowMinutes)
        {
            return;
        }

        var windows = drag.Context.Day.WindowsFor(drag.Context.IsGame);
        if (windows.Count >= Math.Max(1, WindowCap))
        {
            return;
        }

        // As with an edited window, 1440 from the right edge is stored as 1439.
        var end = drag.ToMinutes >= MinutesPerDay
            ? LastMinuteOfDay
            : drag.ToMinutes;

        InsertOrdered(windows, new AllowedHourWindow(drag.FromMinutes, end));
        drag.Context.Day.SyncLegacyRange(drag.Context.IsGame);

        WindowsChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Keeps a lane's windows in start time order when a new one is added.
    /// </summary>
    private static void InsertOrdered(System.Collections.ObjectModel.ObservableCollection<AllowedHourWindow> windows, AllowedHourWindow window)
    {
        var index = 0;
        // A new window goes after any existing window with the same start, so ties keep their
        // order of insertion.
        while (index < windows.Count && windows[index].StartMinutes <= window.StartMinutes)
        {
            index++;
        }

        windows.Insert(index, window);
    }

    /// <summary>
    /// A tap on a window's bar opens the editor for that window.
    /// </summary>
    private void OnWindowTapped(object sender, TappedRoutedEventArgs e)
    {
        if (sender is not Border { Tag: (LaneContext context, int index) })
        {
            return;
        }

        var windows = context.Day.WindowsFor(context.IsGame);
        if (index < 0 || index >= windows.Count)
        {
            return;
        }

        ShowWindowEditor((Border)sender, context, windows[index]);
        e.Handled = true;
    }

    private void ShowWindowEditor(FrameworkElement anchor, LaneContext context, AllowedHourWindow window)
    {
        var startBox = BuildTimeComboBox(window.StartText);
        var endBox = BuildTimeComboBox(window.EndText);

        var timeRow = new Grid { ColumnSpacing = 10 };
        timeRow.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        timeRow.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        timeRow.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

        Grid.SetColumn(startBox, 0);
        timeRow.Children.Add(startBox);
        var toText = new TextBlock
        {
            Text = "to",
            FontSize = 14,
            FontFamily = new FontFamily("Segoe UI"),
            Foreground = (Brush)Application.Current.Resources["TextFillColorSecondaryBrush"],
            VerticalAlignment = VerticalAlignment.Center,
        };
        Grid.SetColumn(toText, 1);
        timeRow.Children.Add(toText);
        Grid.SetColumn(endBox, 2);
        timeRow.Children.Add(endBox);

        var overnoteText = new TextBlock
        {
            FontSize = 11,
            FontFamily = new FontFamily("Segoe UI"),
            TextWrapping = TextWrapping.Wrap,
            Foreground = (Brush)Application.Current.Resources["AppTextMutedBrush"],
            Visibility = window.CrossesMidnight ? Visibility.Visible : Visibility.Collapsed,
            Text = "Runs past midnight into the next day.",
        };

        var flyout = new Flyout { Placement = FlyoutPlacementMode.Bottom };

        // The remove and done buttons share the flyout's last row at the same height.
        var removeButton = new Button { Content = "Remove", Height = 33, Padding = new Thickness(12, 0, 12, 0), CornerRadius = new CornerRadius(8), FontSize = 12, Background = (Brush)Application.Current.Resources["AppSurfaceBrush"], BorderBrush = (Brush)Application.Current.Resources["AppCardBorderBrush"], BorderThickness = new Thickness(1), Foreground = (Brush)Application.Current.Resources["AppStatusErrorBrush"] };
        var doneButton = new Button { Content = "Done", Height = 33, Padding = new Thickness(16, 0, 16, 0), CornerRadius = new CornerRadius(8), FontSize = 12, HorizontalAlignment = HorizontalAlignment.Right, Background = (Brush)Application.Current.Resources["AppAccentPrimaryBrush"], Foreground = (Brush)Application.Current.Resources["AppAccentForegroundBrush"], BorderThickness = new Thickness(0) };

        var actions = new Grid();
        actions.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        actions.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        actions.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        Grid.SetColumn(removeButton, 0);
        actions.Children.Add(removeButton);
        Grid.SetColumn(doneButton, 2);
        actions.Children.Add(doneButton);

        var content = new StackPanel { Spacing = 12, MinWidth = 260 };
        content.Children.Add(new TextBlock
        {
            Text = context.Day.DayName + " · " + (context.IsGame ? "Gaming" : "Screen") + " window",
            FontSize = 13,
            FontWeight = FontWeights.SemiBold,
            FontFamily = new FontFamily("Segoe UI"),
        });
        content.Children.Add(timeRow);
        content.Children.Add(overnoteText);
        content.Children.Add(actions);

        flyout.Content = content;

        removeButton.Click += (_, _) =>
        {
            context.Day.WindowsFor(context.IsGame).Remove(window);
            context.Day.SyncLegacyRange(context.IsGame);
            flyout.Hide();
            WindowsChanged?.Invoke(this, EventArgs.Empty);
        };

        doneButton.Click += (_, _) =>
        {
            if (AllowedHourWindow.TryParse(startBox.SelectedItem as string) is { } start
                && AllowedHourWindow.TryParse(endBox.SelectedItem as string) is { } end)
            {
                window.StartMinutes = start;
                // An equal start and end would make a zero-length window, so the end is moved half
                // an hour on instead.
                window.EndMinutes = end == start ? AllowedHourWindow.Snap(start + MinimumWindowMinutes) : end;
                ReorderWindows(context);
            }

            flyout.Hide();
            WindowsChanged?.Invoke(this, EventArgs.Empty);
            RequestRebuild();
        };

        flyout.ShowAt(anchor);
    }

    /// <summary>
    /// Puts a lane's windows back in start time order after an edit.
    /// </summary>
    private static void ReorderWindows(LaneContext context)
    {
        // The order is rebuilt through ReplaceWindows rather than in place, so the bar tags'
        // indexes no longer apply once this runs.
        var ordered = context.Day.WindowsFor(context.IsGame).OrderBy(w => w.StartMinutes).ToList();
        context.Day.ReplaceWindows(context.IsGame, ordered);
    }

    /// <summary>
    /// A time picker for the editor, listing the standard time options.
    /// </summary>
    private static ComboBox BuildTimeComboBox(string current)
    {
        var comboBox = new ComboBox
        {
            ItemsSource = DayScheduleItem.TimeWindowOptions,
            Height = 33,
            CornerRadius = new CornerRadius(8),
            FontSize = 12,
            FontFamily = new FontFamily("Segoe UI"),
            HorizontalAlignment = HorizontalAlignment.Stretch,
            BorderBrush = (Brush)Application.Current.Resources["AppCardBorderBrush"],
            BorderThickness = new Thickness(1),
        };

        // Keeps a time that is not one of the standard options selectable,
        // rather than silently losing it when the editor opens.
        if (!DayScheduleItem.TimeWindowOptions.Contains(current))
        {
            var options = DayScheduleItem.TimeWindowOptions.ToList();
            // The options are copied and then sorted ordinally, so an unusual time takes its place
            // in the list without changing the shared TimeWindowOptions.
            options.Add(current);
            options.Sort(StringComparer.Ordinal);
            comboBox.ItemsSource = options;
        }

        comboBox.SelectedItem = current;
        return comboBox;
    }
}
