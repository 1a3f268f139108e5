/*
 * Decides whether the current time of day falls inside a TimeRange. Both bounds are inclusive, and
 * a range may wrap past midnight. The time comes from the family policy clock when a resolver is
 * present and returns one; otherwise it comes from the trusted provider's local time.
 */
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Helpers.Time;
using AlriTra.Core.Models.Family;
using AlriTra.Core.Services;
using System;

namespace AlriTra.Core.Services
{
    public sealed class TimeRangeChecker : ITimeRangeChecker
    {
        private readonly ITrustedTimeProvider _trustedTimeProvider;
        private readonly IFamilyPolicyClockResolver? _familyPolicyClockResolver;

        public TimeRangeChecker(
            ITrustedTimeProvider trustedTimeProvider,
            IFamilyPolicyClockResolver? familyPolicyClockResolver = null)
        {
            _trustedTimeProvider = trustedTimeProvider;
            _familyPolicyClockResolver = familyPolicyClockResolver;
        }

        public bool IsTimeInRange(TimeRange timeRange)
        {
            return IsTimeInRange(timeRange.StartTime, timeRange.EndTime);
        }

        public bool IsTimeInRange(TimeOnly time, TimeOnly start, TimeOnly end)
        {
            // When start equals end, only that exact time matches. For [22:00, 02:00], 23:30 is
            // inside through the first clause and 03:00 is outside.
            if (start <= end)
                return time >= start && time <= end;
            // Range crosses midnight: e.g. [22:00, 02:00]
            return time >= start || time <= end;
        }

        private bool IsTimeInRange(TimeOnly start, TimeOnly end)
        {
            var trustedUtc = _trustedTimeProvider.UtcNow;
            var resolvedClock = _familyPolicyClockResolver?.Resolve(trustedUtc);
            // Both the resolver and its result may be null; either case falls back to the
            // provider's local clock.
            var time = resolvedClock?.GetTimeOfDay(trustedUtc)
                       ?? TimeOnly.FromDateTime(_trustedTimeProvider.LocalNow);

            return IsTimeInRange(time, start, end);
        }
    }
}
