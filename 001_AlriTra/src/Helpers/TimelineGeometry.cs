namespace AlriTra.Helpers;

/// <summary>
/// Maps a day of minutes onto an hourly-timeline lane, so each session is a single Canvas rect.
/// </summary>
public static class TimelineGeometry
{
    /// <summary>Height of one application lane, in device-independent pixels.</summary>
    public const double LaneHeight = 26;

    /// <summary>Inset above and below a session bar within its lane.</summary>
    public const double BarInset = 4;

    /// <summary>Minutes covered by the timeline.</summary>
    public const int MinutesPerDay = 1440;

    /// <summary>Height of a session bar, leaving an inset row above and below it.</summary>
    public static double BarHeight(double laneHeight) => Math.Max(2, laneHeight - 8);

    /// <summary>Converts a minute of the day to an x position on a lane of <paramref name="laneWidth"/>.</summary>
    public static double XForMinutes(int minutes, double laneWidth) =>
        laneWidth * Math.Clamp(minutes, 0, MinutesPerDay) / MinutesPerDay;

    /// <summary>Positions a bar spanning [<paramref name="startMinutes"/>, <paramref name="endMinutes"/>).</summary>
    public static void Place(Microsoft.UI.Xaml.FrameworkElement bar, int startMinutes, int endMinutes, double laneWidth)
    {
        var left = XForMinutes(startMinutes, laneWidth);
        var right = XForMinutes(endMinutes, laneWidth);
        Microsoft.UI.Xaml.Controls.Canvas.SetLeft(bar, left);
        // Zero-length or reversed spans still draw as a 2 px sliver.
        bar.Width = Math.Max(2, right - left);
    }

    /// <summary>
    /// Total minutes covered by the union of <paramref name="segments"/>. Segments are half-open
    /// [start, end) and may be nested, overlapping, or back to back; nothing is counted twice.
    /// </summary>
    public static int UnionMinutes(IEnumerable<(int Start, int End)> segments)
    {
        // Empty or reversed segments are dropped. Sorting by start lets a single forward sweep
        // count each minute once.
        var ordered = segments.Where(s => s.End > s.Start).OrderBy(s => s.Start).ToList();
        var total = 0;
        var coveredUntil = int.MinValue;
        foreach (var (start, end) in ordered)
        {
            // Only the part past coveredUntil is counted. For example, (0,10) then (5,20) adds 10
            // then 10, for 20. A nested (2,4) adds nothing.
            var from = Math.Max(start, coveredUntil);
            if (end > from)
            {
                total += end - from;
                coveredUntil = end;
            }
        }
        return total;
    }

    /// <summary>
    /// Time every pair of the given (already clipped) segments overlaps at once, as disjoint
    /// segments.
    /// </summary>
    public static IReadOnlyList<(int Start, int End)> Intersections(IReadOnlyList<(int Start, int End)> segments)
    {
        var pairwise = new List<(int Start, int End)>();
        for (var i = 0; i < segments.Count; i++)
        {
            for (var j = i + 1; j < segments.Count; j++)
            {
                // For n segments this is O(n²) pairs. The overlaps may repeat or overlap each
                // other, so Merge collapses them.
                var overlap = Intersect(segments[i], segments[j]);
                if (overlap is { } segment)
                {
                    pairwise.Add(segment);
                }
            }
        }
        return Merge(pairwise);
    }

    /// <summary>The overlapping portion of two half-open segments, or null when they do not overlap.</summary>
    public static (int Start, int End)? Intersect((int Start, int End) a, (int Start, int End) b)
    {
        var start = Math.Max(a.Start, b.Start);
        var end = Math.Min(a.End, b.End);
        return end > start ? (start, end) : null;
    }

    /// <summary>
    /// Merges overlapping and touching segments into disjoint, ordered segments. Unlike
    /// <see cref="UnionMinutes"/> this keeps the spans themselves.
    /// </summary>
    public static IReadOnlyList<(int Start, int End)> Merge(IEnumerable<(int Start, int End)> segments)
    {
        var ordered = segments.Where(s => s.End > s.Start).OrderBy(s => s.Start).ToList();
        var merged = new List<(int Start, int End)>();
        foreach (var segment in ordered)
        {
            // "<=" also joins touching segments. For example, (0,5) and (5,8) become (0,8).
            if (merged.Count > 0 && segment.Start <= merged[^1].End)
            {
                merged[^1] = (merged[^1].Start, Math.Max(merged[^1].End, segment.End));
            }
            else
            {
                merged.Add(segment);
            }
        }
        return merged;
    }

    /// <summary>
    /// Time in <paramref name="from"/> not covered by any segment of <paramref name="minus"/>,
    /// as disjoint segments.
    /// </summary>
    public static IReadOnlyList<(int Start, int End)> Subtract(
        IReadOnlyList<(int Start, int End)> from,
        IReadOnlyList<(int Start, int End)> minus)
    {
        // Both inputs are merged first, so the cuts are sorted and disjoint and one pass over them
        // works for each outer segment.
        var cuts = Merge(minus);
        var remaining = new List<(int Start, int End)>();
        foreach (var outer in Merge(from))
        {
            var cursor = outer.Start;
            foreach (var cut in cuts)
            {
                // Cuts that end before the cursor are skipped, and the loop stops at the first cut
                // past the outer end. For example, (0,10) minus (3,5) leaves (0,3) and (5,10).
                if (cut.End <= cursor)
                {
                    continue;
                }
                if (cut.Start >= outer.End)
                {
                    break;
                }
                if (cut.Start > cursor)
                {
                    remaining.Add((cursor, cut.Start));
                }
                cursor = Math.Max(cursor, cut.End);
                if (cursor >= outer.End)
                {
                    break;
                }
            }
            if (cursor < outer.End)
            {
                remaining.Add((cursor, outer.End));
            }
        }
        return remaining;
    }
}
