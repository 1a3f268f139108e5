using AlriTra.Contracts.Services;

namespace AlriTra.Services;

/// <summary>
/// Delivers each published message to every subscriber that implements ISubscriber for its type,
/// on the publisher's thread.
/// </summary>
public class EventAggregatorService : IEventAggregatorService
{
    private readonly List<object> _subscribers = new();
    private readonly object _lock = new();

    public void Publish<TMessage>(TMessage message)
    {
        // Handlers run outside the lock, so one may subscribe or unsubscribe while it handles.
        ISubscriber<TMessage>[] handlers;
        lock (_lock)
        {
            handlers = _subscribers.OfType<ISubscriber<TMessage>>().ToArray();
        }

        foreach (var handler in handlers)
        {
            handler.OnEvent(message);
        }
    }

    public void Subscribe(object subscriber)
    {
        lock (_lock)
        {
            if (!_subscribers.Contains(subscriber))
            {
                _subscribers.Add(subscriber);
            }
        }
    }

    public void Unsubscribe(object subscriber)
    {
        lock (_lock)
        {
            _subscribers.Remove(subscriber);
        }
    }
}
