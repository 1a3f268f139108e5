/*
 * Game-time warnings contract: IWarningsService plus a DataUpdated event.
 */
namespace AlriTra.Contracts.Services;

public interface IGameTimeWarningsService : IWarningsService
{
    event Action DataUpdated;
}
