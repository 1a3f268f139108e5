/*
 * Shows a quest level summary, switching between Narrow and Wide visual states by width and
 * animating when the summary's level changes. Setting Level moves a PropertyChanged subscription
 * to the new summary and stores its current level as a baseline. Later level notifications are
 * compared with that baseline to pick the animations, and unloading drops the subscription.
 */
using System.ComponentModel;
using AlriTra.Models;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media.Animation;

namespace AlriTra.Views.Controls;

public sealed partial class QuestProgressHero : UserControl
{
    public static readonly DependencyProperty LevelProperty = DependencyProperty.Register(
        nameof(Level), typeof(QuestLevelSummary), typeof(QuestProgressHero), new PropertyMetadata(null, OnLevelChanged));

    private const double NarrowWidth = 860;

    private int? _lastLevel;

    private QuestLevelSummary? _subscribedLevel;

    public QuestProgressHero()
    {
        InitializeComponent();
        SizeChanged += OnSizeChanged;
        Loaded += OnLoaded;
        Unloaded += OnUnloaded;
    }

    public QuestLevelSummary? Level
    {
        get => (QuestLevelSummary?)GetValue(LevelProperty);
        set => SetValue(LevelProperty, value);
    }

    private void OnLoaded(object sender, RoutedEventArgs e) => UpdateWidthState();

    private void OnUnloaded(object sender, RoutedEventArgs e) => UnsubscribeLevel();

    private void OnSizeChanged(object sender, SizeChangedEventArgs e) => UpdateWidthState();

    private void UpdateWidthState()
    {
        // A width of 0, as before layout, counts as Wide; 700 gives Narrow, 860 gives Wide.
        var state = ActualWidth > 0 && ActualWidth < NarrowWidth ? "Narrow" : "Wide";
        VisualStateManager.GoToState(this, state, useTransitions: true);
    }

    private static void OnLevelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var self = (QuestProgressHero)d;
        // Detaching first stops a replaced summary from still triggering animations on this
        // control.
        self.UnsubscribeLevel();
        if (e.NewValue is QuestLevelSummary level)
        {
            self._subscribedLevel = level;
            level.PropertyChanged += self.OnLevelPropertyChanged;
            // The baseline means a freshly assigned summary does not animate; only later changes
            // do.
            self.SyncLevelBaseline(level);
        }
        else
        {
            self._lastLevel = null;
        }
    }

    private void UnsubscribeLevel()
    {
        if (_subscribedLevel is null) {
            return;
        }
        _subscribedLevel.PropertyChanged -= OnLevelPropertyChanged;
        _subscribedLevel = null;
    }

    private void SyncLevelBaseline(QuestLevelSummary level) => _lastLevel = level.Level;

    private void OnLevelPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName != nameof(QuestLevelSummary.Level) || sender is not QuestLevelSummary level) {
            return;
        }

        // With no baseline or an unchanged value nothing plays. Going from 3 to 4 seals the disc
        // and fills both meters, while going from 4 to 3 only seals.
        if (_lastLevel is { } last && last != level.Level) {
            QuestMotion.Seal(WideLevelDisc.Visibility == Visibility.Visible ? WideLevelDisc : NarrowLevelDisc, 380);
            if (level.Level > last)
            {
                QuestMeterMotion.FillThroughNext(WideXpMeter);
                QuestMeterMotion.FillThroughNext(NarrowXpMeter);
            }
        }

        // The baseline moves forward after every level notification, so each change is compared
        // with the one before it.
        _lastLevel = level.Level;
    }
}
