/*
 * Contract that tests whether a time falls inside a TimeRange or inside an explicit start and end
 * pair.
 */
using AlriTra.Core.Models.Family;

namespace AlriTra.Core.Contracts.Services;

public interface ITimeRangeChecker
{
    public bool IsTimeInRange(TimeRange timeRange);
    public bool IsTimeInRange(TimeOnly time, TimeOnly start, TimeOnly end);
}
