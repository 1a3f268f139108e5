using AlriTra.Models;
using Microsoft.UI;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Shapes;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Windows.UI;
using AlriTra.Helpers;

namespace AlriTra.Views.Controls;

/// <summary>
/// Child-page version of the week overview: seven tappable day tiles instead of
/// a seven-column lane table. Selecting a tile shows that day's lane and its
/// whole breakdown as a time-ordered list (play windows and breaks).
///
/// Purely presentational: it shows the lanes it is handed and fires nothing when
/// a day is tapped.
/// </summary>
public sealed partial class ChildWeekDayPicker : UserControl
{
    public static readonly DependencyProperty LanesProperty =
        DependencyProperty.Register(
            nameof(Lanes),
            typeof(object),
            typeof(ChildWeekDayPicker),
            new PropertyMetadata(null, OnLanesChanged));

    public static readonly DependencyProperty NowMinutesProperty =
        DependencyProperty.Register(
            nameof(NowMinutes),
            typeof(int),
            typeof(ChildWeekDayPicker),
            new PropertyMetadata(NoNow, (d, _) => ((ChildWeekDayPicker)d).RefreshAgenda()));

    // Sizes for the agenda rows and the day tiles.
    private const double AgendaDotSize = 10;
    private const double AgendaTimeWidth = 110;
    private const double DayButtonMinWidth = 72;
    private const int NoNow = -1;
    private const string EndOfDayLabel = "24:00";

    private INotifyCollectionChanged? _subscribed;
    private bool _rebuildPending;

    // The day the user has explicitly picked, or null to follow whatever today is.
    private DayOfWeek? _pickedDay;

    private readonly List<(ScheduleDayLane Lane, Button Button)> _days = [];

    public ChildWeekDayPicker()
    {
        InitializeComponent();

        Loaded += (_, _) =>
        {
            // Subscribe again on every load, since Unloaded drops the collection handler and the
            // control can be loaded again.
            Subscribe();
            RebuildDays();
        };
        Unloaded += (_, _) => Unsubscribe();
        // Brushes are looked up once when the rows are built, so the rows are rebuilt to pick up
        // the new theme's colours.
        ActualThemeChanged += (_, _) => RefreshAgenda();
    }

    public object? Lanes
    {
        get => GetValue(LanesProperty);
        set => SetValue(LanesProperty, value);
    }

    public int NowMinutes
    {
        get => (int)GetValue(NowMinutesProperty);
        set => SetValue(NowMinutesProperty, value);
    }

    // Re-subscribes when the collection is swapped wholesale, not just when one of
    // its items changes.
    private static void OnLanesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var picker = (ChildWeekDayPicker)d;
        picker.Unsubscribe();
        picker.Subscribe();
        picker.RequestRebuild();
    }

    private void Subscribe()
    {
        // ReferenceEquals keeps a second Loaded, or a property change back to the same collection,
        // from attaching the handler twice.
        if (Lanes is INotifyCollectionChanged changed && !ReferenceEquals(changed, _subscribed))
        {
            Unsubscribe();
            changed.CollectionChanged += OnLanesCollectionChanged;
            _subscribed = changed;
        }
    }

    private void Unsubscribe()
    {
        if (_subscribed is null)
            return;

        _subscribed.CollectionChanged -= OnLanesCollectionChanged;
        _subscribed = null;
    }

    private void OnLanesCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e) => RequestRebuild();

    // Defer the rebuild to after the current layout pass, coalescing repeated
    // requests; rebuild at once if the dispatcher queue refuses the work.
    private void RequestRebuild()
    {
        if (_rebuildPending) return;
        _rebuildPending = true;

        // The lambda runs on a later dispatcher turn, so several collection changes in one turn
        // cost a single rebuild; the flag is cleared before rebuilding so a change raised during
        // the rebuild can queue another.
        if (!DispatcherQueue.TryEnqueue(() =>
        {
            _rebuildPending = false;
            RebuildDays();
        }))
        {
            // TryEnqueue returned false, so the lambda never runs; clear the flag here or every
            // later request would be dropped.
            _rebuildPending = false;
            RebuildDays();
        }
    }

    private void DayStripScroller_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        // Floor the strip at one viewport so the tiles fill a wide control, and
        // in a narrow one the strip keeps its tiles at a readable width and scrolls.
        DayStrip.MinWidth = e.NewSize.Width;
        ScrollSelectedDayIntoView();
    }

    // The strip's own width settles after the row is built, so centre again once it has.
    private void DayStrip_SizeChanged(object sender, SizeChangedEventArgs e) => ScrollSelectedDayIntoView();

    // Centre the selected tile in the scroller so a narrow control never hides it.
    private void ScrollSelectedDayIntoView()
    {
        // Deconstructing FirstOrDefault on a value tuple gives a default tuple when nothing
        // matches, so Button is null rather than an exception being thrown.
        var selected = _days.FirstOrDefault(d => ReferenceEquals(d.Lane, SelectedLane)).Button;
        // A tile not yet measured has zero width and would centre on a wrong offset; the
        // SizeChanged handlers call again once layout settles.
        if (selected is null || selected.ActualWidth <= 0) return;

        var left = selected.TransformToVisual(DayStrip).TransformPoint(new Windows.Foundation.Point(0, 0)).X;
        // Offset = tile left + (tile width - viewport) / 2, e.g. left 312, width 72, viewport 300
        // gives 198. ChangeView clamps a negative or too-large offset to the scroll range.
        DayStripScroller.ChangeView(left + (selected.ActualWidth - DayStripScroller.ViewportWidth) / 2, null, null);
    }

    private void RebuildDays()
    {
        if (DayStrip is null)
            return;

        DayStrip.Children.Clear();
        DayStrip.ColumnDefinitions.Clear();
        _days.Clear();

        // A Lanes value that is null or not a sequence of ScheduleDayLane gives no tiles instead
        // of an error.
        var lanes = (Lanes as IEnumerable<ScheduleDayLane>)?.ToList() ?? [];

        for (var i = 0; i < lanes.Count; i++)
        {
            var button = BuildDayButton(lanes[i]);
            // Star columns split the strip evenly; the tiles' MinWidth is what makes the strip
            // overflow and scroll.
            DayStrip.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            Grid.SetColumn(button, i);
            DayStrip.Children.Add(button);
            _days.Add((lanes[i], button));
        }

        ShowSelection();
    }

    // The day the user picked, or today when nothing is picked, or simply the
    // first visible day if today has no lane - so there is always a day to show
    // rather than an empty panel.
    private ScheduleDayLane? SelectedLane =>
        _days.Select(d => d.Lane).FirstOrDefault(l => l.Day == _pickedDay)
        ?? _days.Select(d => d.Lane).FirstOrDefault(l => l.IsToday)
        ?? _days.Select(d => d.Lane).FirstOrDefault();

    private void ShowSelection()
    {
        var selected = SelectedLane;

        foreach (var (lane, button) in _days)
        {
            // Reference comparison, since SelectedLane always returns one of the instances held in
            // _days.
            var isSelected = ReferenceEquals(lane, selected);

            button.Style = (Style)Application.Current.Resources[
                isSelected ? "AppAccentPrimaryButtonStyle" : "OutlineButtonStyle"];

            // Announce the day's name too - the tile alone only shows a
            // three-letter abbreviation.
            AutomationProperties.SetName(button, DayButtonName(lane, isSelected));
        }

        // The overview is reused with a one-lane array so it draws only the selected day.
        DayView.Lanes = selected is null ? null : new[] { selected };
        DayView.Title = selected is null ? string.Empty : DayTitle(selected);
        RefreshAgenda();
        ScrollSelectedDayIntoView();
    }

    // Lists the selected day's blocks; the current time only counts on today's lane.
    private void RefreshAgenda()
    {
        if (AgendaHost is null) return;
        AgendaHost.Children.Clear();

        var lane = SelectedLane;
        if (lane is null) return;

        // NoNow (-1) means no current time is known; other days never get a now marker.
        var now = lane.IsToday && NowMinutes != NoNow ? NowMinutes : (int?)null;
        foreach (var block in lane.BuildAgenda())
            AgendaHost.Children.Add(BuildAgendaRow(block, now));
    }

    private void Pick(ScheduleDayLane lane)
    {
        // Picking today's tile returns to following the calendar.
        _pickedDay = lane.IsToday ? null : lane.Day;
        ShowSelection();
    }

    // The previous/next buttons step one day at a time with the same follow rule
    // as tapping a tile. Stepping is circular: back from the first day wraps to
    // the last, and vice versa.
    private void PreviousDay_Click(object sender, RoutedEventArgs e) => Step(-1);

    private void NextDay_Click(object sender, RoutedEventArgs e) => Step(1);

    private void Step(int direction)
    {
        var selected = SelectedLane;
        // Null only when there are no tiles, which also rules out a modulo by zero below.
        if (selected is null) return;

        var index = _days.FindIndex(d => ReferenceEquals(d.Lane, selected));
        var count = _days.Count;
        // Adding count keeps the index non-negative before the modulo, e.g. index 0, direction -1,
        // count 7 gives 6.
        Pick(_days[(index + direction + count) % count].Lane);
    }

    private static string DayTitle(ScheduleDayLane lane) =>
        $"{(lane.IsToday ? "Today, " : "")}{lane.DayName}";

    private static string DayButtonName(ScheduleDayLane lane, bool isSelected) =>
        $"{DayTitle(lane)}, {lane.PlayableText} playable{(isSelected ? ", selected" : string.Empty)}";

    private Button BuildDayButton(ScheduleDayLane lane)
    {
        var content = new StackPanel
        {
            HorizontalAlignment = HorizontalAlignment.Center
        };

        content.Children.Add(new TextBlock
        {
            Text = lane.DayName[..3],
            FontSize = 14,
            FontWeight = FontWeights.SemiBold,
            HorizontalAlignment = HorizontalAlignment.Center
        });
        content.Children.Add(new TextBlock
        {
            Text = lane.IsToday ? "Today" : lane.PlayableText,
            FontSize = 11,
            HorizontalAlignment = HorizontalAlignment.Center
        });

        var button = new Button
        {
            Content = content,
            // Stretch to the grid column so the tiles share the width evenly and
            // the whole column is the tappable area.
            HorizontalAlignment = HorizontalAlignment.Stretch,
            HorizontalContentAlignment = HorizontalAlignment.Center,
            Height = (double)Resources["DayButtonHeight"],
            // Below this width the strip scrolls instead of squeezing the tiles.
            MinWidth = DayButtonMinWidth,
            UseSystemFocusVisuals = true
        };

        button.Click += (_, _) => Pick(lane);

        return button;
    }

    // Row shape: [kind dot | time range | block name | duration]. The row holding
    // the current time is highlighted and its name marked "now".
    private static Border BuildAgendaRow(ScheduleAgendaBlock block, int? now)
    {
        // Lifted comparisons with a null now are false, so rows on other days are never active.
        // The end is exclusive, so a boundary minute belongs to the later block.
        var active = now >= block.StartMinutes &&
                     now < block.EndMinutes;

        var row = new Grid
        {
            ColumnSpacing = 12
        };
        row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(AgendaTimeWidth) });
        row.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        row.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

        var dot = new Ellipse
        {
            Width = AgendaDotSize,
            Height = AgendaDotSize,
            Fill = Resource(block.Kind switch
            {
                ScheduleAgendaKind.Play => "AllowedHoursScreenWindowBrush",
                ScheduleAgendaKind.Break => "ScheduleBreakBarBrush",
                _ => "AllowedHoursLaneBorderBrush"
            }),
            VerticalAlignment = VerticalAlignment.Center
        };
        AddCell(row, dot, 0);

        AddCell(row, AgendaText($"{AgendaTime(block.StartMinutes)} – {AgendaTime(block.EndMinutes)}", true), 1);
        AddCell(row, AgendaText(active ? $"{block.Title} · now" : block.Title, active), 2);

        var duration = AgendaText(ScheduledBreakRow.FormatDuration(block.EndMinutes - block.StartMinutes), false);
        duration.Foreground = Resource("AppTextMutedBrush");
        AddCell(row, duration, 3);

        return new Border
        {
            Child = row,
            CornerRadius = new CornerRadius(8),
            Padding = new Thickness(12, 9, 12, 9),
            Background = active
                ? ScheduleUiHelper.GetChildTodayRowBackground(true)
                : new SolidColorBrush(Colors.Transparent)
        };
    }

    private static string AgendaTime(int minutes) =>
        minutes < 1440 ? AllowedHourWindow.Format(minutes) : EndOfDayLabel;

    private static TextBlock AgendaText(string text, bool semiBold) => new()
    {
        Text = text,
        FontSize = 13,
        FontWeight = semiBold ? FontWeights.SemiBold : FontWeights.Normal,
        VerticalAlignment = VerticalAlignment.Center
    };

    private static void AddCell(Grid row, FrameworkElement element, int column)
    {
        Grid.SetColumn(element, column);
        row.Children.Add(element);
    }

    private static Brush Resource(string key) => ThemeResourceHelper.GetBrush(key, null);
}
