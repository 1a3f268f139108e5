namespace AlriTra.Contracts.Services;

/// <summary>
/// Game-time specialisation of the base tracking contract; it adds no members of its own.
/// </summary>
public interface IGameTimeTrackingService : IBaseTimeTrackingService
{
}
