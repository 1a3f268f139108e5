namespace AlriTra.Helpers;

/// <summary>
/// A single waypoint in a meter fill animation: <c>Progress</c> is the position along the animation (0..1),
/// <c>Fraction</c> the fill value reached at that point.
/// </summary>
public readonly record struct MeterKeyFrame(float Progress, double Fraction);
