/*
 * Disposable contract to set block states and run a game sweep immediately.
 */
namespace AlriTra.Contracts.Services;

public interface IGameKillSweepService : IDisposable
{
    void SetBlocked(bool isBlocked, bool isForceEnforcement);
    void SetBreakBlocked(bool isBlocked);
    void RunSweepNow();
}
