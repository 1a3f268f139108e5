/*
 * Contract for a scan that returns installed Battle.net games as a set.
 */
namespace AlriTra.Core.Contracts.Services.Game_Lunchers;

public interface IBattleNetService
{
    HashSet<Models.InstalledGame> SearchBattleNetGames();
}
