/*
 * Schedule conflicts: overlapping breaks, outside hours, fully consumed day.
 */
namespace AlriTra.Models;

public enum ScheduleConflictKind
{
    BreakOverlap,
    OutsideAllowedHours,
    DayFullyConsumed,
}
