/*
 * Pairs one game-time session with one screen-time session for a user.
 */
namespace AlriTra.SharedContracts.DTOs.V2.Usage;

public class UsageSessionsDTO
{
    public string UserId {get; set;}
    public UsageSessionDTO GameTimeUsage {get; set;}
    public UsageSessionDTO ScreenTimeUsage {get; set;}
}
