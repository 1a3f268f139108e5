namespace AlriTra.Helpers;

/// <summary>Eased integer framing shared by live stat transitions.</summary>
public static class CountUp
{
    /// <summary>The value at normalized progress, rounded after easing.</summary>
    public static int ValueAt(int from, int to, double progress)
    {
        // Progress outside 0 to 1 is clamped, so overshooting timers settle exactly on the end
        // values.
        var clamped = Math.Clamp(progress, 0, 1);
        // Cubic ease-out: half progress already covers 87.5% of the distance, for example 0 to 100
        // reads 88.
        var eased = 1 - Math.Pow(1 - clamped, 3);

        return (int)Math.Round(from + (to - from) * eased, MidpointRounding.AwayFromZero);
    }
}
