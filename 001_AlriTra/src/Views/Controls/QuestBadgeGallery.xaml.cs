/*
 * Plays a seal animation on a badge's element when that badge of the bound Level newly becomes
 * earned. Setting Level drops the previous level's handlers and cached state, then hooks the badge
 * collection and each badge's PropertyChanged. Badges that are already earned have their keys
 * recorded without animating. The repeater's element-prepared callback maps badge keys to their
 * realized elements, and unloading detaches the handlers.
 */
using System.Collections.Specialized;
using AlriTra.Models;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace AlriTra.Views.Controls;

public sealed partial class QuestBadgeGallery : UserControl
{
    public static readonly DependencyProperty LevelProperty = DependencyProperty.Register(
        nameof(Level),
        typeof(QuestLevelSummary),
        typeof(QuestBadgeGallery),
        new PropertyMetadata(null, OnLevelChanged));
    public static readonly DependencyProperty SeeAllCommandProperty = DependencyProperty.Register(
        nameof(SeeAllCommand),
        typeof(System.Windows.Input.ICommand),
        typeof(QuestBadgeGallery),
        new PropertyMetadata(null));
    private QuestLevelSummary? _subscribedLevel;
    /// <summary>
    /// Keys already counted as earned; a failed Add in OnBadgePropertyChanged suppresses a repeat
    /// animation.
    /// </summary>
    private readonly HashSet<string> _earnedKeys = new(StringComparer.Ordinal);
    /// <summary>
    /// Holds the latest element prepared for each key, overwritten when the repeater prepares an
    /// element again, and emptied only when Level changes.
    /// </summary>
    private readonly Dictionary<string, FrameworkElement> _badgeElements = new(StringComparer.Ordinal);

    public QuestBadgeGallery()
    {
        InitializeComponent();
        Unloaded += OnUnloaded;
    }

    public QuestLevelSummary? Level
    {
        get => (QuestLevelSummary?)GetValue(LevelProperty);
        set => SetValue(LevelProperty, value);
    }

    public System.Windows.Input.ICommand? SeeAllCommand
    {
        get => (System.Windows.Input.ICommand?)GetValue(SeeAllCommandProperty);
        set => SetValue(SeeAllCommandProperty, value);
    }

    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
        UnsubscribeBadges();
    }

    private static void OnLevelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var gallery = (QuestBadgeGallery)d;
        gallery.UnsubscribeBadges();
        gallery._badgeElements.Clear();
        gallery._earnedKeys.Clear();

        // A null level leaves the gallery cleared with nothing subscribed.
        if (e.NewValue is not QuestLevelSummary level) return;

        gallery._subscribedLevel = level;
        level.Badges.CollectionChanged += gallery.OnBadgesCollectionChanged;
        gallery.SubscribeBadges(level.Badges);
    }

    private void UnsubscribeBadges()
    {
        if (_subscribedLevel is null) return;
        _subscribedLevel.Badges.CollectionChanged -= OnBadgesCollectionChanged;
        UnsubscribeBadges(_subscribedLevel.Badges);
        _subscribedLevel = null;
    }

    private void OnBadgesCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // Removed badges lose their handler, but their keys stay in _earnedKeys.
        if (e.OldItems is not null) UnsubscribeBadges(e.OldItems.Cast<QuestBadge>());
        if (e.NewItems is not null) SubscribeBadges(e.NewItems.Cast<QuestBadge>());
    }

    private void SubscribeBadges(IEnumerable<QuestBadge> badges)
    {
        foreach (var b in badges)
        {
            b.PropertyChanged += OnBadgePropertyChanged;
            if (b.Earned) _earnedKeys.Add(b.Key);
        }
    }

    private void UnsubscribeBadges(IEnumerable<QuestBadge> badges)
    {
        foreach (var b in badges)
            b.PropertyChanged -= OnBadgePropertyChanged;
    }

    private void OnBadgeElementPrepared(ItemsRepeater sender, ItemsRepeaterElementPreparedEventArgs args)
    {
        // The index guard skips elements whose index is past the current badge count.
        if (args.Element is not FrameworkElement fe || Level is null || args.Index >= Level.Badges.Count) return;
        _badgeElements[Level.Badges[args.Index].Key] = fe;
    }

    private void OnBadgePropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName != nameof(QuestBadge.Earned) || sender is not QuestBadge badge || !badge.Earned) return;
        // If Earned goes true, false, then true again, the key is already present, so only the
        // first change animates.
        if (!_earnedKeys.Add(badge.Key)) return;
        if (_badgeElements.TryGetValue(badge.Key, out var fe))
            QuestMotion.Seal(fe, 380);
    }
}
