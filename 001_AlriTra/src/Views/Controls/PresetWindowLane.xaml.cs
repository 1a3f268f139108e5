/*
 * Draws one day of allowed hours as a timeline on a canvas, with screen-time and game windows
 * shown as rounded bars placed by minute of day over vertical grid lines. Changes to any of the
 * three dependency properties, loading, canvas resizing and theme changes all trigger Rebuild.
 * Rebuild clears the canvas and recreates every shape from the current values. When both window
 * lists are empty, it draws diagonal hatching instead. Compact mode gives each kind of window its
 * own half-height row; otherwise game bars are added after screen bars in the same row, so they
 * sit on top.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlriTra.Helpers;
using AlriTra.Models;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Shapes;
using Windows.Foundation;

namespace AlriTra.Views.Controls;

public sealed partial class PresetWindowLane : UserControl
{
    /// <summary>
    /// Typed as object so bindings can supply any list or sequence; Windows turns the value into a
    /// list before drawing.
    /// </summary>
    public static readonly DependencyProperty ScreenWindowsProperty = DependencyProperty.Register(
        nameof(ScreenWindows), typeof(object), typeof(PresetWindowLane), new PropertyMetadata(null, OnVisualChanged));

    public static readonly DependencyProperty GameWindowsProperty = DependencyProperty.Register(
        nameof(GameWindows), typeof(object), typeof(PresetWindowLane), new PropertyMetadata(null, OnVisualChanged));

    public static readonly DependencyProperty CompactProperty = DependencyProperty.Register(
        nameof(Compact), typeof(bool), typeof(PresetWindowLane), new PropertyMetadata(false, OnVisualChanged));

    /// <summary>Eight vertical divisions, i.e., one per three hours.</summary>
    private const int GridDivisions = 8;

    /// <summary>
    /// Vertical margin in pixels kept above and below the bars.
    /// </summary>
    private const double BarInset = 2;
    /// <summary>
    /// Horizontal distance in pixels between neighbouring hatch lines.
    /// </summary>
    private const double HatchSpacing = 6;

    public PresetWindowLane()
    {
        InitializeComponent();

        // Each event redraws from scratch, so sizes and theme brushes are always read fresh.
        Loaded += (_, _) => Rebuild();
        LaneCanvas.SizeChanged += (_, _) => Rebuild();
        ActualThemeChanged += (_, _) => Rebuild();
    }

    public object? ScreenWindows
    {
        get => GetValue(ScreenWindowsProperty);
        set => SetValue(ScreenWindowsProperty, value);
    }

    public object? GameWindows
    {
        get => GetValue(GameWindowsProperty);
        set => SetValue(GameWindowsProperty, value);
    }

    public bool Compact
    {
        get => (bool)GetValue(CompactProperty);
        set => SetValue(CompactProperty, value);
    }

    private static void OnVisualChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((PresetWindowLane)d).Rebuild();
    }

    /// <summary>
    /// A ready list is used as it is, any other sequence of windows is copied into a list, and null
    /// or any other type counts as empty.
    /// </summary>
    private static IReadOnlyList<AllowedHourWindow> Windows(object? value) => value switch
    {
        IReadOnlyList<AllowedHourWindow> list => list,
        IEnumerable<AllowedHourWindow> enumerable => enumerable.ToList(),
        _ => Array.Empty<AllowedHourWindow>(),
    };

    private void Rebuild()
    {
        if (LaneCanvas is null)
        {
            return;
        }

        // Clearing comes before the size check, so a canvas with no size ends up empty rather than
        // showing old shapes.
        LaneCanvas.Children.Clear();

        double width = LaneCanvas.ActualWidth;
        double height = LaneCanvas.ActualHeight;
        if (width <= 0 || height <= 0)
        {
            return;
        }

        var screens = Windows(ScreenWindows);
        var games = Windows(GameWindows);

        if (screens.Count == 0 && games.Count == 0)
        {
            // Nothing allowed: a hatched "closed" lane, without grid lines.
            DrawHatch(width, height);
            return;
        }

        DrawGridLines(width, height);

        if (Compact)
        {
            // Two rows split by a 2-pixel gap, e.g. height 24 gives half = (24 - 4 - 2) / 2 = 9,
            // so screens span 2–11 and games span 13–22.
            double half = (height - (BarInset * 2) - 2) / 2;
            DrawBars(screens, width, BarInset, half, isGame: false);
            DrawBars(games, width, BarInset + half + 2, half, isGame: true);
        }
        else
        {
            double barHeight = height - (BarInset * 2);
            DrawBars(screens, width, BarInset, barHeight, isGame: false);
            DrawBars(games, width, BarInset, barHeight, isGame: true);
        }
    }

    private void DrawGridLines(double width, double height)
    {
        var brush = Brush("AllowedHoursGridLineBrush");

        // Starting at 1 and stopping before GridDivisions gives seven inner lines and skips both
        // edges; width 800 puts lines at 100, 200, … 700.
        for (int i = 1; i < GridDivisions; i++)
        {
            var line = new Rectangle { Width = 1, Height = height, Fill = brush };
            Canvas.SetLeft(line, Math.Round(width * i / GridDivisions));
            Canvas.SetTop(line, 0);
            LaneCanvas.Children.Add(line);
        }
    }

    private void DrawHatch(double width, double height)
    {
        var brush = Brush("AllowedHoursGridLineBrush");

        // Each line rises at 45° from (x, height) to (x + height, 0); starting x at -height makes
        // the lines cover the left corner too.
        for (double x = -height; x < width; x += HatchSpacing)
        {
            var line = new Line
            {
                X1 = x,
                Y1 = height,
                X2 = x + height,
                Y2 = 0,
                StrokeThickness = 1,
                Stroke = brush,
            };
            LaneCanvas.Children.Add(line);
        }
    }

    private void DrawBars(IReadOnlyList<AllowedHourWindow> windows, double width, double top, double barHeight, bool isGame)
    {
        // In compact mode a very short canvas can make the row height zero or negative, and then
        // no bars are drawn.
        if (barHeight <= 0)
        {
            return;
        }

        var brush = Brush(isGame
            ? "AllowedHoursGameWindowBrush"
            : "AllowedHoursScreenWindowBrush");

        foreach (var window in windows)
        {
            // A window can give several (start, end) minute pairs, and each pair becomes its own
            // bar.
            foreach (var (start, end) in window.ToSegments())
            {
                // Minutes map linearly onto the width, e.g. a start of half of MinutesPerDay lands
                // at width / 2.
                double left = width * start / AllowedHourWindow.MinutesPerDay;
                double right = width * end / AllowedHourWindow.MinutesPerDay;

                // Three pixels is the narrowest bar worth drawing; the bar is clipped to the canvas.
                double barWidth = Math.Max(3, right - left);
                // A bar that would pass the right edge is shortened to the remaining width, but
                // never below 3 pixels.
                if (left + barWidth > width)
                {
                    barWidth = Math.Max(3, width - left);
                }

                var bar = new Rectangle
                {
                    Width = barWidth,
                    Height = barHeight,
                    RadiusX = 3,
                    RadiusY = 3,
                    Fill = brush,
                };
                Canvas.SetLeft(bar, left);
                Canvas.SetTop(bar, top);
                LaneCanvas.Children.Add(bar);
            }
        }
    }

    /// <summary>
    /// Brushes are looked up from this control on every rebuild, so a theme change picks up the new
    /// brushes.
    /// </summary>
    private Brush Brush(string key) => ThemeResourceHelper.GetBrush(key, this);
}
