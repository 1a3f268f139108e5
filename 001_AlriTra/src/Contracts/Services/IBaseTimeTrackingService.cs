/*
 * Contract for a time-tracking service holding usage data, raising TimeUpdated, starting and
 * stopping updates, fetching limits and evaluating enforcement.
 */
using AlriTra.Core.Models.Family;

namespace AlriTra.Contracts.Services;

public interface IBaseTimeTrackingService
{
    TimeUsageData Data { get; }
    event Action TimeUpdated;

    void StartTimeUpdates();
    void FetchTimeUsed();
    void StopTimeUpdates();
    /// <summary>
    /// Progress takes the time used, while the progress text update takes the limit.
    /// </summary>
    void UpdateTimeProgress(TimeSpan timeUsed);
    void UpdateTimeProgressText(TimeSpan timeLimit);
    void SyncTime();
    void UpdateTimeRange(TimeRange timeRange);
    Task GetLimits();
    /// <summary>
    /// Forces an immediate limit evaluation.
    /// </summary>
    void TriggerImmediateEvaluation();
    void EvaluateEnforcement();
}
