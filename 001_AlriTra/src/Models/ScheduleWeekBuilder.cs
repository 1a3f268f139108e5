using System;
using System.Collections.Generic;
using System.Linq;
using AlriTra.Core.Services.DTO.V2.Settings;
using AlriTra.Helpers;

namespace AlriTra.Models
{
    /// <summary>
    /// Turns the raw screen schedule plus the house rules into a week timeline, and
    /// finds the clashes worth warning about.
    ///
    /// A break that crosses midnight is placed on the day it starts and continues
    /// from zero on the next day.
    ///
    /// Allowed hours and breaks are kept as two separate sets, and "usable" time is
    /// the allowed time with the breaks taken out.
    /// </summary>
    public static partial class ScheduleWeekBuilder
    {
        private sealed record PlacedWindow(
            DayOfWeek Day,
            int Start,
            int End,
            string Title,
            HouseRuleDTO Rule,
            ScheduledTimeWindowDTO Source);

        public static ScheduleWeekModel Build(
            IReadOnlyList<DayScheduleItem> days,
            IReadOnlyList<HouseRuleDTO> rules,
            DayOfWeek today,
            string childName)
        {
            // With no day schedule at all, the rules are not looked at and the empty model is
            // returned.
            if (days.Count == 0)
            {
                return ScheduleWeekModel.Empty;
            }

            var allowed = BuildAllowedByDay(days);
            var placed = PlaceWindows(rules);

            var lanes = new List<ScheduleDayLane>();
            foreach (var day in WeekOrder)
            {
                // A day absent from the allowed map is treated as having no allowed time, not as
                // unrestricted.
                var dayAllowed = allowed.TryGetValue(day, out var set)
                    ? set
                    : Array.Empty<(int, int)>();

                // The bars include pieces carried over from the previous night. The label shows
                // the window's original start and end, not the part clipped to this day.
                var breaks = placed
                    .Where(w => w.Day == day)
                    .OrderBy(w => w.Start)
                    .Select(w => new ScheduleBreakBar(
                        w.Start,
                        w.End,
                        w.Title,
                        w.Rule,
                        $"{w.Title} · {Format(w.Source.Start)} – {Format(w.Source.End)}"))
                    .ToList();

                var breakSpans = breaks
                    .Select(b => (b.StartMinutes, b.EndMinutes))
                    .ToList();

                // Playable time is the allowed time with every break span on this day removed.
                var playable = TimelineGeometry.Subtract(dayAllowed, breakSpans);

                int allowedMinutes = TimelineGeometry.UnionMinutes(dayAllowed);
                int playableMinutes = TimelineGeometry.UnionMinutes(playable);

                lanes.Add(new ScheduleDayLane
                {
                    Day = day,
                    DayName = day.ToString(),
                    IsToday = day == today,
                    AllowedSegments = dayAllowed,
                    BreakBars = breaks,
                    OverlapSegments = TimelineGeometry.Intersections(breakSpans),
                    AllowedMinutes = allowedMinutes,
                    PlayableMinutes = playableMinutes,
                });
            }

            return new ScheduleWeekModel
            {
                Lanes = lanes,
                Conflicts = DetectConflicts(lanes, placed, allowed, childName),
            };
        }

        /// <summary>
        /// What screens are allowed on each day. A day with no windows at all means
        /// "unrestricted", which is spelt here as the full span rather than an
        /// absence.
        /// </summary>
        private static Dictionary<DayOfWeek, IReadOnlyList<(int start, int end)>> BuildAllowedByDay(
            IReadOnlyList<DayScheduleItem> days)
        {
            var result = new Dictionary<DayOfWeek, IReadOnlyList<(int, int)>>();

            for (int i = 0; i < days.Count; i++)
            {
                // Entries whose day name does not parse are skipped, and so do not appear in the
                // result.
                if (!Enum.TryParse<DayOfWeek>(days[i].DayName, ignoreCase: true, out var day))
                {
                    continue;
                }

                var windows = days[i].ScreenWindows;
                if (windows.Count == 0)
                {
                    // No windows means unrestricted, written as the whole day, 0 to 1440 minutes.
                    result[day] = new[] { (0, 1440) };
                    continue;
                }

                var spans = new List<(int, int)>();
                foreach (var w in windows)
                {
                    if (w.CrossesMidnight)
                    {
                        // Only the part before midnight is kept on this day. The rest is added to
                        // the next day in the second pass below. Example: 22:00–02:00 gives (1320,
                        // 1440) here and (0, 120) on the following day.
                        spans.Add((w.StartMinutes, 1440));
                    }
                    else
                    {
                        spans.Add((w.StartMinutes, w.EndMinutes));
                    }
                }
                result[day] = TimelineGeometry.Merge(spans);
            }

            // A window that wraps past midnight is continued on the next day
            // rather than dropped.
            foreach (var item in days)
            {
                if (!Enum.TryParse<DayOfWeek>(item.DayName, ignoreCase: true, out var current))
                {
                    continue;
                }

                var tails = item.ScreenWindows
                    .Where(w => w.CrossesMidnight && w.EndMinutes > 0)
                    .Select(w => (0, w.EndMinutes))
                    .ToList();
                if (tails.Count == 0)
                {
                    continue;
                }

                var next = NextDay(current);
                // A tail is merged only into a day that is itself in the input. A day missing from
                // the input gets no allowed time from the previous evening's window.
                if (result.TryGetValue(next, out var existing))
                {
                    result[next] = TimelineGeometry.Merge(existing.Concat(tails));
                }
            }

            return result;
        }

        /// <summary>
        /// Every enabled break window, expanded over the week. A window that crosses
        /// midnight is placed twice: the stretch before midnight on its start day,
        /// and the remainder right after midnight on the next day.
        /// </summary>
        private static List<PlacedWindow> PlaceWindows(IReadOnlyList<HouseRuleDTO> rules)
        {
            var placed = new List<PlacedWindow>();
            foreach (var rule in rules.Where(r => r.Enabled))
            {
                var windows = rule.Parameters?.ScheduledInterruption?.Windows;
                if (windows is null || windows.Count == 0)
                {
                    continue;
                }

                // A rule with a blank title is shown as "Break".
                var title = string.IsNullOrWhiteSpace(rule.Title) ? "Break" : rule.Title!;
                foreach (var window in windows)
                {
                    var parsedStart = AllowedHourWindow.TryParse(window.Start);
                    var parsedEnd = AllowedHourWindow.TryParse(window.End);
                    if (parsedStart is null || parsedEnd is null)
                    {
                        continue;
                    }

                    foreach (var day in DaysFor(window.Day))
                    {
                        // An end equal to the start also lands here, so it covers a whole day:
                        // 08:00–08:00 becomes (480, 1440) on its day and (0, 480) on the next.
                        if (parsedEnd > parsedStart)
                        {
                            placed.Add(new PlacedWindow(
                                day, parsedStart.Value, parsedEnd.Value, title, rule, window));
                        }
                        else
                        {
                            // Cross-midnight. The start day runs to midnight and the
                            // rest continues from zero on the next day.
                            placed.Add(new PlacedWindow(
                                day, parsedStart.Value, 1440, title, rule, window));

                            // A break ending at 00:00 stops exactly at midnight, so the next day
                            // gets no zero-length piece.
                            if (parsedEnd > 0)
                            {
                                placed.Add(new PlacedWindow(
                                    NextDay(day), 0, parsedEnd.Value, title, rule, window));
                            }
                        }
                    }
                }
            }
            return placed;
        }

        /// <summary>
        /// The days a break window applies to: every day for "Everyday", otherwise
        /// the one named day, or none when the name is not a day.
        /// </summary>
        private static IEnumerable<DayOfWeek> DaysFor(string? day)
        {
            // "Everyday" is matched ignoring case and expands to all seven days in WeekOrder. Any
            // other name that is not a day gives no days.
            if (string.Equals(day, "Everyday", StringComparison.OrdinalIgnoreCase))
            {
                return WeekOrder;
            }
            if (!Enum.TryParse<DayOfWeek>(day, ignoreCase: true, out var parsed))
            {
                return Array.Empty<DayOfWeek>();
            }
            return new[] { parsed };
        }

        /// <summary>
        /// The modulo wraps Saturday (6) round to Sunday (0).
        /// </summary>
        private static DayOfWeek NextDay(DayOfWeek day) => (DayOfWeek)(((int)day + 1) % 7);

        private static IReadOnlyList<ScheduleConflict> DetectConflicts(
            IReadOnlyList<ScheduleDayLane> lanes,
            IReadOnlyList<PlacedWindow> placed,
            IReadOnlyDictionary<DayOfWeek, IReadOnlyList<(int start, int end)>> allowed,
            string childName)
        {
            var conflicts = new List<ScheduleConflict>();
            conflicts.AddRange(DetectOverlaps(placed, childName));
            conflicts.AddRange(DetectOutsideAllowed(placed, allowed));
            conflicts.AddRange(DetectFullyConsumed(lanes));
            return conflicts;
        }

        /// <summary>
        /// Two breaks covering the same moment on the same day: the second break is
        /// silently eaten by the first, so the schedule shows two breaks and the
        /// child gets one.
        /// </summary>
        private static IEnumerable<ScheduleConflict> DetectOverlaps(
            IReadOnlyList<PlacedWindow> placed,
            string childName)
        {
            // One conflict per PAIR, however many days it spans.
            var byPair = new Dictionary<(string, string), (List<DayOfWeek> Days, PlacedWindow Earlier, PlacedWindow Later, int Start, int End)>();

            foreach (var group in placed.GroupBy(w => w.Day))
            {
                // Sorting by Start makes a never start after b, which is what lets a be called
                // Earlier and b Later. When starts are equal, the order from placed is kept.
                var windows = group.OrderBy(w => w.Start).ToList();
                for (int i = 0; i < windows.Count; i++)
                {
                    for (int j = i + 1; j < windows.Count; j++)
                    {
                        var a = windows[i];
                        var b = windows[j];

                        // Two pieces of the same break window are never a clash
                        // with each other.
                        if (ReferenceEquals(a.Source, b.Source))
                        {
                            continue;
                        }

                        var overlap = TimelineGeometry.Intersect((a.Start, a.End), (b.Start, b.End));
                        if (overlap is not (int overlapStart, int overlapEnd))
                        {
                            continue;
                        }

                        // The key ignores the window's Day. The same two breaks clashing on
                        // several days therefore collapse into one entry that lists all of those
                        // days.
                        var key = Key(a, b);
                        if (byPair.TryGetValue(key, out var existing))
                        {
                            if (!existing.Days.Contains(group.Key))
                            {
                                existing.Days.Add(group.Key);
                            }
                        }
                        else
                        {
                            // The overlap span is taken from the first day the pair is found.
                            // Later days only add their name, so the lost time reported comes from
                            // that first day.
                            byPair[key] = (
                                new List<DayOfWeek> { group.Key },
                                a, b,
                                overlapStart, overlapEnd);
                        }
                    }
                }
            }

            foreach (var entry in byPair.Values)
            {
                // Example: overlap 16:00–17:00 is 1020 - 960 = 60 minutes lost.
                int lost = entry.End - entry.Start;
                var days = OrderDays(entry.Days);

                yield return new ScheduleConflict(
                    ScheduleConflictKind.BreakOverlap,
                    $"{entry.Later.Title} overlaps {entry.Earlier.Title} on {DescribeDays(days)}",
                    $"Both breaks cover {Format(entry.Start)} – {Format(entry.End)}. " +
                        $"{childName} only sees one, and the overlap costs " +
                        $"{ScheduledBreakRow.FormatDuration(lost)} of play time.",
                    days,
                    BuildTrim(entry.Earlier, entry.Later));
            }
        }

        private static (string, string) Key(PlacedWindow a, PlacedWindow b)
        {
            string aKey = $"{a.Rule.Id}|{a.Source.Start}|{a.Source.End}";
            string bKey = $"{b.Rule.Id}|{b.Source.Start}|{b.Source.End}";
            // Normalised so A/B and B/A read the same, which also lets the dictionary
            // double as the "already reported" set.
            return string.CompareOrdinal(aKey, bKey) > 0 ? (bKey, aKey) : (aKey, bKey);
        }

        /// <summary>
        /// A proposed fix for an overlap. Trimming the later break so it starts where
        /// the earlier one ends resolves the clash WITHOUT deleting anything: the
        /// second break keeps its title and all its other days, it just stops
        /// running into the first. It is only offered when the later break runs on
        /// past the end of the earlier one, because otherwise the trimmed window
        /// would end at or before its start.
        /// </summary>
        private static ScheduleConflictFix? BuildTrim(PlacedWindow earlier, PlacedWindow later)
        {
            int trimTo = earlier.End;
            int laterEnd = later.End;
            // Example: earlier 15:00–16:00 (900–960), later 15:30–17:00 (930–1020). trimTo is 960
            // and 60 minutes remain, so "Trim to 16:00" is offered. If the later break ended at
            // 16:20, only 20 minutes would remain and no fix is offered.
            if (trimTo >= laterEnd)
            {
                return null;
            }
            // Less than 30 minutes left after the trim is not a break.
            if (laterEnd - trimTo < 30)
            {
                return null;
            }

            var newStart = AllowedHourWindow.Format(trimTo);
            // The fix names the later break by its rule and its original start and end strings,
            // and changes only the start. Its other days and its end stay as they were.
            return new ScheduleConflictFix(
                later.Rule,
                later.Source.Start,
                later.Source.End,
                newStart,
                $"Trim to {newStart}");
        }

        /// <summary>
        /// A break that falls entirely outside the hours screens are allowed, so it
        /// can never do anything.
        /// </summary>
        private static IEnumerable<ScheduleConflict> DetectOutsideAllowed(
            IReadOnlyList<PlacedWindow> placed,
            IReadOnlyDictionary<DayOfWeek, IReadOnlyList<(int start, int end)>> allowed)
        {
            var reported = new Dictionary<string, (List<DayOfWeek> Days, PlacedWindow Window)>();

            foreach (var window in placed)
            {
                var dayAllowed = allowed.TryGetValue(window.Day, out var set)
                    ? set
                    : Array.Empty<(int, int)>();

                // This is a half-open overlap test: a break that only touches an allowed span at
                // its edge counts as outside. A day with no allowed entry has an empty set, so
                // every break on it is reported.
                bool any = dayAllowed.Any(a => a.end > window.Start && a.start < window.End);
                if (any)
                {
                    continue;
                }

                // This is the same key shape as Key, so one break window reported on several days
                // becomes a single conflict.
                var key = $"{window.Rule.Id}|{window.Source.Start}|{window.Source.End}";
                if (reported.TryGetValue(key, out var entry))
                {
                    if (!entry.Days.Contains(window.Day))
                    {
                        entry.Days.Add(window.Day);
                    }
                }
                else
                {
                    reported[key] = (new List<DayOfWeek> { window.Day }, window);
                }
            }

            foreach (var entry in reported.Values)
            {
                var days = OrderDays(entry.Days);
                var w = entry.Window;
                yield return new ScheduleConflict(
                    ScheduleConflictKind.OutsideAllowedHours,
                    $"{w.Title} falls outside allowed hours on {DescribeDays(days)}",
                    $"The break covers {Format(w.Source.Start)} – {Format(w.Source.End)}, " +
                        "when nothing is allowed anyway, so it does nothing.",
                    days,
                    null);
            }
        }

        private static IEnumerable<ScheduleConflict> DetectFullyConsumed(IReadOnlyList<ScheduleDayLane> lanes)
        {
            var consumed = lanes
                .Where(l => l.AllowedMinutes > 0 && l.PlayableMinutes == 0 && l.BreakBars.Count > 0)
                .Select(l => l.Day)
                .ToList();
            if (consumed.Count == 0)
            {
                yield break;
            }
            yield return new ScheduleConflict(
                ScheduleConflictKind.DayFullyConsumed,
                $"No play time left on {DescribeDays(consumed)}",
                "Breaks cover the whole allowed window, so there is no time to play at all.",
                consumed,
                null);
        }

        private static string DescribeDays(IReadOnlyList<DayOfWeek> days)
            => days.Count switch
            {
                0 => "no days",
                1 => days[0].ToString(),
                2 => $"{days[0]} and {days[1]}",
                _ => $"{string.Join(", ", days.Take(days.Count - 1))} and {days[days.Count - 1]}",
            };

        private static string Format(string? value)
            => AlriTra.Core.Services.DTO.V2.Settings.TimeOnlyStringJsonConverter.Normalize(value);

        private static string Format(int minutes) => AllowedHourWindow.Format(minutes);

        /// <summary>
        /// The week runs Monday first, even though the enum numbers Sunday as 0. Lanes and
        /// "Everyday" expansion both follow this order.
        /// </summary>
        private static readonly DayOfWeek[] WeekOrder =
        {
            DayOfWeek.Monday,
            DayOfWeek.Tuesday,
            DayOfWeek.Wednesday,
            DayOfWeek.Thursday,
            DayOfWeek.Friday,
            DayOfWeek.Saturday,
            DayOfWeek.Sunday,
        };
    }
}
