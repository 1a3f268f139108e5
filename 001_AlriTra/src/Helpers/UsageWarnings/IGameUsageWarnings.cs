namespace AlriTra.Helpers.UsageWarnings;

/// <summary>
/// The game-time flavour of <see cref="IUsageWarnings"/>.
/// </summary>
public interface IGameUsageWarnings : IUsageWarnings
{
}
