/*
 * Immutable, value-compared pair of a day label and its active flag.
 */
namespace AlriTra.Models;

public sealed record ScheduledBreakDayChip(string Label, bool IsActive);
