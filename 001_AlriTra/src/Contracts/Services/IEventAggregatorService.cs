/*
 * Publish/subscribe hub contract: messages of any type go out to registered subscriber objects.
 */
namespace AlriTra.Contracts.Services;

public interface IEventAggregatorService
{
    public  void Publish<TMessage>(TMessage message);
    public  void Subscribe(object subscriber);
    public  void Unsubscribe(object subscriber);
}
