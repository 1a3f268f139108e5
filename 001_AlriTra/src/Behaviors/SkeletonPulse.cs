/*
 * Attached IsEnabled property that makes a skeleton placeholder element pulse its opacity. Setting
 * the property wires Loaded and Unloaded handlers: loading starts a forever-repeating storyboard
 * kept in a private attached property, unloading stops it but keeps local opacity, and any change
 * to the property stops the pulse and clears local opacity before rewiring. The stored storyboard
 * is per element, so each element has at most one running pulse. When OS animations are off, a
 * fixed resting opacity is set instead of animating.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media.Animation;
using Windows.UI.ViewManagement;

namespace AlriTra.Behaviors;

/// <summary>
/// Owns child-list skeleton pulse animation. Attach to individual skeleton
/// shapes only (leaf children), never to their parents.
/// </summary>
public static class SkeletonPulse
{
    public static readonly DependencyProperty IsEnabledProperty =
        DependencyProperty.RegisterAttached(
            "IsEnabled",
            typeof(bool),
            typeof(SkeletonPulse),
            new PropertyMetadata(false, OnIsEnabledChanged));

    /// <summary>
    /// Holds the running storyboard per element; a non-null value marks the pulse as started so
    /// StartPulse will not begin a second one.
    /// </summary>
    private static readonly DependencyProperty PulseStoryboardProperty =
        DependencyProperty.RegisterAttached(
            "PulseStoryboard",
            typeof(Storyboard),
            typeof(SkeletonPulse),
            new PropertyMetadata(null));

    /// <summary>
    /// Shared UISettings instance, read on each start to check whether animations are enabled.
    /// </summary>
    private static readonly UISettings UiSettings = new();

    private const double RestingOpacity = 0.82;
    private const double LowOpacity = 0.55;
    private const double HighOpacity = 0.90;

    public static bool GetIsEnabled(DependencyObject obj)
    {
        return (bool)obj.GetValue(IsEnabledProperty);
    }

    public static void SetIsEnabled(DependencyObject obj, bool value)
    {
        obj.SetValue(IsEnabledProperty, value);
    }

    private static void OnIsEnabledChanged(
        DependencyObject obj,
        DependencyPropertyChangedEventArgs args)
    {
        if (obj is not FrameworkElement element)
        {
            return;
        }

        // Handlers are removed first so repeated enables never subscribe twice, and the old pulse
        // is stopped with local opacity cleared whether enabling or disabling.
        element.Loaded -= OnLoaded;
        element.Unloaded -= OnUnloaded;
        StopPulse(element, clearLocalOpacity: true);

        if (args.NewValue is bool enabled && enabled)
        {
            element.Loaded += OnLoaded;
            element.Unloaded += OnUnloaded;
            // An element that is already loaded will not raise Loaded again, so the pulse must
            // start immediately.
            if (element.IsLoaded)
            {
                StartPulse(element);
            }
        }
    }

    private static void OnLoaded(object sender, RoutedEventArgs args)
    {
        if (sender is FrameworkElement element)
        {
            StartPulse(element);
        }
    }

    private static void OnUnloaded(object sender, RoutedEventArgs args)
    {
        if (sender is FrameworkElement element)
        {
            // Local opacity is kept on unload; only changing the property clears it.
            StopPulse(element, clearLocalOpacity: false);
        }
    }

    private static void StartPulse(FrameworkElement element)
    {
        // Skips disabled elements and elements already pulsing, so repeated Loaded events never
        // stack storyboards.
        if (!GetIsEnabled(element) || GetPulseStoryboard(element) is not null)
        {
            return;
        }

        // Honor the OS "Animation effects" accessibility setting, evaluated
        // whenever the element mounts.
        if (!UiSettings.AnimationsEnabled)
        {
            element.Opacity = RestingOpacity;
            return;
        }

        // Each 700 ms half-cycle fades from 0.55 to 0.90 and auto-reverses, so one full pulse
        // takes 1.4 s.
        var animation = new DoubleAnimation
        {
            From = LowOpacity,
            To = HighOpacity,
            Duration = new Duration(TimeSpan.FromMilliseconds(700)),
            AutoReverse = true,
            RepeatBehavior = RepeatBehavior.Forever,
            EnableDependentAnimation = true,
            EasingFunction = new SineEase
            {
                EasingMode = EasingMode.EaseInOut,
            },
        };

        Storyboard.SetTarget(animation, element);
        Storyboard.SetTargetProperty(animation, "Opacity");

        var storyboard = new Storyboard();
        storyboard.Children.Add(animation);
        SetPulseStoryboard(element, storyboard);
        storyboard.Begin();
    }

    private static void StopPulse(FrameworkElement element, bool clearLocalOpacity)
    {
        var storyboard = GetPulseStoryboard(element);
        if (storyboard is not null)
        {
            storyboard.Stop();
            SetPulseStoryboard(element, null);
        }

        if (clearLocalOpacity)
        {
            element.ClearValue(UIElement.OpacityProperty);
        }
    }

    private static Storyboard? GetPulseStoryboard(DependencyObject obj)
    {
        return (Storyboard?)obj.GetValue(PulseStoryboardProperty);
    }

    private static void SetPulseStoryboard(DependencyObject obj, Storyboard? value)
    {
        obj.SetValue(PulseStoryboardProperty, value);
    }
}
