using System;
using System.Numerics;
using AlriTra.Helpers;
using Microsoft.UI.Composition;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Hosting;
using Microsoft.UI.Xaml.Media;
using Windows.Foundation;

namespace AlriTra.Views.Controls;

/// <summary>
/// <para>Enabling attached behaviour for the <see cref="ProgressBar"/> level meters. Cards are
/// recycled and their <b>values</b> change as well as their content, so a bar that simply takes the
/// new value lands on it instantly – no transition. This carries the meter to its new level the way
/// <see cref="QuestMotion"/> carries the pager: a directional reveal that eases off on its last
/// segment.</para>
/// <para>That is why the fill is translated, not the bar resized: <c>ProgressBar</c> lays its fill
/// out as a fraction of its own width, so resizing it would recompute the level rather than reveal
/// it. A change to a different item, or while animations are off, jumps straight to the new
/// level.</para>
/// </summary>
public static class QuestMeterMotion
{
    public static readonly DependencyProperty IsEnabledProperty =
        DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(QuestMeterMotion),
            new PropertyMetadata(false, OnIsEnabledChanged));
    public static bool GetIsEnabled(DependencyObject obj) => (bool)obj.GetValue(IsEnabledProperty);
    public static void SetIsEnabled(DependencyObject obj, bool value) => obj.SetValue(IsEnabledProperty, value);

    /// <summary>
    /// Name of the template part that draws the bar's fill. This element is translated rather than
    /// the bar resized.
    /// </summary>
    public const string FillPartName = "QuestMeterFill";

    public const int FillMs = 320;

    /// <summary>
    /// A quest that has just shown its claimed state holds that state for a moment before the swipe
    /// carries it away, so the meter's advance there runs slower than the regular settle.
    /// </summary>
    public const int FillThroughMs = 520;

    private static readonly DependencyProperty StateProperty =
        DependencyProperty.RegisterAttached("State", typeof(MeterState), typeof(QuestMeterMotion), new PropertyMetadata(null));

    private sealed class MeterState
    {
        public double Shown = double.NaN;
        public object? Item;
        public bool FillThrough;
        public bool IsScheduled;
        public FrameworkElement? Fill;
    }

    /// <summary>
    /// Marks the meter so its next update fills through, using the longer duration, and schedules
    /// that update.
    /// </summary>
    public static void FillThroughNext(ProgressBar meter)
    {
        // A meter that was never enabled has no state and is ignored.
        if (meter.GetValue(StateProperty) is not MeterState state) return;
        state.FillThrough = true;
        Schedule(meter, state);
    }

    private static void OnIsEnabledChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
    {
        // Turning the property off does nothing; handlers stay attached.
        if (obj is not ProgressBar meter || args.NewValue is not bool enabled || !enabled) return;
        // A meter already carrying state keeps its handlers, so re-enabling never subscribes
        // twice.
        if (meter.GetValue(StateProperty) is not null) return;

        var state = new MeterState();
        meter.SetValue(StateProperty, state);
        meter.ValueChanged += OnValueChanged;
        meter.SizeChanged += OnSizeChanged;
    }

    /// <summary>
    /// Schedules an animated update; the scheduler prevents double-scheduling when several changes
    /// arrive in the same tick.
    /// </summary>
    private static void OnValueChanged(object sender, RangeBaseValueChangedEventArgs e)
    {
        if (sender is not ProgressBar meter || meter.GetValue(StateProperty) is not MeterState state) return;
        Schedule(meter, state);
    }

    private static void OnSizeChanged(object sender, SizeChangedEventArgs e)
    {
        if (sender is not ProgressBar meter || meter.GetValue(StateProperty) is not MeterState state) return;
        UpdateClip(meter, e.NewSize);
        // A new width changes every offset, so the fill is placed at once without animating.
        Update(meter, state, animate: false);
    }

    private static void Schedule(ProgressBar meter, MeterState state)
    {
        // Several value changes in one tick collapse into one update that reads the final value.
        if (state.IsScheduled) return;
        // TryEnqueue returns false when the queue rejects the work; the flag then stays clear so a
        // later change can schedule again.
        state.IsScheduled = meter.DispatcherQueue.TryEnqueue(() =>
        {
            state.IsScheduled = false;
            Update(meter, state, animate: true);
        });
    }

    private static void Update(ProgressBar meter, MeterState state, bool animate)
    {
        // The template part may not exist yet before the template applies, so the search repeats
        // on each update until found.
        state.Fill ??= FindFill(meter);
        if (state.Fill is null) return;

        var fraction = Fraction(meter);
        var width = (float)meter.ActualWidth;
        var previous = state.Shown;
        var fillThrough = state.FillThrough;
        // A change of DataContext means the card was recycled onto another item, so the meter
        // jumps instead of sliding from the old item's level.
        var swap = state.Item != meter.DataContext;
        // Recorded before any early exit below, so the next update starts from this level even
        // when this one jumps.
        state.Shown = fraction;
        // The slower fill-through applies to one update only and is consumed here whether or not
        // it animates.
        state.FillThrough = false;
        state.Item = meter.DataContext;

        // Animates only for a scheduled change on the same item with a known previous level and a
        // laid-out width; any failed condition, or an empty plan, falls through to the jump below.
        var keyFrames = animate && !swap && !double.IsNaN(previous) && width > 0 && QuestMotion.AnimationsEnabled &&
                        QuestMotionGate.IsArmedAround(meter)
            ? MeterSegments.Plan(previous, fraction, fillThrough)
            : [];

        ElementCompositionPreview.SetIsTranslationEnabled(state.Fill, true);
        Visual visual = ElementCompositionPreview.GetElementVisual(state.Fill);
        if (keyFrames.Count == 0)
        {
            // Stops a running slide so the jump is not overwritten by its remaining keyframes.
            visual.StopAnimation("Translation");
            visual.Properties.InsertVector3("Translation", Offset(fraction, width));
            return;
        }

        Compositor compositor = visual.Compositor;
        Vector3KeyFrameAnimation animation = compositor.CreateVector3KeyFrameAnimation();
        for (var i = 0; i < keyFrames.Count; i++)
        {
            // Only the last segment decelerates; earlier segments stay linear so the reveal does
            // not slow at each keyframe boundary.
            CompositionEasingFunction easing = i == keyFrames.Count - 1
                ? QuestMotion.Decelerate(compositor)
                : compositor.CreateLinearEasingFunction();
            animation.InsertKeyFrame(keyFrames[i].Progress, Offset(keyFrames[i].Fraction, width), easing);
        }
        animation.Duration = TimeSpan.FromMilliseconds(fillThrough ? FillThroughMs : FillMs);
        visual.StartAnimation("Translation", animation);
    }

    /// <summary>
    /// Translates the fill left by the part of the bar's width it does not cover.
    /// </summary>
    private static Vector3 Offset(double fraction, float width) => new(-(float)(1 - fraction) * width, 0, 0);

    private static double Fraction(RangeBase meter)
    {
        var range = meter.Maximum - meter.Minimum;
        // An empty or inverted range reads as zero; otherwise the value is clamped, e.g. Minimum
        // 0, Maximum 200, Value 50 gives 0.25.
        return range <= 0 ? 0 : Math.Clamp((meter.Value - meter.Minimum) / range, 0.0, 1.0);
    }

    /// <summary>
    /// Clips the bar to its own rounded shape, so the part of the fill translated past the near
    /// edge is cut by the bar's rounding rather than spilling past it.
    /// </summary>
    private static void UpdateClip(ProgressBar meter, Size size)
    {
        Visual bar = ElementCompositionPreview.GetElementVisual(meter);
        Compositor compositor = bar.Compositor;
        // Only the top-left radius is read, so all four corners are clipped with that one radius.
        var radius = (float)meter.CornerRadius.TopLeft;
        CompositionRoundedRectangleGeometry geometry = compositor.CreateRoundedRectangleGeometry();
        geometry.Size = new Vector2((float)size.Width, (float)size.Height);
        geometry.CornerRadius = new Vector2(radius, radius);
        bar.Clip = compositor.CreateGeometricClip(geometry);
    }

    private static FrameworkElement? FindFill(DependencyObject parent)
    {
        for (var i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
        {
            DependencyObject child = VisualTreeHelper.GetChild(parent, i);
            if (child is FrameworkElement element && element.Name == FillPartName) return element;
            if (FindFill(child) is { } found) return found;
        }
        return null;
    }
}
