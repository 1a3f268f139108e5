/*
 * Contract to track or untrack games, test names, and filter active apps down to tracked games.
 */
namespace AlriTra.Contracts.Services;

public interface IGameRepository
{
    Task TrackGame(string game);
    Task UntrackGame(string game);
    bool IsGame(string game);
    public HashSet<string> GetAllTrackedGames(List<string> activeApps);

    IEnumerable<string> GetAllTrackedGames(string[] activeApps);
}
