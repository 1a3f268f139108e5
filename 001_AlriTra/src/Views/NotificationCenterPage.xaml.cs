using System.ComponentModel;
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using AlriTra.Contracts.Services;
using AlriTra.ViewModels;

namespace AlriTra.Views;

public sealed partial class NotificationCenterPage : Page
{
    public NotificationCenterViewModel ViewModel { get; }
    private readonly INotificationBadgeService? _badgeService;

    public NotificationCenterPage()
    {
        ViewModel = App.GetService<NotificationCenterViewModel>();
        _badgeService = App.GetService<INotificationBadgeService>();
        InitializeComponent();

        ViewModel.PropertyChanged += ViewModel_PropertyChanged;
        // Styles are applied once up front because PropertyChanged only fires on later filter
        // changes.
        UpdateFilterButtonStyles();
    }

    /// <summary>
    /// async void: an exception thrown by InitializeAsync is not caught here and reaches the
    /// dispatcher's unhandled-exception handling.
    /// </summary>
    protected override async void OnNavigatedTo(NavigationEventArgs e)
    {
        base.OnNavigatedTo(e);
        // Ensure the PropertyChanged subscription is in place regardless of whether
        // OnNavigatedFrom ran before this event.
        ViewModel.PropertyChanged -= ViewModel_PropertyChanged;
        ViewModel.PropertyChanged += ViewModel_PropertyChanged;
        UpdateFilterButtonStyles();
        // Rebinding here pairs with the null assignment on leaving, so the repeater is attached to
        // the collection again on every visit.
        NotificationsRepeater.ItemsSource = ViewModel.Notifications;
        await ViewModel.InitializeAsync();
    }

    protected override async void OnNavigatedFrom(NavigationEventArgs e)
    {
        base.OnNavigatedFrom(e);
        // Detach the PropertyChanged subscription so the view model no longer references this page.
        ViewModel.PropertyChanged -= ViewModel_PropertyChanged;
        // Clearing ItemsSource releases the repeater's hold on the view model's collection while
        // the page is off screen.
        NotificationsRepeater.ItemsSource = null;
        ViewModel.IsActive = false;
        ViewModel.DetachUi();
        
        // The badge service may resolve to null; then leaving the page skips the unread-count
        // refresh.
        if (_badgeService != null)
        {
            try
            {
                // Refresh the unread count.
                // Unread notifications are NOT bulk-marked here; the user must act or dismiss each individually.
                await _badgeService.RefreshUnreadCountAsync();
            }
            catch
            {
                // Best effort - badges will update on next refresh
            }
        }
    }

    private void ViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Only ActiveFilter changes restyle the pills.
        if (e.PropertyName == nameof(NotificationCenterViewModel.ActiveFilter))
        {
            UpdateFilterButtonStyles();
        }
    }

    private void UpdateFilterButtonStyles()
    {
        // Both keys must exist in Page.Resources; a missing key throws here.
        var activeStyle = (Style)Resources["FilterPillActiveStyle"];
        var inactiveStyle = (Style)Resources["FilterPillInactiveStyle"];

        AllFilterButton.Style = ViewModel.IsAllFilterActive ? activeStyle : inactiveStyle;
        TimeRequestsFilterButton.Style = ViewModel.IsTimeRequestsFilterActive ? activeStyle : inactiveStyle;
        LimitReachedFilterButton.Style = ViewModel.IsLimitReachedFilterActive ? activeStyle : inactiveStyle;
        QuestsFilterButton.Style = ViewModel.IsQuestsFilterActive ? activeStyle : inactiveStyle;
        FamilyFilterButton.Style = ViewModel.IsFamilyFilterActive ? activeStyle : inactiveStyle;
    }
}
