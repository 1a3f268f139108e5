/*
 * A user's game-time and screen-time sessions, held as two separate arrays.
 */
namespace AlriTra.SharedContracts.DTOs.V2.Usage;

public class UsageSessionsListDTO
{
    public string UserId {get; set;}
    public UsageSessionDTO[] GameTimeUsages {get; set;}
    public UsageSessionDTO[] ScreenTimeUsages{get; set;}
}
