/*
 * Event data comparing the wall clock with an expected UTC time, plus their skew.
 */
namespace AlriTra.Core.Contracts.Services;

public sealed class TrustedClockTamperEventArgs : EventArgs
{
    public DateTime WallClockUtc { get; init; }
    public DateTime ExpectedUtc { get; init; }
    public TimeSpan Skew { get; init; }
}
