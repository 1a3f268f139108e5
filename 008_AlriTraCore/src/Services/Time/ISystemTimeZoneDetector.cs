/*
 * Detects the system time zone and returns a DetectedTimeZone.
 */
using AlriTra.Core.Helpers.Time;

namespace AlriTra.Core.Services.Time;

public interface ISystemTimeZoneDetector
{
    DetectedTimeZone Detect();
}
