/*
 * Smaller break-timer contract: shared data, change event, run and settings fetch.
 */
namespace AlriTra.Contracts.Services;

public interface IBreakTimerTrackingService
{
    BreakTimerData Data { get; }
    event Action DataUpdated;

    void RunBreakTimer();
    void FetchSettings();
}
