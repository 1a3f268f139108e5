/*
 * Lists recorded activity kinds: game or screen shutdowns for leaving the allowed time range or
 * using up the time limit, an authorized exit, and UNKNOWN. Each Description repeats its member
 * name.
 */
using System.Text.Json.Serialization;

namespace AlriTra.Core.Models.Usage
{
    /// <summary>
    /// Values follow declaration order, so the zero default is GAME_SHUTDOWN_OUT_OF_TIME_RANGE, not
    /// UNKNOWN.
    /// </summary>
    public enum ActivityType
    {
        [System.ComponentModel.Description("GAME_SHUTDOWN_OUT_OF_TIME_RANGE")]
        GAME_SHUTDOWN_OUT_OF_TIME_RANGE,

        [System.ComponentModel.Description("SCREEN_SHUTDOWN_OUT_OF_TIME_RANGE")]
        SCREEN_SHUTDOWN_OUT_OF_TIME_RANGE,

        [System.ComponentModel.Description("SCREEN_SHUTDOWN_OUT_OF_TIME_LIMIT")]
        SCREEN_SHUTDOWN_OUT_OF_TIME_LIMIT,

        [System.ComponentModel.Description("GAME_SHUTDOWN_OUT_OF_TIME_LIMIT")]
        GAME_SHUTDOWN_OUT_OF_TIME_LIMIT,

        [System.ComponentModel.Description("AUTHORIZED_EXIT")]
        AUTHORIZED_EXIT,

        [System.ComponentModel.Description("UNKNOWN")]
        UNKNOWN,
    }
}
