/*
 * Contract for game discovery across launchers, with a title check and set views of the installed
 * games, their names and their paths.
 */
namespace AlriTra.Core.Contracts.Services.Game_Lunchers;

public interface IGameLauncherService
{
    void SearchLaunchers();
    bool ContainsTitle(string title);
    HashSet<Models.InstalledGame> GetInstalledGames();
    HashSet<string> GetInstalledGamesNames();
    HashSet<string> GetInstalledGamesPaths();
}
