/*
 * Screen-time warnings contract: IWarningsService plus a DataUpdated event.
 */
namespace AlriTra.Contracts.Services;

public interface IScreenTimeWarningsService : IWarningsService
{
    event Action DataUpdated;
}
