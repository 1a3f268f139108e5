using System.Security.Claims;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using AlriTra.Core.Models.Usage;
using AlriTra.Core.Contracts.Services;

namespace AlriTra.Core.Services;

/// <summary>
/// The activity list lives only in memory and is lost when the process restarts. List&lt;T&gt; is
/// not thread safe, so tracking and listing from different threads at the same time can fail.
/// </summary>
public class ActivityTrackingService : ObservableObject, IActivityTrackingService
{
    private readonly List<ActivityLog> _activityLogs = new();

    // The event is fired when a new activity is added.
    public event EventHandler? ActivityAdded;

    public void TrackActivity(ActivityType activityType, string activityDetails)
    {
        // Create a new activity log.
        ActivityLog activityLog = new()
        {
            ActivityType = activityType,
            ActivityDetails = activityDetails,
            ActivityTime = DateTime.Now
        };

        // Add the activity to the collection.
        _activityLogs.Add(activityLog);

        // Raise the event.
        ActivityAdded?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// With count 0 or less, an empty sequence is returned. The result is lazy, so enumerating it
    /// while TrackActivity adds an entry can throw InvalidOperationException.
    /// </summary>
    public IEnumerable<ActivityLog> ListActivities(int count = 20)
    {
        // Order by descending order of activity time and take the specified number of logs.
        return _activityLogs.OrderByDescending(log => log.ActivityTime).Take(count);
    }

    public void ClearActivities()
    {
        _activityLogs.Clear();
    }
}
