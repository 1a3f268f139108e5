/*
 * Names the days of the week starting with Monday, each with a Description equal to its name.
 */
using System.Text.Json.Serialization;

namespace AlriTra.Core.Models.Family
{
    /// <summary>
    /// Numbering follows declaration order, so (int)Day.Monday is 0, while (int)DayOfWeek.Monday is
    /// 1, and a direct cast between the two shifts days.
    /// </summary>
    public enum Day
    {
        [System.ComponentModel.Description("Monday")]
        Monday,
        [System.ComponentModel.Description("Tuesday")]
        Tuesday,
        [System.ComponentModel.Description("Wednesday")]
        Wednesday,
        [System.ComponentModel.Description("Thursday")]
        Thursday,
        [System.ComponentModel.Description("Friday")]
        Friday,
        [System.ComponentModel.Description("Saturday")]
        Saturday,
        [System.ComponentModel.Description("Sunday")]
        Sunday,
    }
}
