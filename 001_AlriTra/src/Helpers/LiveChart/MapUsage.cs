/*
 * Turns daily usage records into three aligned lists for a weekly chart: day names, screen hours
 * and game hours, ordered so the week ends on today. Each day starts at zero and takes its values
 * from the first record whose date falls on that weekday. Limit records can also be sorted so that
 * today comes first.
 */
using AlriTra.Core.Helpers.Time;
using AlriTra.Core.Models.Family;
using AlriTra.Core.Services.DTO.Usage;
using System.Runtime;

namespace AlriTra.Helpers.LiveChart;

using WeekMetrics = Dictionary<DayOfWeek, (double screenTime, double gameTime)>;
public static class MapUsage
{
    public static (List<string> weekDays, List<double> screenTime, List<double> gameTime) MapUsageToWeekDays(List<UsageDTO> usages)
    {
        List<DayOfWeek> days = SortedDays();

        var weekdayUsage = new WeekMetrics
        {
            [days[0]] = (0, 0),
            [days[1]] = (0, 0),
            [days[2]] = (0, 0),
            [days[3]] = (0, 0),
            [days[4]] = (0, 0),
            [days[5]] = (0, 0),
            [days[6]] = (0, 0),
        };

        weekdayUsage.Map(usages);

        // The Values are read in the order the keys were added, which lines the hours up with the
        // day labels.
        return (days.DaysToString(), weekdayUsage.Values.Select(x => x.screenTime).ToList(), weekdayUsage.Values.Select(x => x.gameTime).ToList());
    }
    public static List<DayOfWeek> SortedDays()
    {
        DayOfWeek today = DateTime.Now.DayOfWeek;
        // Saturday wraps to Sunday because Sunday is 0 in DayOfWeek.
        DayOfWeek tomorrow = today == DayOfWeek.Saturday ? DayOfWeek.Sunday : today + 1;
        // Days before tomorrow get seven added, so on a Wednesday the order is Thursday through
        // Saturday, then Sunday through Wednesday.
        return ((DayOfWeek[])Enum.GetValues(typeof(DayOfWeek))).OrderBy(d => d < tomorrow ? d + 7 : d).ToList();
    }

    public static UsageLimitByDay[] SortLimitsByDay(this UsageLimitByDay[] limits)
    {
        // Starts at today and appends the full week, then keeps seven: on a Wednesday that gives
        // Wednesday to Saturday, then Sunday to Tuesday. A Day string that matches no name gets -1
        // and sorts first.
        List<string> orderedDays = Enum.GetValues(typeof(DayOfWeek))
                                          .Cast<DayOfWeek>()
                                          .SkipWhile(d => d != DateTime.Now.DayOfWeek)
                                          .Concat(Enum.GetValues(typeof(DayOfWeek)).Cast<DayOfWeek>())
                                          .Take(7)
                                          .Select(d => d.ToString())
                                          .ToList();

        return limits.OrderBy(x => orderedDays.IndexOf(x.Day)).ToArray();
    }


    private static double MinutesToHours(this double minutes)
        => Math.Round(minutes / 60, 2);

    private static List<string> DaysToString(this List<DayOfWeek> days)
            => days.Select(x => x.ToString()).ToList();
    private static void Map(this WeekMetrics weekdayUsage, List<UsageDTO> usages)
    {
        foreach (var day in weekdayUsage.Keys)
        {
            // DateTime.Parse throws on an unreadable date, and later records that fall on the same
            // weekday are ignored.
            var usage = usages.FirstOrDefault(x => DateTime.Parse(x.Date).DayOfWeek == day);
            if (usage != null)
            {
                weekdayUsage[day] = (usage.ScreenTime.MinutesToHours(), usage.GameTime.MinutesToHours());
            }
        }
    }
}
