/*
 * Contract for a disposable online-state watcher that raises ConnectivityChanged with the new
 * state.
 */
namespace AlriTra.Core.Contracts.Services;

public interface IConnectivityMonitor : IDisposable
{
    bool IsOnline { get; }

    event Action<bool> ConnectivityChanged;

    void Start();
    void Stop();
}
