using AlriTra.Contracts.Services;
using AlriTra.Core.Contracts.Services.AppData;

namespace AlriTra.Services;

/// <summary>
/// The user's choices of which apps count as games, kept in the title lists: tracking a title adds
/// it to the custom games and takes it off the untracked ones, untracking does the reverse. An
/// untracked title is never a game.
/// </summary>
public class GameRepository : IGameRepository
{
    private readonly IGamesService _gamesService;
    private readonly ICustomGameService _customGameService;
    private readonly IUntrackedGameService _untrackedGameService;

    public GameRepository(
        IGamesService gamesService,
        ICustomGameService customGameService,
        IUntrackedGameService untrackedGameService)
    {
        _gamesService = gamesService;
        _customGameService = customGameService;
        _untrackedGameService = untrackedGameService;
    }

    public Task TrackGame(string game)
    {
        _untrackedGameService.Remove(game);
        _customGameService.Add(game);
        return Task.CompletedTask;
    }

    public Task UntrackGame(string game)
    {
        _customGameService.Remove(game);
        _untrackedGameService.Add(game);
        return Task.CompletedTask;
    }

    public bool IsGame(string game)
        => !_untrackedGameService.Contains(game)
           && (_customGameService.Contains(game) || _gamesService.Contains(game));

    public HashSet<string> GetAllTrackedGames(List<string> activeApps)
        => activeApps.Where(IsGame).ToHashSet(StringComparer.OrdinalIgnoreCase);

    public IEnumerable<string> GetAllTrackedGames(string[] activeApps)
        => activeApps.Where(IsGame);
}
