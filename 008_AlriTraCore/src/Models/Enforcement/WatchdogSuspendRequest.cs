/*
 * Carries a UTC request time and a suspension length in seconds.
 */
namespace AlriTra.Core.Models.Enforcement
{
    public sealed class WatchdogSuspendRequest
    {
        public DateTime RequestedAtUtc { get; set; }

        public int DurationSeconds { get; set; }
    }
}
