/*
 * Contract exposing screen time used and a parameterless call to update it.
 */
namespace AlriTra.Contracts.Services;

public interface IAppTimerService
{
    TimeSpan GetScreenTimeUsed();
    void SetScreenTimeUsed();
}
