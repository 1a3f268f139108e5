/*
 * Contract for a disposable power-state watcher that raises Suspending and Resumed and exposes a
 * post-resume grace-period flag.
 */
namespace AlriTra.Core.Contracts.Services;

public interface IPowerStateMonitor : IDisposable
{
    bool IsInPostResumeGracePeriod { get; }

    event Action Suspending;
    event Action Resumed;

    void Start();
    void Stop();
}
