using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using AlriTra.Contracts.ViewModels;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Models.Usage;

namespace AlriTra.ViewModels;

/// <summary>
/// The parent's "Activity" page: the activities recorded on this device, newest first.
/// </summary>
public partial class ActivityLogViewModel : ObservableObject, INavigationAware
{
    private readonly IActivityTrackingService _activityTrackingService;

    public ActivityLogViewModel(IActivityTrackingService activityTrackingService)
    {
        _activityTrackingService = activityTrackingService;
    }

    public ObservableCollection<ActivityLog> Activities { get; } = [];

    public bool HasActivities => Activities.Count > 0;

    public void OnNavigatedTo(object parameter) => Refresh();

    /// <summary>
    /// The page holds nothing to release on leaving.
    /// </summary>
    public void OnNavigatedFrom()
    {
    }

    [RelayCommand]
    private void Refresh()
    {
        Activities.Clear();
        // The list is rebuilt from scratch on every refresh.
        foreach (var activity in _activityTrackingService.ListActivities().ToList())
        {
            Activities.Add(activity);
        }
        // Raised by hand because changes to Activities do not notify HasActivities.
        OnPropertyChanged(nameof(HasActivities));
    }

    [RelayCommand]
    private void Clear()
    {
        _activityTrackingService.ClearActivities();
        // Re-read after clearing so the page shows what the service now returns.
        Refresh();
    }
}
