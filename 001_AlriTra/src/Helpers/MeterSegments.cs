namespace AlriTra.Helpers;

/// <summary>Pure keyframe planning for the countdown fill.</summary>
public static class MeterSegments
{
    /// <summary>How large the instant step at the wrap-around point is (0..1 of the animation).</summary>
    public const float Jump = 0.001f;

    /// <summary>
    /// Without <paramref name="fillThrough"/>: a single glide from <paramref name="from"/> to <paramref name="to"/>.
    /// With it: fill up to full, drop instantly to empty, then glide to <paramref name="to"/>.
    /// </summary>
    public static IReadOnlyList<MeterKeyFrame> Plan(double from, double to, bool fillThrough)
    {
        // Inputs outside 0..1 are clamped, so callers may pass raw ratios that overshoot.
        from = Math.Clamp(from, 0, 1);
        to = Math.Clamp(to, 0, 1);

        if (!fillThrough)
        {
            // Single glide. Zero-length move → no keyframe at all.
            return from == to
                ? []
                : [new MeterKeyFrame(1f, to)];
        }

        // Split the animation time in proportion to the distance covered before and after the wrap.
        var remaining = 1.0 - from;
        var total = remaining + to;
        // This can only be reached with from=1 and to=0.
        if (total <= 0) return [];

        // Capped at 0.998 so that wall + Jump stays below the final keyframe at 1. For example,
        // from=0.3 and to=0.2 gives remaining 0.7, total 0.9 and wall ≈0.778.
        var wall = (float)Math.Min(remaining / total, 0.998f);
        var frames = new List<MeterKeyFrame>(3);
        // When from is already full there is nothing to fill. The plan then starts with the drop.
        if (remaining > 0) frames.Add(new MeterKeyFrame(wall, 1.0)); // fill to full
        frames.Add(new MeterKeyFrame(wall + Jump, 0.0));             // instant drop to empty
        frames.Add(new MeterKeyFrame(1f, to));                       // linear glide to the true remainder
        return frames;
    }
}
