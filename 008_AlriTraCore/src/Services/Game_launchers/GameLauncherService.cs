/*
 * Gathers installed games from six launcher services into one set, removes names listed as
 * untracked, and registers the remaining names with the custom game service. The scan runs once
 * from the constructor; ContainsTitle then compares titles against the collected names, using
 * exact, contained and prefix-with-separator matches on space-normalized text.
 */
using AlriTra.Core.Contracts.Services.AppData;
using AlriTra.Core.Contracts.Services.Game_Lunchers;
using AlriTra.Core.Models;

namespace AlriTra.Core.Services.Game_launchers;

public class GameLauncherService : IGameLauncherService
{
    private readonly ISteamService _steamService;
    private readonly IEpicGamesService _epicGamesService;
    private readonly IOriginService _originService;
    private readonly IBattleNetService _battleNetService;
    private readonly IGogGamesService _gogGamesService;
    private readonly IRiotGamesService _riotGamesService;
    
    private readonly ApplicationInsights.Core.Interfaces.ILoggerService _logger;
    
    private readonly ICustomGameService _customGameService;
    private readonly IUntrackedGameService _untrackedGameService;

    /// <summary>
    /// Filled only by SearchLaunchers and never cleared here, so another call adds its results to
    /// the earlier ones.
    /// </summary>
    private readonly HashSet<InstalledGame> _installedGames = new ();

    public GameLauncherService(
        ISteamService steamService,
        IEpicGamesService epicGamesService,
        IOriginService originService,
        IBattleNetService battleNetService,
        IGogGamesService gogGamesService,
        IRiotGamesService riotGamesService,
        ApplicationInsights.Core.Interfaces.ILoggerService logger,
        ICustomGameService customGameService,
        IUntrackedGameService untrackedGameService)
    {
        _logger = logger;
        _steamService = steamService;
        _epicGamesService = epicGamesService;
        _originService = originService;
        _battleNetService = battleNetService;
        _gogGamesService = gogGamesService;
        _riotGamesService = riotGamesService;
        _customGameService = customGameService;
        _untrackedGameService = untrackedGameService;

        // Runs the scan last, after all services are assigned, because SearchLaunchers reads them.
        SearchLaunchers();
    }

    public void SearchLaunchers()
    {
        try
        {
            // All six searches run before any union inside one try, so an exception from any of
            // them means nothing is added in that call; null results are treated as empty sets.
            IEnumerable<string> untrackedGames = _untrackedGameService.Get();

            HashSet<InstalledGame> steam = _steamService.SearchSteamGames() ?? [];
            HashSet<InstalledGame> epic = _epicGamesService.SearchEpicGames() ?? [];
            HashSet<InstalledGame> origin = _originService.SearchOriginGames() ?? [];
            HashSet<InstalledGame> battleNet = _battleNetService.SearchBattleNetGames() ?? [];
            HashSet<InstalledGame> gog = _gogGamesService.SearchGogGames() ?? [];
            HashSet<InstalledGame> riotGames = _riotGamesService.SearchRiotGames() ?? [];

            _installedGames.UnionWith(steam);
            _installedGames.UnionWith(epic);
            _installedGames.UnionWith(origin);
            _installedGames.UnionWith(battleNet);
            _installedGames.UnionWith(gog);
            _installedGames.UnionWith(riotGames);

            // Untracked names are compared to Name by exact, case-sensitive string equality.
            _installedGames.RemoveWhere(game => untrackedGames.Contains(game.Name));

            _customGameService.AddRange(_installedGames.Select(x => x.Name));
        }
        catch (Exception e)
        {
            _logger.LogException(new Exception("Error while searching for launchers", e));
        }
    }

    public bool ContainsTitle(string title)
    {
        if (string.IsNullOrWhiteSpace(title))
        {
            return false;
        }

        // Titles shorter than three characters after trimming and collapsing spaces are rejected,
        // so very short strings never match.
        string candidate = NormalizeTitle(title);
        if (candidate.Length < 3)
        {
            return false;
        }

        return _installedGames.Any(x =>
            !string.IsNullOrWhiteSpace(x.Name) && IsMeaningfulTitleMatch(candidate, x.Name));
    }

    private static bool IsMeaningfulTitleMatch(string candidate, string installedGameName)
    {
        string installed = NormalizeTitle(installedGameName);
        if (candidate.Length < 3 || installed.Length < 3)
        {
            return false;
        }

        if (candidate.Equals(installed, StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }

        // Covers windows like "Game Name - City" inside "Game Name - City Saga".
        if (installed.Contains(candidate, StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }

        // Covers official titles that add a subtitle after a recognized game name.
        return StartsWithGameName(candidate, installed);
    }

    /// <summary>
    /// Example: with gameName "Space Game", the title "Space Game - Chapter 2" leaves "- Chapter
    /// 2", which starts with '-', so the result is true; "Space Games" leaves "s", so the result is
    /// false; an identical title leaves nothing and is true.
    /// </summary>
    public static bool StartsWithGameName(string title, string gameName)
    {
        if (!title.StartsWith(gameName, StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }

        string suffix = title[gameName.Length..].TrimStart();
        if (suffix.Length == 0)
        {
            return true;
        }

        return suffix[0] is '(' or '-' or ':' or '[' or '{' or '|' or '–' or '—';
    }

    /// <summary>
    /// Only plain spaces are split and collapsed; tabs and other whitespace inside the text stay as
    /// they are.
    /// </summary>
    private static string NormalizeTitle(string value) =>
        string.Join(' ', value.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries));

    /// <summary>
    /// Returns the live set itself; the names and paths methods below build new sets on each call.
    /// </summary>
    public HashSet<InstalledGame> GetInstalledGames() =>
        _installedGames;

    public HashSet<string> GetInstalledGamesNames() =>
        _installedGames.Select(x => x.Name).ToHashSet();
    
    public HashSet<string> GetInstalledGamesPaths() =>
        _installedGames.Select(x => x.Path).ToHashSet();
}
