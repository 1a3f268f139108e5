/*
 * Contract for a disposable start/stop worker that raises QueueDrained.
 */
namespace AlriTra.Core.Contracts.Services;

public interface IQueueProcessor : IDisposable
{
    void Start();
    void Stop();

    event Action QueueDrained;
}
