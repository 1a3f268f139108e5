/*
 * Holds maximum screen-time and game-time values as plain integers.
 */
namespace AlriTra.Core.Models.Usage;

public class UsageLimits
{
    public int MaxScreenTime { get; set; }
    public int MaxGameTime { get; set; }
}
