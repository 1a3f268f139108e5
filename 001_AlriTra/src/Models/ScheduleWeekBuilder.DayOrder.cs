using System;
using System.Collections.Generic;
using System.Linq;

namespace AlriTra.Models
{
    public static partial class ScheduleWeekBuilder
    {
        /// <summary>
        /// The days a conflict was collected on, put into week order (Monday first, see WeekOrder)
        /// so the conflict text lists them the way the week reads.
        /// </summary>
        private static IReadOnlyList<DayOfWeek> OrderDays(IEnumerable<DayOfWeek> days)
            => WeekOrder.Where(days.Contains).ToList();
    }
}
