/*
 * Decides whether use at the current moment falls inside an allowed-hours window carried over from
 * the previous policy day. If it does, it works out how long use may continue and which day's
 * quota it draws on. Evaluate builds half-open coverage windows, each owned by the day that
 * configured it, and attributes recorded local usage to owning days. It then walks forward up to a
 * week, charging time to the earliest covering owner that still has quota. Attribution and the
 * forward walk share BuildCoverage and GetRemainingDailyCapacity, so both apply the same ownership
 * and quota rules.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Helpers.Time;
using AlriTra.Core.Models.Usage.OwningDay;
using AlriTra.Core.Services.DTO.V2.Settings;

namespace AlriTra.Core.Services;

public sealed class OwningDayEvaluator : IOwningDayEvaluator
{
    /// <summary>
    /// Horizon of the forward walk; a walk that reaches it unblocked reports a runway of exactly
    /// this length with IsRunwayBounded false.
    /// </summary>
    private static readonly TimeSpan Lookahead = TimeSpan.FromDays(7);

    public OwningDayEvaluationResult Evaluate(OwningDayEvaluationRequest request)
    {
        ArgumentNullException.ThrowIfNull(request);

        // The clock's now delegate captures the normalized value, so every later comparison is
        // between UTC instants.
        var nowUtc = NormalizeUtc(request.NowUtc);
        var policyClock = PolicyClockFactory.ForFamilyPolicy(
            request.FamilyTimeZoneId,
            request.FamilyTimeZoneConfigured,
            () => nowUtc);
        var limits = request.UsageLimits;
        // With usage limits or allowed hours switched off there is no window to spill from, so a
        // default result is returned.
        if (limits == null || !limits.IsEnabled)
        {
            return new OwningDayEvaluationResult();
        }

        var allowedHours = limits.AllowedHours;
        if (allowedHours == null || !allowedHours.IsEnabled)
        {
            return new OwningDayEvaluationResult();
        }

        var horizon = nowUtc + Lookahead;
        var coverage = BuildCoverage(nowUtc, horizon, allowedHours, request.LimitType, policyClock);
        var currentDay = policyClock.GetDay(nowUtc);
        var previousDay = currentDay.AddDays(-1);
        // A spill means now lies inside a window owned by yesterday: a Monday range 20:00–02:00
        // evaluated at Tuesday 01:00 is owned by Monday and covers now. Without a spill a default
        // result is returned.
        var isOvernightSpill = coverage.Any(interval =>
            interval.Owner == previousDay &&
            interval.Start <= nowUtc &&
            nowUtc < interval.End);
        if (!isOvernightSpill)
        {
            return new OwningDayEvaluationResult();
        }

        var usageByDay = AttributeLocalUsage(request, allowedHours, policyClock);
        // Only boundaries strictly between now and the horizon matter; they cut the walk into
        // segments within which the set of covering windows does not change.
        var boundaries = coverage
            .SelectMany(interval => new[] { interval.Start, interval.End })
            .Where(boundary => nowUtc < boundary && boundary < horizon)
            .Distinct()
            .OrderBy(boundary => boundary)
            .ToArray();
        // Time charged during this walk, kept apart from recorded usage so that remaining capacity
        // counts both.
        var locallyCharged = new Dictionary<DateOnly, TimeSpan>();
        // chargingDay is the owner charged in the first segment, and flipsIn is the offset from
        // now at which the charged owner first changes.
        DateOnly? chargingDay = null;
        DateOnly? lastCharged = null;
        TimeSpan? flipsIn = null;
        var t = nowUtc;
        var boundaryIndex = 0;
        while (t < horizon)
        {
            // Owners are sorted ascending, so the older day's quota is drawn down before the newer
            // day's.
            var owners = coverage
                .Where(interval => interval.Start <= t && t < interval.End)
                .Select(interval => interval.Owner)
                .Distinct()
                .OrderBy(day => day)
                .ToArray();
            // A gap with no covering window blocks use at t on allowed hours.
            if (owners.Length == 0)
            {
                return BlockedResult(OwningDayBindingConstraint.AllowedHours);
            }

            DateOnly? chargedOwner = null;
            var dailyAllowance = TimeSpan.Zero;
            foreach (var owner in owners)
            {
                var remaining = GetRemainingDailyCapacity(owner, request, usageByDay, locallyCharged);
                if (remaining <= TimeSpan.Zero)
                {
                    continue;
                }

                chargedOwner = owner;
                dailyAllowance = remaining;
                break;
            }

            // Covering windows exist but every owner's quota is spent, so the daily limit blocks.
            if (!chargedOwner.HasValue)
            {
                return BlockedResult(OwningDayBindingConstraint.Daily);
            }

            if (!chargingDay.HasValue)
            {
                chargingDay = chargedOwner.Value;
                lastCharged = chargedOwner.Value;
            }
            else if (!flipsIn.HasValue)
            {
                if (chargedOwner.Value != (lastCharged ?? chargingDay.Value))
                {
                    flipsIn = t - nowUtc;
                }

                lastCharged = chargedOwner.Value;
            }

            // t only grows, so the pointer only moves forward past boundaries at or before t.
            while (boundaryIndex < boundaries.Length && boundaries[boundaryIndex] <= t)
            {
                boundaryIndex++;
            }

            var segmentEnd = boundaryIndex < boundaries.Length ? boundaries[boundaryIndex] : horizon;
            var segment = segmentEnd - t;
            // Capping at the allowance exhausts the owner exactly at the segment end. With 45
            // minutes left and the next boundary 2 hours away, t advances 45 minutes and the next
            // pass picks another owner or blocks.
            if (dailyAllowance < segment)
            {
                segment = dailyAllowance;
            }

            locallyCharged[chargedOwner.Value] = locallyCharged.GetValueOrDefault(chargedOwner.Value) + segment;
            t += segment;
        }

        return new OwningDayEvaluationResult
        {
            IsOvernightSpill = true,
            IsAllowed = true,
            RemainingRunway = horizon - nowUtc,
            IsRunwayBounded = false,
            BindingConstraint = OwningDayBindingConstraint.None,
            ChargingDay = chargingDay,
            ChargingDayFlipsIn = flipsIn
        };

        // Reads t, chargingDay and flipsIn as they stand when blocking, so the runway is the time
        // already walked from now.
        OwningDayEvaluationResult BlockedResult(OwningDayBindingConstraint constraint)
        {
            var enforcement = ParseEnforcement(constraint == OwningDayBindingConstraint.AllowedHours
                ? allowedHours.Enforcement
                : limits.Enforcement);
            // A violation exists only when the block is at now itself; a block found later leaves
            // positive runway. Shutdown is also requested only if the enforcement level is
            // ForceShutdown.
            var hasViolation = t == nowUtc;
            var shouldForceShutdown = hasViolation && enforcement == OwningDayEnforcementLevel.ForceShutdown;
            return new OwningDayEvaluationResult
            {
                IsOvernightSpill = true,
                IsAllowed = !shouldForceShutdown,
                RemainingRunway = t - nowUtc,
                IsRunwayBounded = true,
                BindingConstraint = constraint,
                ChargingDay = chargingDay,
                ChargingDayFlipsIn = flipsIn,
                HasViolation = hasViolation,
                ShouldForceShutdown = shouldForceShutdown,
                EnforcementLevel = enforcement
            };
        }
    }

    private static TimeSpan GetRemainingDailyCapacity(
        DateOnly owner,
        OwningDayEvaluationRequest request,
        IReadOnlyDictionary<DateOnly, TimeSpan> usageByDay,
        IReadOnlyDictionary<DateOnly, TimeSpan> locallyCharged)
    {
        var limits = request.UsageLimits;
        // Only an explicit false disables the daily limit; a null value continues to the per-day
        // quota.
        if (limits.DailyLimitIsEnabled == false)
        {
            return TimeSpan.MaxValue;
        }

        var dayConfig = limits.UsageLimitByDay
            .FirstOrDefault(candidate => string.Equals(
                candidate.Day,
                owner.DayOfWeek.ToString(),
                StringComparison.OrdinalIgnoreCase));
        var quota = request.LimitType == OwningDayLimitType.GameTime
            ? dayConfig?.Game
            : dayConfig?.ScreenTime;
        // A weekday without a quota entry, or without one for this limit type, leaves that day's
        // time unlimited.
        if (quota == null)
        {
            return TimeSpan.MaxValue;
        }

        // Negative extensions are ignored. Quota 120 minutes, extension 30 and 100 minutes
        // consumed gives 50 minutes remaining; consumption above the limit clamps to zero.
        var extensionMinutes = Math.Max(0, request.DailyExtensionMinutesByDay.GetValueOrDefault(owner));
        var dailyLimit = TimeSpan.FromMinutes(quota.TimeLimitMinutes + extensionMinutes);
        var consumed = usageByDay.GetValueOrDefault(owner) + locallyCharged.GetValueOrDefault(owner);
        var remaining = dailyLimit - consumed;
        return remaining > TimeSpan.Zero ? remaining : TimeSpan.Zero;
    }

    private static Dictionary<DateOnly, TimeSpan> AttributeLocalUsage(
        OwningDayEvaluationRequest request,
        AllowedHoursDTO allowedHours,
        IPolicyClock policyClock)
    {
        // Attribution writes into this copy, so the request's baseline dictionary stays unchanged.
        var usageByDay = request.BaselineUsageByDay.ToDictionary(
            pair => pair.Key,
            pair => pair.Value);

        // Merging stops overlapping reports from being counted twice. Pieces are handled in time
        // order, so each capacity check sees what earlier pieces already used.
        foreach (var interval in MergeIntervals(request.LocalUsageIntervals, policyClock))
        {
            var startUtc = interval.StartUtc;
            var endUtc = interval.EndUtc;
            var coverage = BuildCoverage(startUtc, endUtc, allowedHours, request.LimitType, policyClock);
            // Appending the interval's endpoints makes the pieces tile it exactly, split at every
            // window edge inside it.
            var boundaries = coverage
                .SelectMany(candidate => new[] { candidate.Start, candidate.End })
                .Where(boundary => startUtc < boundary && boundary < endUtc)
                .Append(startUtc)
                .Append(endUtc)
                .Distinct()
                .OrderBy(boundary => boundary)
                .ToArray();

            for (var index = 0; index < boundaries.Length - 1; index++)
            {
                var start = boundaries[index];
                var end = boundaries[index + 1];
                var owner = policyClock.GetDay(start);
                var previousDay = owner.AddDays(-1);
                var owners = coverage
                    .Where(candidate => candidate.Start <= start && start < candidate.End)
                    .Select(candidate => candidate.Owner)
                    .Distinct()
                    .ToHashSet();
                var duration = end - start;
                // When both yesterday's and today's windows cover a piece, yesterday's remaining
                // quota fills first. An empty charged map is passed because earlier pieces are
                // already in usageByDay.
                if (owners.Contains(previousDay) && owners.Contains(owner))
                {
                    var previousDayRemaining = GetRemainingDailyCapacity(
                        previousDay,
                        request,
                        usageByDay,
                        new Dictionary<DateOnly, TimeSpan>());
                    // A 60-minute piece with 20 minutes of yesterday's quota left puts 20 on
                    // yesterday and 40 on today. If yesterday has at least 60 left, all goes to
                    // yesterday; if it has none, all goes to today.
                    if (previousDayRemaining > TimeSpan.Zero && previousDayRemaining < duration)
                    {
                        AddUsage(usageByDay, previousDay, previousDayRemaining);
                        AddUsage(usageByDay, owner, duration - previousDayRemaining);
                    }
                    else
                    {
                        AddUsage(
                            usageByDay,
                            previousDayRemaining > TimeSpan.Zero ? previousDay : owner,
                            duration);
                    }
                }
                else
                {
                    // With a single covering owner that owner is charged. A piece outside every
                    // window falls back to the day the merged session started.
                    var attributedOwner = owners.Contains(previousDay)
                        ? previousDay
                        : owners.Contains(owner)
                            ? owner
                            : interval.SessionStartDay;
                    AddUsage(usageByDay, attributedOwner, duration);
                }
            }
        }

        return usageByDay;
    }

    private static IReadOnlyList<OwningDayUsageInterval> MergeIntervals(
        IEnumerable<OwningDayUsageInterval> intervals,
        IPolicyClock policyClock)
    {
        // Unspecified times are taken as UTC, and empty or inverted intervals are dropped before
        // sorting.
        var normalized = intervals
            .Select(interval => new
            {
                Start = NormalizeUtc(interval.StartUtc),
                End = NormalizeUtc(interval.EndUtc)
            })
            .Where(interval => interval.End > interval.Start)
            .OrderBy(interval => interval.Start)
            .ToArray();
        if (normalized.Length == 0)
        {
            return Array.Empty<OwningDayUsageInterval>();
        }

        var merged = new List<OwningDayUsageInterval>();
        var start = normalized[0].Start;
        var end = normalized[0].End;
        for (var index = 1; index < normalized.Length; index++)
        {
            var current = normalized[index];
            // Overlapping or touching intervals merge: 01:00–02:00 followed by 02:00–03:00 becomes
            // 01:00–03:00.
            if (current.Start <= end)
            {
                if (current.End > end)
                {
                    end = current.End;
                }

                continue;
            }

            merged.Add(CreateMergedInterval(start, end, policyClock));
            start = current.Start;
            end = current.End;
        }

        // The run still open after the loop is the last merged interval.
        merged.Add(CreateMergedInterval(start, end, policyClock));
        return merged;
    }

    /// <summary>
    /// SessionStartDay is the policy day of the merged start, used in attribution when no window
    /// covers a piece.
    /// </summary>
    private static OwningDayUsageInterval CreateMergedInterval(
        DateTime startUtc,
        DateTime endUtc,
        IPolicyClock policyClock)
        => new()
        {
            StartUtc = startUtc,
            EndUtc = endUtc,
            SessionStartDay = policyClock.GetDay(startUtc)
        };

    private static void AddUsage(
        Dictionary<DateOnly, TimeSpan> usageByDay,
        DateOnly day,
        TimeSpan duration)
        => usageByDay[day] = usageByDay.GetValueOrDefault(day) + duration;

    /// <summary>
    /// A half-open window [Start, End) owned by Owner. Windows from consecutive days can overlap,
    /// which is how a piece gets two owners.
    /// </summary>
    private readonly record struct CoverageInterval(
        DateTime Start,
        DateTime End,
        DateOnly Owner);

    private static List<CoverageInterval> BuildCoverage(
        DateTime fromUtc,
        DateTime toUtc,
        AllowedHoursDTO allowedHours,
        OwningDayLimitType limitType,
        IPolicyClock policyClock)
    {
        var intervals = new List<CoverageInterval>();
        // Starting one day early includes yesterday's overnight range that reaches into fromUtc.
        // Windows are not clipped to the requested span, so callers filter boundaries themselves.
        var firstDay = policyClock.GetDay(fromUtc).AddDays(-1);
        var lastDay = policyClock.GetDay(toUtc);
        for (var day = firstDay; day <= lastDay; day = day.AddDays(1))
        {
            var dayStart = policyClock.GetStartOfDay(day);
            var nextDayStart = policyClock.GetStartOfDay(day.AddDays(1));
            var dayConfig = allowedHours.Days.FirstOrDefault(candidate => string.Equals(
                candidate.Day,
                day.DayOfWeek.ToString(),
                StringComparison.OrdinalIgnoreCase));
            var ranges = limitType switch
            {
                OwningDayLimitType.GameTime => dayConfig?.Game ?? [],
                _ => dayConfig?.ScreenTime ?? []
            };
            // A day with no ranges for this limit type is allowed for its whole policy day. A day
            // whose ranges all fail to parse adds no window.
            if (ranges.Length == 0)
            {
                intervals.Add(new CoverageInterval(dayStart, nextDayStart, day));
                continue;
            }

            foreach (var range in ranges)
            {
                // Unparseable ranges and zero-length ranges such as 08:00–08:00 are skipped.
                if (!TryParseTime(range.Start, out var fromTime)
                    || !TryParseTime(range.End, out var toTime)
                    || fromTime == toTime)
                {
                    continue;
                }

                // Ambiguous local times resolve to the earliest instant for the start and the
                // latest for the end.
                var start = policyClock.GetUtcInstant(day, fromTime, AmbiguousTimeResolution.Earliest);
                // An end not after the start is read as the next day, so 22:00–06:00 ends at 06:00
                // the following day.
                var end = fromTime < toTime
                    ? policyClock.GetUtcInstant(day, toTime, AmbiguousTimeResolution.Latest)
                    : policyClock.GetUtcInstant(day.AddDays(1), toTime, AmbiguousTimeResolution.Latest);
                intervals.Add(new CoverageInterval(start, end, day));
            }
        }

        return intervals;
    }

    /// <summary>
    /// Strict "HH:mm" is tried first, then the general parser with the current culture's formats.
    /// </summary>
    private static bool TryParseTime(string value, out TimeOnly time)
        => TimeOnly.TryParseExact(value, "HH:mm", out time)
            || TimeOnly.TryParse(value, out time);

    /// <summary>
    /// Matching on enum names ignores case; null or any other text maps to Warning.
    /// </summary>
    private static OwningDayEnforcementLevel ParseEnforcement(string? value)
        => string.Equals(value, nameof(OwningDayEnforcementLevel.ForceShutdown), StringComparison.OrdinalIgnoreCase)
            ? OwningDayEnforcementLevel.ForceShutdown
            : string.Equals(value, nameof(OwningDayEnforcementLevel.Info), StringComparison.OrdinalIgnoreCase)
                ? OwningDayEnforcementLevel.Info
                : OwningDayEnforcementLevel.Warning;

    /// <summary>
    /// Local values are converted to UTC, while Unspecified values are relabelled as UTC without
    /// shifting the clock time.
    /// </summary>
    private static DateTime NormalizeUtc(DateTime value)
        => value.Kind switch
        {
            DateTimeKind.Utc => value,
            DateTimeKind.Local => value.ToUniversalTime(),
            _ => DateTime.SpecifyKind(value, DateTimeKind.Utc)
        };
}
