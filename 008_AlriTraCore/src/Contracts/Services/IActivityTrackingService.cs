/*
 * Records activities, lists them with a count defaulting to 20, clears them, and raises
 * ActivityAdded.
 */
using AlriTra.Core.Models.Usage;

namespace AlriTra.Core.Contracts.Services;

public interface IActivityTrackingService
{
    event EventHandler ActivityAdded;

    void TrackActivity(ActivityType activityType, string activityDetails);
    IEnumerable<ActivityLog> ListActivities(int count = 20);
    void ClearActivities();
}
