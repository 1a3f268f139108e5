/*
 * Draws a horizontal rail split into three proportional star-width segments for gaming, other and
 * left minutes, with an optional tick marking a fractional cap, and can animate the fill growing
 * in. Value changes route to ApplyValues, brush changes to ApplyBrushes, and height changes to
 * ApplyHeight, which then re-runs ApplyValues because segment corner radii are derived from
 * RootGrid.Height.
 */
using System;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;
using Windows.UI.ViewManagement;

namespace AlriTra.Views.Controls;

public sealed partial class DayRail : UserControl
{
    /// <summary>
    /// Shared by all instances; PlayEntrance reads it to honour the system setting for animations.
    /// </summary>
    private static readonly UISettings UiSettings = new();

    public static readonly DependencyProperty GamingMinutesProperty = RegisterValue(nameof(GamingMinutes));
    public static readonly DependencyProperty OtherMinutesProperty = RegisterValue(nameof(OtherMinutes));
    public static readonly DependencyProperty LeftMinutesProperty = RegisterValue(nameof(LeftMinutes));

    /// <summary>
    /// The NaN default means no cap; ApplyValues hides the tick for NaN and for any value outside
    /// the open range 0 to 1.
    /// </summary>
    public static readonly DependencyProperty GamingCapFractionProperty =
        DependencyProperty.Register(nameof(GamingCapFraction), typeof(double), typeof(DayRail),
            new PropertyMetadata(double.NaN, (d, _) => ((DayRail)d).ApplyValues()));

    public static readonly DependencyProperty RailHeightProperty =
        DependencyProperty.Register(nameof(RailHeight), typeof(double), typeof(DayRail),
            new PropertyMetadata(20.0, (d, _) => ((DayRail)d).ApplyHeight()));

    public static readonly DependencyProperty TrackBrushProperty = RegisterBrush(nameof(TrackBrush));
    public static readonly DependencyProperty GamingBrushProperty = RegisterBrush(nameof(GamingBrush));
    public static readonly DependencyProperty OtherBrushProperty = RegisterBrush(nameof(OtherBrush));
    public static readonly DependencyProperty TickBrushProperty = RegisterBrush(nameof(TickBrush));

    public DayRail()
    {
        InitializeComponent();
        // ApplyHeight must run before values are laid out, because ApplyValues reads
        // RootGrid.Height for the radii; it also calls ApplyValues itself, so values are applied
        // twice during construction.
        ApplyHeight();
        ApplyBrushes();
        ApplyValues();
    }

    public double GamingMinutes { get => (double)GetValue(GamingMinutesProperty); set => SetValue(GamingMinutesProperty, value); }
    public double OtherMinutes { get => (double)GetValue(OtherMinutesProperty); set => SetValue(OtherMinutesProperty, value); }
    public double LeftMinutes { get => (double)GetValue(LeftMinutesProperty); set => SetValue(LeftMinutesProperty, value); }
    public double GamingCapFraction { get => (double)GetValue(GamingCapFractionProperty); set => SetValue(GamingCapFractionProperty, value); }
    public double RailHeight { get => (double)GetValue(RailHeightProperty); set => SetValue(RailHeightProperty, value); }
    public Brush? TrackBrush { get => (Brush?)GetValue(TrackBrushProperty); set => SetValue(TrackBrushProperty, value); }
    public Brush? GamingBrush { get => (Brush?)GetValue(GamingBrushProperty); set => SetValue(GamingBrushProperty, value); }
    public Brush? OtherBrush { get => (Brush?)GetValue(OtherBrushProperty); set => SetValue(OtherBrushProperty, value); }
    public Brush? TickBrush { get => (Brush?)GetValue(TickBrushProperty); set => SetValue(TickBrushProperty, value); }

    public void PlayEntrance()
    {
        // With animations turned off, the fill is shown at full width immediately instead of
        // growing from zero.
        if (!UiSettings.AnimationsEnabled)
        {
            FillScale.ScaleX = 1;
            return;
        }

        // Scales FillScale horizontally from 0 to 1 over 320 ms with a steep ease-out; each call
        // builds and starts a fresh storyboard.
        var scale = new DoubleAnimation
        {
            From = 0,
            To = 1,
            Duration = TimeSpan.FromMilliseconds(320),
            EasingFunction = new ExponentialEase { EasingMode = EasingMode.EaseOut, Exponent = 5 }
        };
        Storyboard.SetTarget(scale, FillScale);
        Storyboard.SetTargetProperty(scale, "ScaleX");
        var storyboard = new Storyboard();
        storyboard.Children.Add(scale);
        storyboard.Begin();
    }

    private static DependencyProperty RegisterValue(string name)
        => DependencyProperty.Register(name, typeof(double), typeof(DayRail),
            new PropertyMetadata(0.0, (d, _) => ((DayRail)d).ApplyValues()));

    private static DependencyProperty RegisterBrush(string name)
        => DependencyProperty.Register(name, typeof(Brush), typeof(DayRail),
            new PropertyMetadata(null, (d, _) => ((DayRail)d).ApplyBrushes()));

    private void ApplyHeight()
    {
        // Clamped to at least 1 so a zero or negative RailHeight still yields a visible rail; the
        // radius of half the height gives rounded ends, e.g. 20 gives 10.
        var height = System.Math.Max(1, RailHeight);
        RootGrid.Height = height;
        TrackBorder.CornerRadius = new CornerRadius(height / 2);
        ApplyValues();
    }

    private void ApplyBrushes()
    {
        TrackBorder.Background = TrackBrush;
        GamingSegment.Background = GamingBrush;
        OtherSegment.Background = OtherBrush;
        CapTick.Background = TickBrush;
    }

    private void ApplyValues()
    {
        // Negative minutes are treated as zero so star widths stay non-negative.
        var gaming = System.Math.Max(0, GamingMinutes);
        var other = System.Math.Max(0, OtherMinutes);
        var left = System.Math.Max(0, LeftMinutes);
        GamingColumn.Width = new GridLength(gaming, GridUnitType.Star);
        OtherColumn.Width = new GridLength(other, GridUnitType.Star);
        // Widths are relative, e.g. 30, 15, 45 gives a third, a sixth and a half; when all three
        // are zero the left column gets 1 star so the rail shows as an empty track.
        LeftColumn.Width = new GridLength(gaming + other + left > 0 ? left : 1, GridUnitType.Star);

        var radius = RootGrid.Height / 2;
        var leftEmpty = left <= 0;
        // Other counts as empty only if left is also empty, so gaming rounds its right end only
        // when it is the last visible segment.
        var otherEmpty = leftEmpty && other <= 0;
        GamingSegment.CornerRadius = new CornerRadius(radius, otherEmpty ? radius : 0, otherEmpty ? radius : 0, radius);
        // Other rounds its left end when no gaming segment precedes it and its right end when
        // nothing is left after it.
        OtherSegment.CornerRadius = new CornerRadius(gaming <= 0 ? radius : 0, leftEmpty ? radius : 0, leftEmpty ? radius : 0, gaming <= 0 ? radius : 0);

        var explicitCap = GamingCapFraction;
        if (double.IsNaN(explicitCap) || explicitCap <= 0 || explicitCap >= 1)
        {
            CapGrid.Visibility = Visibility.Collapsed;
        }
        else
        {
            // The fraction splits CapGrid into two star columns, e.g. 0.25 gives 0.25 and 0.75,
            // placing the tick a quarter of the way along.
            CapBeforeColumn.Width = new GridLength(explicitCap, GridUnitType.Star);
            CapAfterColumn.Width = new GridLength(1 - explicitCap, GridUnitType.Star);
            CapGrid.Visibility = Visibility.Visible;
        }
    }
}
