/*
 * Subscriber contract receiving messages of one type through OnEvent.
 */
namespace AlriTra.Contracts.Services;

public interface ISubscriber<TMessage>
    {
        void OnEvent(TMessage message);
    }
