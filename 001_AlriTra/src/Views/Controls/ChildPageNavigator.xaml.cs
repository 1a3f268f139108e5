/*
 * A tab bar and child switcher for per-child pages. Tab clicks and switcher picks both call
 * NavigationService.NavigateTo with a view model's full type name as the page key and a
 * FamilyMemberCard as the parameter. The tabs are restyled from SelectedTab, the tab under the
 * pointer and the current theme. The tab row turns vertical when the control is narrower than the
 * visible tabs. A switcher flyout is rebuilt from FamilyMembers whenever that property, its
 * contents or ChildName change.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using AlriTra.Contracts.Services;
using AlriTra.Helpers;
using AlriTra.Models;
using AlriTra.ViewModels;
using Microsoft.UI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Thickness = Microsoft.UI.Xaml.Thickness;

namespace AlriTra.Views.Controls;

public sealed partial class ChildPageNavigator : UserControl
{
    /// <summary>
    /// A single static brush shared by every instance, used for the background and border of any
    /// tab that is neither active nor hovered.
    /// </summary>
    private static readonly Brush TransparentBrush = new SolidColorBrush(Colors.Transparent);
    /// <summary>
    /// The Summary, Schedule and Controls tabs are 114 wide and ChoreRewards is 132. This gives 474
    /// for all four tabs, or 360 when Controls is hidden.
    /// </summary>
    private const double TabButtonWidth = 114;
    private const double ChoreRewardsTabButtonWidth = 132;
    private const double TabChromePadding = 14;
    /// <summary>
    /// Key of the tab under the pointer, or null. It is compared case-insensitively against each
    /// tab key in SetTabStyle.
    /// </summary>
    private string? _hoveredTabKey;

    /// <summary>
    /// Holds a tab key ("Summary", "Schedule", "Controls", "ChoreRewards"), matched
    /// case-insensitively. The default empty string leaves no tab active, and any change restyles
    /// the tabs.
    /// </summary>
    public static readonly DependencyProperty SelectedTabProperty =
        DependencyProperty.Register(
            nameof(SelectedTab),
            typeof(string),
            typeof(ChildPageNavigator),
            new PropertyMetadata(string.Empty, OnSelectedTabChanged));

    /// <summary>
    /// A change rebuilds the switcher so its label shows the new name.
    /// </summary>
    public static readonly DependencyProperty ChildNameProperty =
        DependencyProperty.Register(
            nameof(ChildName),
            typeof(string),
            typeof(ChildPageNavigator),
            new PropertyMetadata(string.Empty, OnChildNameChanged));

    /// <summary>
    /// Sent as the navigation parameter by the tab click handlers; it has no change callback.
    /// </summary>
    public static readonly DependencyProperty MemberCardProperty =
        DependencyProperty.Register(
            nameof(MemberCard),
            typeof(FamilyMemberCard),
            typeof(ChildPageNavigator),
            new PropertyMetadata(null));

    /// <summary>
    /// When null, the tab clicks and switcher picks do nothing because both navigate through a
    /// null-conditional call.
    /// </summary>
    public static readonly DependencyProperty NavigationServiceProperty =
        DependencyProperty.Register(
            nameof(NavigationService),
            typeof(INavigationService),
            typeof(ChildPageNavigator),
            new PropertyMetadata(null));

    public static readonly DependencyProperty IsChildModeProperty =
        DependencyProperty.Register(
            nameof(IsChildMode),
            typeof(bool),
            typeof(ChildPageNavigator),
            new PropertyMetadata(false, OnIsChildModeChanged));

    /// <summary>
    /// The change callback moves the CollectionChanged subscription from the old collection to the
    /// new one, so edits to the list also refresh the switcher.
    /// </summary>
    public static readonly DependencyProperty FamilyMembersProperty =
        DependencyProperty.Register(
            nameof(FamilyMembers),
            typeof(ObservableCollection<FamilyMemberCard>),
            typeof(ChildPageNavigator),
            new PropertyMetadata(null, OnFamilyMembersChanged));

    public string SelectedTab
    {
        get => (string)GetValue(SelectedTabProperty);
        set => SetValue(SelectedTabProperty, value);
    }

    public string ChildName
    {
        get => (string)GetValue(ChildNameProperty);
        set => SetValue(ChildNameProperty, value);
    }

    public FamilyMemberCard MemberCard
    {
        get => (FamilyMemberCard)GetValue(MemberCardProperty);
        set => SetValue(MemberCardProperty, value);
    }

    public INavigationService NavigationService
    {
        get => (INavigationService)GetValue(NavigationServiceProperty);
        set => SetValue(NavigationServiceProperty, value);
    }

    public bool IsChildMode
    {
        get => (bool)GetValue(IsChildModeProperty);
        set => SetValue(IsChildModeProperty, value);
    }

    public ObservableCollection<FamilyMemberCard>? FamilyMembers
    {
        get => (ObservableCollection<FamilyMemberCard>?)GetValue(FamilyMembersProperty);
        set => SetValue(FamilyMembersProperty, value);
    }

    /// <summary>
    /// Each tab gets hover handlers keyed with the same strings that SelectedTab uses. Loaded
    /// reapplies layout, styles, child-mode visibility and the switcher, since ActualWidth is 0
    /// until the control is measured. Unloaded detaches the collection handler.
    /// </summary>
    public ChildPageNavigator()
    {
        InitializeComponent();
        ActualThemeChanged += OnActualThemeChanged;
        WireTabHover(SummaryButton, "Summary");
        WireTabHover(ScheduleButton, "Schedule");
        WireTabHover(ControlsButton, "Controls");
        WireTabHover(ChoreRewardsButton, "ChoreRewards");
        SizeChanged += (_, _) => ApplyResponsiveLayout();
        Loaded += (_, _) =>
        {
            ApplyResponsiveLayout();
            ApplyTabStyles();
            ApplyChildModeVisibility();
            SyncSwitcherSelection();
        };
        Unloaded += (_, _) =>
        {
            CleanupSubscriptions();
        };
    }

    private int VisibleTabCount => IsChildMode ? 3 : 4;

    /// <summary>
    /// This matches the widths of the visible buttons plus chrome padding. Non-child mode gives 474
    /// + 14 = 488; child mode, with Controls hidden, gives 360 + 14 = 374.
    /// </summary>
    private double MinHorizontalTabBarWidth =>
        (IsChildMode ? 360 : 474) + TabChromePadding;

    /// <summary>
    /// Example in non-child mode: at width 400, 400 &lt; 488, so the stack turns vertical, MaxWidth
    /// is unbounded and horizontal scrolling is off. At width 600 it stays horizontal, is capped at
    /// 600 and scrolls if needed. At width 0 (not yet measured) it does not wrap and is not capped.
    /// </summary>
    private void ApplyResponsiveLayout()
    {
        if (TabStack is null)
        {
            return;
        }

        var shouldWrap = ActualWidth > 0 && ActualWidth < MinHorizontalTabBarWidth;
        TabStack.Orientation = shouldWrap ? Orientation.Vertical : Orientation.Horizontal;
        TabBorder.HorizontalAlignment = HorizontalAlignment.Left;
        TabBorder.MaxWidth = shouldWrap || ActualWidth <= 0
            ? double.PositiveInfinity
            : ActualWidth;

        if (TabBorder.Child is ScrollViewer tabScrollViewer)
        {
            tabScrollViewer.HorizontalAlignment = HorizontalAlignment.Left;
            tabScrollViewer.HorizontalScrollBarVisibility = shouldWrap
                ? ScrollBarVisibility.Disabled
                : ScrollBarVisibility.Auto;
        }

        // Widths are reassigned on every pass, including Controls while it is collapsed.
        foreach (var button in new[] { SummaryButton, ScheduleButton, ControlsButton })
        {
            button.Width = TabButtonWidth;
            button.HorizontalAlignment = HorizontalAlignment.Left;
        }

        ChoreRewardsButton.Width = ChoreRewardsTabButtonWidth;
        ChoreRewardsButton.HorizontalAlignment = HorizontalAlignment.Left;
    }

    /// <summary>
    /// Exit clears the hover only if this button's key is still the hovered one. A late exit from
    /// the previous tab therefore cannot wipe the hover of a tab just entered.
    /// </summary>
    private void WireTabHover(Button button, string tabKey)
    {
        button.PointerEntered += (_, _) =>
        {
            _hoveredTabKey = tabKey;
            ApplyTabStyles();
        };
        button.PointerExited += (_, _) =>
        {
            if (string.Equals(_hoveredTabKey, tabKey, StringComparison.OrdinalIgnoreCase))
            {
                _hoveredTabKey = null;
                ApplyTabStyles();
            }
        };
    }

    /// <summary>
    /// The brushes are looked up against the current theme, so a theme change needs a restyle.
    /// </summary>
    private void OnActualThemeChanged(FrameworkElement sender, object args)
    {
        ApplyTabStyles();
    }

    private static void OnIsChildModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is ChildPageNavigator navigator)
        {
            navigator.ApplyChildModeVisibility();
        }
    }

    /// <summary>
    /// Relayout is needed here because the wrap threshold depends on IsChildMode.
    /// </summary>
    private void ApplyChildModeVisibility()
    {
        ControlsButton.Visibility = IsChildMode ? Visibility.Collapsed : Visibility.Visible;
        ApplyResponsiveLayout();
    }

    private static void OnSelectedTabChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is ChildPageNavigator navigator)
        {
            navigator.ApplyTabStyles();
        }
    }

    private static void OnChildNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is ChildPageNavigator navigator)
        {
            navigator.SyncSwitcherSelection();
        }
    }

    /// <summary>
    /// Unsubscribing from the old collection first keeps a replaced list from still triggering this
    /// control.
    /// </summary>
    private static void OnFamilyMembersChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not ChildPageNavigator navigator)
        {
            return;
        }

        if (e.OldValue is ObservableCollection<FamilyMemberCard> oldCollection)
        {
            oldCollection.CollectionChanged -= navigator.OnFamilyMembersCollectionChanged;
        }

        if (e.NewValue is ObservableCollection<FamilyMemberCard> newCollection)
        {
            newCollection.CollectionChanged += navigator.OnFamilyMembersCollectionChanged;
        }

        navigator.SyncSwitcherSelection();
    }

    private void OnFamilyMembersCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        SyncSwitcherSelection();
    }

    private void CleanupSubscriptions()
    {
        if (FamilyMembers is not null)
        {
            FamilyMembers.CollectionChanged -= OnFamilyMembersCollectionChanged;
        }
    }

    /// <summary>
    /// With a null or empty list, or exactly one member, only the plain name is shown and the
    /// flyout is removed. With two or more, the label takes ChildName and a new flyout is built
    /// listing every member, each item carrying its card in Tag. The flyout is rebuilt from scratch
    /// on every call.
    /// </summary>
    private void SyncSwitcherSelection()
    {
        if (ChildSwitcherButton is null)
        {
            return;
        }

        var members = FamilyMembers;
        if (members is null || members.Count == 0)
        {
            ChildSwitcherButton.Visibility = Visibility.Collapsed;
            ChildNameFallback.Visibility = Visibility.Visible;
            ChildSwitcherButton.Flyout = null;
            return;
        }

        var showSwitcher = members.Count > 1;

        ChildSwitcherButton.Visibility = showSwitcher ? Visibility.Visible : Visibility.Collapsed;
        ChildNameFallback.Visibility = showSwitcher ? Visibility.Collapsed : Visibility.Visible;

        if (!showSwitcher)
        {
            ChildSwitcherButton.Flyout = null;
            return;
        }

        ChildSwitcherLabel.Text = ChildName;

        var flyout = new MenuFlyout();
        foreach (var member in members)
        {
            var item = new MenuFlyoutItem
            {
                Text = member.Name,
                Tag = member
            };
            item.Click += OnChildSwitcherMenuItemClick;
            flyout.Items.Add(item);
        }

        ChildSwitcherButton.Flyout = flyout;
    }

    /// <summary>
    /// Picking the child already shown (names compared case-insensitively) does nothing. Otherwise
    /// it opens the page for the current tab with the picked card, so the same tab is kept across
    /// children. An empty or unknown SelectedTab falls back to the Summary page.
    /// </summary>
    private void OnChildSwitcherMenuItemClick(object sender, RoutedEventArgs e)
    {
        if (sender is not MenuFlyoutItem { Tag: FamilyMemberCard child })
        {
            return;
        }

        if (string.Equals(child.Name, ChildName, StringComparison.OrdinalIgnoreCase))
        {
            return;
        }

        var pageKey = SelectedTab switch
        {
            "Schedule" => typeof(ChildScheduleViewModel).FullName!,
            "Controls" => typeof(ChildControlsViewModel).FullName!,
            "ChoreRewards" => typeof(ChildQuestProgressViewModel).FullName!,
            _ => typeof(ChildSummaryViewModel).FullName!
        };

        NavigationService?.NavigateTo(pageKey, child);
    }

    /// <summary>
    /// Five brushes are resolved once per call and shared across the tabs. Inactive tabs fade to
    /// 0.72 opacity on the dark theme and 0.87 otherwise. The ChoreRewards tab is labelled
    /// "Quests", and button content is reset on every call.
    /// </summary>
    private void ApplyTabStyles()
    {
        var activePill = ResolveBrush("ChildPageNavActivePillBrush");
        var activePillBorder = ResolveBrush("ChildPageNavActivePillBorderBrush");
        var hover = ResolveBrush("ChildPageNavInactiveHoverBrush");
        var activeText = ResolveBrush("ChildPageNavActiveTextBrush");
        var inactiveText = ResolveBrush("ChildPageNavInactiveTextBrush");
        var inactiveOpacity = ActualTheme == ElementTheme.Dark ? 0.72 : 0.87;

        SetTabStyle(
            SummaryButton,
            "Summary",
            "Summary",
            activePill,
            activePillBorder,
            hover,
            activeText,
            inactiveText,
            inactiveOpacity);
        SetTabStyle(
            ScheduleButton,
            "Schedule",
            "Schedule",
            activePill,
            activePillBorder,
            hover,
            activeText,
            inactiveText,
            inactiveOpacity);
        SetTabStyle(
            ControlsButton,
            "Controls",
            "Controls",
            activePill,
            activePillBorder,
            hover,
            activeText,
            inactiveText,
            inactiveOpacity);
        SetTabStyle(
            ChoreRewardsButton,
            "ChoreRewards",
            "Quests",
            activePill,
            activePillBorder,
            hover,
            activeText,
            inactiveText,
            inactiveOpacity);
    }

    /// <summary>
    /// Active takes precedence over hover, since isHovered is false for the active tab. Example:
    /// SelectedTab "schedule" with the pointer on Summary gives Schedule the pill, a 1px border,
    /// the active text brush and opacity 1. Summary gets the hover brush, no border, the inactive
    /// text brush and opacity 1. Every other tab gets a transparent background at the inactive
    /// opacity.
    /// </summary>
    private void SetTabStyle(
        Button button,
        string tabKey,
        string label,
        Brush pillBrush,
        Brush pillBorderBrush,
        Brush hoverBrush,
        Brush activeTextBrush,
        Brush inactiveTextBrush,
        double inactiveOpacity)
    {
        var isActive = string.Equals(SelectedTab, tabKey, StringComparison.OrdinalIgnoreCase);
        var isHovered = !isActive && string.Equals(_hoveredTabKey, tabKey, StringComparison.OrdinalIgnoreCase);

        button.Content = label;
        button.Background = isActive
            ? pillBrush
            : isHovered
                ? hoverBrush
                : TransparentBrush;
        button.BorderBrush = isActive ? pillBorderBrush : TransparentBrush;
        button.BorderThickness = isActive ? new Thickness(1) : new Thickness(0);
        button.Foreground = isActive ? activeTextBrush : inactiveTextBrush;
        button.Opacity = isActive || isHovered ? 1 : inactiveOpacity;
    }

    /// <summary>
    /// Looks the key up through ThemeResourceHelper, passing this control.
    /// </summary>
    private Brush ResolveBrush(string key)
    {
        return ThemeResourceHelper.GetBrush(key, this);
    }

    /// <summary>
    /// Tab handlers only navigate, with MemberCard as the parameter; they do not set SelectedTab
    /// themselves.
    /// </summary>
    private void OnSummaryClick(object sender, RoutedEventArgs e)
    {
        NavigateTo(typeof(ChildSummaryViewModel).FullName!);
    }

    private void OnScheduleClick(object sender, RoutedEventArgs e)
    {
        NavigateTo(typeof(ChildScheduleViewModel).FullName!);
    }

    private void OnControlsClick(object sender, RoutedEventArgs e)
    {
        NavigateTo(typeof(ChildControlsViewModel).FullName!);
    }

    private void OnChoreRewardsClick(object sender, RoutedEventArgs e)
    {
        NavigateTo(typeof(ChildQuestProgressViewModel).FullName!);
    }

    private void NavigateTo(string pageKey)
    {
        NavigationService?.NavigateTo(pageKey, MemberCard);
    }
}
