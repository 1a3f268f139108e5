/*
 * Contract for the screen-time tracker, adding nothing to the base tracking contract.
 */
namespace AlriTra.Contracts.Services;

public interface IScreenTimeTrackingService : IBaseTimeTrackingService
{
}
