using System;
using System.Collections.Generic;
using System.Linq;
using AlriTra.Core.Services.DTO.V2.Settings;

namespace AlriTra.Models;

/// <summary>
/// An actionable remedy for a vetoed play window: move the break
/// <see cref="Rule"/> so that it starts at <see cref="NewStart"/>.
/// </summary>
public sealed record ScheduleConflictFix(
    HouseRuleDTO Rule, string WindowStart, string WindowEnd, string NewStart, string Label);

public sealed record ScheduleConflict(
    ScheduleConflictKind Kind,
    string Headline,
    string Detail,
    IReadOnlyList<DayOfWeek> Days,
    ScheduleConflictFix? Fix = null);

/// <summary>
/// A single breaks block, positioned in minutes from local midnight.
/// </summary>
public sealed record ScheduleBreakBar(
    int StartMinutes,
    int EndMinutes,
    string Title,
    HouseRuleDTO Rule,
    string Tooltip);

/// <summary>
/// One contiguous run of time and why it is how it is.
/// </summary>
public sealed record ScheduleAgendaBlock(
    int StartMinutes,
    int EndMinutes,
    ScheduleAgendaKind Kind,
    string Title);

/// <summary>One weekday's lane: the play windows plus the breaks that cut them.</summary>
public sealed class ScheduleDayLane
{
    public string DayName { get; init; } = string.Empty;

    public DayOfWeek Day { get; init; }

    /// <summary>Whether this lane is today.</summary>
    public bool IsToday { get; init; }

    /// <summary>Minutes left to play on this day, out of the allowed minutes.</summary>
    public int PlayableMinutes { get; init; }

    public int AllowedMinutes { get; init; }

    public string PlayableText => ScheduledBreakRow.FormatDuration(PlayableMinutes);

    /// <summary>Breaks cut this day's play below three quarters of the allowed minutes.</summary>
    public bool IsReduced =>
        AllowedMinutes > 0 && (PlayableMinutes == 0 || PlayableMinutes * 4 < AllowedMinutes * 3);

    public IReadOnlyList<ValueTuple<int, int>> AllowedSegments { get; init; } = [];

    public IReadOnlyList<ScheduleBreakBar> BreakBars { get; init; } = [];

    public IReadOnlyList<ValueTuple<int, int>> OverlapSegments { get; init; } = [];

    public IReadOnlyList<ScheduleAgendaBlock> BuildAgenda()
    {
        const int DayEnd = 24 * 60;
        // Every segment and break edge becomes a cut point, with midnight and 24:00 added so the
        // agenda always spans the whole day; for example, play 16:00–20:00 with a break
        // 18:00–18:30 gives cuts 0, 960, 1080, 1110, 1200, 1440.
        var boundaries = AllowedSegments.SelectMany(s => new[] { s.Item1, s.Item2 })
            .Concat(BreakBars.SelectMany(b => new[] { b.StartMinutes, b.EndMinutes }))
            .Append(0).Append(DayEnd).Distinct().Order().ToList();

        var blocks = new List<ScheduleAgendaBlock>();
        // With fewer than two distinct cut points the loop adds nothing, but midnight and 24:00
        // always supply two.
        for (var i = 0; i < boundaries.Count - 1; i++)
        {
            var block = Classify(boundaries[i], boundaries[i + 1]);
            // Neighbouring slices with the same kind and title are merged, so the agenda shows one
            // block per run rather than one per cut point.
            if (blocks.Count > 0 && blocks[^1].Kind == block.Kind && blocks[^1].Title == block.Title)
            {
                blocks[^1] = blocks[^1] with { EndMinutes = block.EndMinutes };
            }
            else
            {
                blocks.Add(block);
            }
        }
        return blocks;
    }

    private ScheduleAgendaBlock Classify(int start, int end)
    {
        // A break wins over play time, and the first listed break that covers the slice supplies
        // its title when breaks overlap.
        var brk = BreakBars.FirstOrDefault(b => b.StartMinutes <= start && b.EndMinutes >= end);
        if (brk is not null)
        {
            return new ScheduleAgendaBlock(start, end, ScheduleAgendaKind.Break, brk.Title);
        }
        // Slices covered by no break and no allowed segment count as no-play time.
        var allowed = AllowedSegments.Any(s => s.Item1 <= start && s.Item2 >= end);
        return allowed
            ? new ScheduleAgendaBlock(start, end, ScheduleAgendaKind.Play, "Play time")
            : new ScheduleAgendaBlock(start, end, ScheduleAgendaKind.NoPlay, "No play");
    }
}

public sealed class ScheduleWeekModel
{
    public bool HasConflicts => Conflicts.Count > 0;

    public static ScheduleWeekModel Empty { get; } = new()
    {
        Lanes = Array.Empty<ScheduleDayLane>(),
        Conflicts = Array.Empty<ScheduleConflict>()
    };

    public IReadOnlyList<ScheduleDayLane> Lanes { get; init; } = [];

    public IReadOnlyList<ScheduleConflict> Conflicts { get; init; } = [];
}
