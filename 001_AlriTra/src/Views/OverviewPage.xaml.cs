/*
 * Code-behind for a page that binds to an overview view model and turns UI events into view-model
 * calls. Clicks and checks read a card object from the sender's Tag and pass it to view-model
 * methods or commands. A timer refreshes the parent overview only while the page is navigated to
 * and the main window is visible. Entrance animations for the chart and day rails are gated by
 * flags that navigation re-arms and that view-model change notifications re-check. Child rows
 * re-lay their grid when their width crosses a threshold.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Input;
using AlriTra.Models;
using AlriTra.ViewModels;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using Windows.Foundation;

namespace AlriTra.Views;

public sealed partial class OverviewPage : Page
{
    /// <summary>
    /// Row width below which the usage element moves under the name. For example, a width of 500
    /// stacks and 700 does not.
    /// </summary>
    private const double ChildRowStackBelowWidth = 582;
    private const double ChildRowColumnSpacing = 20;
    private const double ChildRowStackedColumnSpacing = 12;
    private const double ChildRowStackedRowSpacing = 10;
    private const double ChildRowNameColumnWidth = 150;
    private const int ChildRowNameColumn = 1;
    private const int ChildRowUsageColumn = 2;
    private const int ChildRowStackedUsageColumnSpan = 4;
    /// <summary>
    /// Stops double subscription, because both the constructor and OnNavigatedTo attach handlers.
    /// </summary>
    private bool _viewModelHandlersAttached;
    /// <summary>
    /// Merges bursts of change notifications into a single queued chart check.
    /// </summary>
    private bool _chartEntranceQueued;
    /// <summary>
    /// Child the chart last animated for, so it replays only when the selection changes. Null after
    /// navigation never equals the empty-string "no child" key, so the first loaded chart always
    /// animates.
    /// </summary>
    private string? _lastChartEntranceChildUserId;
    private bool _tableEntrancePending;
    private bool _familyEntrancePending;
    private readonly DispatcherTimer _parentOverviewRefreshTimer;

    public OverviewViewModel ViewModel { get; }

    public OverviewPage()
    {
        ViewModel = App.GetService<OverviewViewModel>();
        InitializeComponent();
        DataContext = this.ViewModel;
        // OnNavigatedFrom detaches these handlers, so OnNavigatedTo attaches them again. The guard
        // flag makes the constructor call and the first navigation call one subscription.
        AttachViewModelHandlers();
        // The timer is created once, and navigation and window visibility start and stop it.
        _parentOverviewRefreshTimer = new DispatcherTimer { Interval = ParentOverviewRefreshInterval };
        _parentOverviewRefreshTimer.Tick += ParentOverviewRefreshTimer_Tick;
    }

    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        base.OnNavigatedTo(e);
        // Re-arms the one-shot entrance animations each time the page is entered.
        _tableEntrancePending = true;
        _familyEntrancePending = true;
        _lastChartEntranceChildUserId = null;
        AttachViewModelHandlers();
        TryPlayFamilyEntrance();
        QueueChartEntrance();
        App.MainWindow.VisibilityChanged += OnWindowVisibilityChanged;
        // If the window is hidden now, OnWindowVisibilityChanged starts the timer once it becomes
        // visible.
        if (App.MainWindow.Visible)
        {
            _parentOverviewRefreshTimer.Start();
        }
    }

    protected override void OnNavigatedFrom(NavigationEventArgs e)
    {
        // Unsubscribing here stops a later visibility change from restarting the timer after the
        // page is left.
        App.MainWindow.VisibilityChanged -= OnWindowVisibilityChanged;
        _parentOverviewRefreshTimer.Stop();
        DetachViewModelHandlers();
        base.OnNavigatedFrom(e);
    }

    private async void OnWindowVisibilityChanged(object sender, WindowVisibilityChangedEventArgs args)
    {
        // Polling pauses while the window is hidden. On showing, it refreshes at once instead of
        // waiting a full interval.
        if (!args.Visible)
        {
            _parentOverviewRefreshTimer.Stop();
            return;
        }

        _parentOverviewRefreshTimer.Start();
        await ViewModel.RefreshParentOverviewAsync();
    }

    private async void ParentOverviewRefreshTimer_Tick(object sender, object e)
    {
        await ViewModel.RefreshParentOverviewAsync();
    }

    private void ChildCard_Checked(object sender, RoutedEventArgs e)
    {
        // The card bound to the item arrives through Tag, and any other sender is ignored.
        if ((sender as FrameworkElement)?.Tag is not FamilyMemberCard card)
        {
            return;
        }

        ViewModel.SelectChild(card.UserId);
    }

    private void AttachViewModelHandlers()
    {
        if (_viewModelHandlersAttached)
        {
            return;
        }

        ViewModel.WeeklyBarPoints.CollectionChanged += WeeklyBarPoints_CollectionChanged;
        ViewModel.PropertyChanged += ViewModel_PropertyChanged;
        _viewModelHandlersAttached = true;
    }

    private void DetachViewModelHandlers()
    {
        if (!_viewModelHandlersAttached)
        {
            return;
        }

        ViewModel.WeeklyBarPoints.CollectionChanged -= WeeklyBarPoints_CollectionChanged;
        ViewModel.PropertyChanged -= ViewModel_PropertyChanged;
        _viewModelHandlersAttached = false;
    }

    private void WeeklyBarPoints_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        QueueChartEntrance();
    }

    private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        // These properties are the inputs that TryPlayChartEntrance checks.
        if (e.PropertyName is nameof(OverviewViewModel.IsLoading)
            or nameof(OverviewViewModel.IsWeeklyUsageLoading)
            or nameof(OverviewViewModel.SelectedChild))
        {
            QueueChartEntrance();
        }

        // The `or` patterns all belong to one `is` test, so the whole check runs only while the
        // family entrance is still pending.
        if (_familyEntrancePending && e.PropertyName is nameof(OverviewViewModel.IsLoading)
            or nameof(OverviewViewModel.HasFamilyRail)
            or nameof(OverviewViewModel.FamilyRailLeftMinutes))
        {
            TryPlayFamilyEntrance();
        }
    }

    private void QueueChartEntrance()
    {
        if (_chartEntranceQueued)
        {
            return;
        }

        _chartEntranceQueued = true;
        // Low priority lets pending layout and binding updates for the new data run first. If
        // enqueuing fails, the flag is cleared so a later call can queue again.
        if (!DispatcherQueue.TryEnqueue(Microsoft.UI.Dispatching.DispatcherQueuePriority.Low, () =>
        {
            // Cleared before playing, so a change raised during playback can queue another check.
            _chartEntranceQueued = false;
            TryPlayChartEntrance();
        }))
        {
            _chartEntranceQueued = false;
        }
    }

    private void TryPlayFamilyEntrance()
    {
        // Plays at most once per navigation, and only after loading ends and the rail is shown.
        if (!_familyEntrancePending || ViewModel.IsLoading || !ViewModel.HasFamilyRail)
        {
            return;
        }

        _familyEntrancePending = false;
        FamilyDayRail.PlayEntrance();
    }

    private void TryPlayChartEntrance()
    {
        // No animation runs while data is loading or when there are no bars to animate.
        if (ViewModel.IsLoading || ViewModel.IsWeeklyUsageLoading || ViewModel.WeeklyBarPoints.Count == 0)
        {
            return;
        }

        var childUserId = ViewModel.SelectedChild?.UserId ?? string.Empty;
        // Case-insensitive, so a selection change from "A" to "a" counts as the same child and
        // does not replay.
        if (string.Equals(_lastChartEntranceChildUserId, childUserId, StringComparison.OrdinalIgnoreCase))
        {
            return;
        }

        _lastChartEntranceChildUserId = childUserId;
        WeeklyChart.PlayEntrance();
    }

    private async void ApproveRequest_Click(object sender, RoutedEventArgs e)
    {
        await SyncPendingRequestAndAct(sender, ViewModel.ApproveRequestFromPageCommand);
    }

    private async void DenyRequest_Click(object sender, RoutedEventArgs e)
    {
        await SyncPendingRequestAndAct(sender, ViewModel.DenyRequestFromPageCommand);
    }

    /// <summary>
    /// Syncs the selected child and selects the request before acting. The command runs only if the
    /// view model's selection is this exact card object, so a different instance, such as a
    /// reloaded copy, skips the action.
    /// </summary>
    private async Task SyncPendingRequestAndAct(object sender, IAsyncRelayCommand<PendingRequestCard> command)
    {
        if (sender is not FrameworkElement fe || fe.Tag is not PendingRequestCard card)
        {
            return;
        }

        await ViewModel.SyncSelectedChildAndFindPendingRequestAsync(card.RequestId);
        ViewModel.SelectPendingRequest(card.RequestId);
        if (ReferenceEquals(ViewModel.SelectedPendingRequest, card))
        {
            command.Execute(card);
        }
    }

    private void ModifyScopeDaily_Checked(object sender, RoutedEventArgs e) => SetGrantScope(sender, "Daily");
    private void ModifyScopeWeekly_Checked(object sender, RoutedEventArgs e) => SetGrantScope(sender, "Weekly");
    private void ModifyScopeBoth_Checked(object sender, RoutedEventArgs e) => SetGrantScope(sender, "Both");

    /// <summary>
    /// Static because it only forwards the scope text to the card taken from Tag.
    /// </summary>
    private static void SetGrantScope(object sender, string scope)
    {
        if ((sender as FrameworkElement)?.Tag is PendingRequestCard card)
        {
            card.SetGrantScope(scope);
        }
    }

    private async void ApplyModifyRequest_Click(object sender, RoutedEventArgs e)
    {
        if (sender is not Button button || button.Tag is not PendingRequestCard card)
        {
            return;
        }

        // Skips the click while an earlier modify is still running.
        if (ViewModel.ModifyRequestCommand.IsRunning)
        {
            return;
        }

        // Find the minutes value from the NumberBox in the parent panel
        var container = button.Parent as Microsoft.UI.Xaml.Controls.Panel;
        // The minutes input is found by searching the button's parent panel, not by name.
        var numberBox = container is not null ? FindNumberBox(container) : null;
        // An empty NumberBox reports NaN. Values below 1 are rejected, and the int cast truncates,
        // so 12.7 sends 12.
        if (numberBox is null || double.IsNaN(numberBox.Value) || numberBox.Value < 1)
        {
            return;
        }

        // The button stays disabled for the whole await, and finally re-enables it even if the
        // command throws.
        button.IsEnabled = false;
        try
        {
            await ViewModel.ModifyRequestCommand.ExecuteAsync((card, (int)numberBox.Value));
        }
        finally
        {
            button.IsEnabled = true;
        }
    }

    private static Microsoft.UI.Xaml.Controls.NumberBox? FindNumberBox(Microsoft.UI.Xaml.Controls.Panel panel)
    {
        // Depth-first in child order, returning the first NumberBox found, or null if none exists.
        foreach (var child in panel.Children)
        {
            if (child is Microsoft.UI.Xaml.Controls.NumberBox nb)
            {
                return nb;
            }
            if (child is Microsoft.UI.Xaml.Controls.Panel inner)
            {
                var found = FindNumberBox(inner);
                if (found is not null)
                {
                    return found;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// These row-level handlers reuse the menu-item handlers with the same sender and args.
    /// </summary>
    private void ChildCard_ChangeRole_Click(object sender, RoutedEventArgs e) => ChangeRoleMenuItem_Click(sender, e);

    private void ChildCard_Rename_Click(object sender, RoutedEventArgs e) => RenameMenuItem_Click(sender, e);

    private void ChildCard_RemoveMember_Click(object sender, RoutedEventArgs e) => RemoveMenuItem_Click(sender, e);

    private void ViewProfile_Click(object sender, RoutedEventArgs e)
    {
        if ((sender as FrameworkElement)?.Tag is not FamilyMemberCard card)
        {
            return;
        }

        ViewModel.ViewProfileCommand.Execute(card);
    }

    private void EditSchedule_Click(object sender, RoutedEventArgs e)
    {
        if ((sender as FrameworkElement)?.Tag is not FamilyMemberCard card)
        {
            return;
        }

        ViewModel.EditScheduleCommand.Execute(card);
    }

    private void AddTime_Click(object sender, RoutedEventArgs e)
    {
        if ((sender as FrameworkElement)?.Tag is not FamilyMemberCard card)
        {
            return;
        }

        ViewModel.OpenChildControlsCommand.Execute(card);
    }

    private void ChildRow_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        // A direct cast, so this handler must be attached to a Grid.
        var grid = (Microsoft.UI.Xaml.Controls.Grid)sender;
        if (grid.FindName("ChildRowUsage") is not FrameworkElement usage)
        {
            return;
        }

        // Below the threshold, for example at 500, the name column becomes star width and the
        // usage column collapses to 0. Usage then moves to row 1, column 1, spanning 4 columns. At
        // 700, names get 150 and usage takes the star column in row 0.
        var stackBelowWidth = e.NewSize.Width < ChildRowStackBelowWidth;
        grid.ColumnSpacing = stackBelowWidth ? ChildRowStackedColumnSpacing : ChildRowColumnSpacing;
        grid.RowSpacing = stackBelowWidth ? ChildRowStackedRowSpacing : 0;
        grid.ColumnDefinitions[ChildRowNameColumn].Width = stackBelowWidth
            ? new GridLength(1, GridUnitType.Star)
            : new GridLength(ChildRowNameColumnWidth);
        grid.ColumnDefinitions[ChildRowUsageColumn].Width = stackBelowWidth
            ? new GridLength(0)
            : new GridLength(1, GridUnitType.Star);

        Microsoft.UI.Xaml.Controls.Grid.SetRow(usage, stackBelowWidth ? 1 : 0);
        Microsoft.UI.Xaml.Controls.Grid.SetColumn(usage, stackBelowWidth ? ChildRowNameColumn : ChildRowUsageColumn);
        Microsoft.UI.Xaml.Controls.Grid.SetColumnSpan(usage, stackBelowWidth ? ChildRowStackedUsageColumnSpan : 1);
    }

    private void TableRail_Loaded(object sender, RoutedEventArgs e)
    {
        // Each rail loaded while the flag is pending animates, and later loads such as recycled
        // rows do not.
        if (!_tableEntrancePending || sender is not Controls.DayRail rail)
        {
            return;
        }

        rail.PlayEntrance();
        // Cleared at low priority so that every rail loaded in the same pass still sees the flag
        // as pending.
        DispatcherQueue.TryEnqueue(Microsoft.UI.Dispatching.DispatcherQueuePriority.Low, () =>
        {
            _tableEntrancePending = false;
        });
    }

    private void ChildCard_ReviewQuests_Click(object sender, RoutedEventArgs e)
    {
        if ((sender as FrameworkElement)?.Tag is not FamilyMemberCard card)
        {
            return;
        }

        ViewModel.ReviewQuestsCommand.Execute(card);
    }

    private void RetryLoad_Click(object sender, RoutedEventArgs e)
    {
        // The retry command takes no parameter.
        ViewModel.RetryLoadCommand.Execute(null);
    }
}
