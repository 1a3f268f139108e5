/*
 * Contract for a break timer exposing its data, a change event, interval, duration, visibility and
 * display text.
 */
namespace AlriTra.Contracts.Services;

public interface IBreakTimerService
{
    BreakTimerData Data { get; }
    event Action DataUpdated;

    bool GetIsDisabled();
    void Run();
    string GenerateDisplayInfo();
    TimeSpan GetDuration();
    int GetInterval();
    bool GetIsBreakTimerVisible();
    void FetchActivationSettings();
    void CheckForBreak();
}
