/*
 * Lists, creates, updates, toggles and deletes a family's house rules of type
 * "ScheduledInterruption" by delegating to the settings service, and evaluates such rules for one
 * user at one instant. EvaluateActive builds a family-local policy clock from the given time zone.
 * It checks each enabled rule's targeting, scope and windows through
 * ScheduledInterruptionWindowMatcher. It then keeps the single most severe match: force shutdown
 * over warning over info, with an upcoming-start reminder ranked lowest.
 */
using AlriTra.Core.Contracts.Services.V2;
using AlriTra.Core.Helpers.Time;
using AlriTra.Core.Services.DTO.V2.Settings;

namespace AlriTra.Core.Services;

/// <summary>
/// Result of an evaluation; IsActive false with null title and reason means no rule applied.
/// OccurrenceKey names one rule window on one local start day, and EndUtc is set only for in-window
/// matches, not for reminders.
/// </summary>
public sealed record ScheduledInterruptionEvaluation(
    bool IsActive,
    bool IsReminderOnly,
    string? RuleTitle,
    string? Reason,
    bool ShouldForceShutdown = false,
    bool IsInformational = false,
    string? OccurrenceKey = null,
    DateTime? EndUtc = null);

public sealed class ScheduledInterruptionService : IScheduledInterruptionService
{
    /// <summary>
    /// Higher rank wins, and replacement needs a strictly greater rank, so the first match found at
    /// a given rank is kept. Reminders rank lowest, so any in-window match beats them.
    /// </summary>
    private const int ReminderSeverityRank = 0;
    private const int InfoSeverityRank = 1;
    private const int WarningSeverityRank = 2;
    private const int ForceShutdownSeverityRank = 3;

    private readonly ISettingsServiceV2 _settingsService;

    public ScheduledInterruptionService(ISettingsServiceV2 settingsService)
    {
        _settingsService = settingsService;
    }

    public async Task<IReadOnlyList<HouseRuleDTO>> GetRulesAsync(
        string familyId,
        CancellationToken cancellationToken = default)
    {
        // The type comparison ignores case; every other rule type is dropped.
        var rules = await _settingsService.GetHouseRulesFreshAsync(familyId);
        return rules
            .Where(rule => string.Equals(rule.Type, "ScheduledInterruption", StringComparison.OrdinalIgnoreCase))
            .ToList();
    }

    public Task<HouseRuleDTO> CreateAsync(
        ScheduledInterruptionRuleCreateDTO rule,
        string familyId,
        CancellationToken cancellationToken = default)
    {
        return _settingsService.AddScheduledInterruptionRuleAsync(rule, familyId);
    }

    public Task<HouseRuleDTO> UpdateAsync(
        string ruleId,
        ScheduledInterruptionRuleUpdateDTO rule,
        string familyId,
        CancellationToken cancellationToken = default)
    {
        return _settingsService.UpdateScheduledInterruptionRuleAsync(ruleId, rule, familyId);
    }

    public Task<HouseRuleDTO> ToggleAsync(
        string ruleId,
        bool isEnabled,
        string familyId,
        CancellationToken cancellationToken = default)
    {
        return _settingsService.ToggleHouseRuleAsync(ruleId, isEnabled, familyId);
    }

    public Task DeleteAsync(string ruleId, string familyId, CancellationToken cancellationToken = default)
    {
        return _settingsService.DeleteHouseRuleAsync(ruleId, familyId);
    }

    public ScheduledInterruptionEvaluation EvaluateActive(
        IEnumerable<HouseRuleDTO> rules,
        string familyTimeZoneId,
        bool familyTimeZoneConfigured,
        DateTime nowUtc,
        bool isGame,
        string userId)
    {
        var localClock = PolicyClockFactory.ForFamilyPolicy(familyTimeZoneId, familyTimeZoneConfigured, () => nowUtc);
        ScheduledInterruptionEvaluation? bestMatch = null;
        // Starting at -1 lets the first candidate of any rank, including a reminder at 0, replace
        // the empty result.
        var bestRank = -1;

        foreach (var rule in rules.Where(candidate => candidate.Enabled))
        {
            var parameters = rule.Parameters?.ScheduledInterruption;
            // A rule with no windows is skipped entirely, reminders included.
            if (parameters?.Windows is not { Count: > 0 })
                continue;

            // A null or empty target list applies the rule to every user; otherwise the user id
            // must be listed, compared without regard to case.
            if (parameters.TargetUserIds is { Count: > 0 } targets &&
                !targets.Contains(userId, StringComparer.OrdinalIgnoreCase))
                continue;

            if (string.Equals(parameters.Scope, "GamesOnly", StringComparison.OrdinalIgnoreCase) && !isGame)
                continue;

            foreach (var window in parameters.Windows)
            {
                if (!ScheduledInterruptionWindowMatcher.IsInsideWindow(window, localClock, nowUtc))
                    continue;

                var candidate = new ScheduledInterruptionEvaluation(
                    true,
                    false,
                    rule.Title,
                    $"{rule.Title}: scheduled interruption {window.Day} {window.Start}-{window.End}.",
                    IsForceShutdown(rule.Enforcement),
                    IsInfo(rule.Enforcement),
                    GetOccurrenceKey(rule, window, localClock, nowUtc),
                    GetWindowEndUtc(window, localClock, nowUtc));

                // Any enforcement other than ForceShutdown or Warning, including Info or an
                // unknown value, ranks as info.
                var candidateRank = GetWindowSeverityRank(rule.Enforcement);
                if (candidateRank > bestRank)
                {
                    bestMatch = candidate;
                    bestRank = candidateRank;
                }
            }

            // Reminders are checked even when a window is already active. They only take effect
            // while nothing has been chosen yet, since rank 0 beats only the starting -1.
            if (parameters.ReminderMinutesBefore is > 0 and var reminderMinutes)
            {
                foreach (var window in parameters.Windows)
                {
                    var occurrenceStart = ScheduledInterruptionWindowMatcher.NextOccurrenceStartUtc(
                        window,
                        localClock,
                        nowUtc,
                        reminderMinutes);
                    if (occurrenceStart is null)
                        continue;

                    // Example: with a 10-minute reminder, a start at 18:00 and now 17:52:30, this
                    // gives 7.5 minutes, reported as "starts in 8 minute(s)".
                    var minutesUntilStart = (occurrenceStart.Value - nowUtc).TotalMinutes;
                    if (minutesUntilStart > 0 && minutesUntilStart <= reminderMinutes)
                    {
                        // The key uses the occurrence start instant, so it names the same local
                        // day as the key built once that window is active.
                        var candidate = new ScheduledInterruptionEvaluation(
                            true,
                            true,
                            rule.Title,
                            $"{rule.Title} starts in {(int)Math.Ceiling(minutesUntilStart)} minute(s).",
                            false,
                            false,
                            GetOccurrenceKey(rule, window, localClock, occurrenceStart.Value));

                        if (ReminderSeverityRank > bestRank)
                        {
                            bestMatch = candidate;
                            bestRank = ReminderSeverityRank;
                        }
                    }
                }
            }
        }

        // With no match, an inactive result with all optional fields at their defaults is
        // returned.
        return bestMatch ?? new ScheduledInterruptionEvaluation(false, false, null, null);
    }

    private static string GetOccurrenceKey(
        HouseRuleDTO rule,
        ScheduledTimeWindowDTO window,
        IPolicyClock clock,
        DateTime instant)
    {
        var day = clock.GetDay(instant);
        // For an overnight window (start after end), an instant at or before the end time belongs
        // to the occurrence that began the previous local day. Example: with 22:00-06:00, an
        // instant at 03:00 Tuesday yields Monday's date.
        if (ScheduledInterruptionWindowMatcher.TryParseTime(window.Start, out var windowStart) &&
            ScheduledInterruptionWindowMatcher.TryParseTime(window.End, out var windowEnd) &&
            windowStart > windowEnd &&
            clock.GetTimeOfDay(instant) <= windowEnd)
        {
            day = day.AddDays(-1);
        }

        return $"{rule.Id}|{day:yyyy-MM-dd}|{window.Start}|{window.End}";
    }

    /// <summary>
    /// Returns the UTC end of the window occurrence containing nowUtc, or null when either time
    /// fails to parse.
    /// </summary>
    internal static DateTime? GetWindowEndUtc(ScheduledTimeWindowDTO window, IPolicyClock clock, DateTime nowUtc)
    {
        if (!ScheduledInterruptionWindowMatcher.TryParseTime(window.Start, out var startTime) ||
            !ScheduledInterruptionWindowMatcher.TryParseTime(window.End, out var endTime))
            return null;

        var day = clock.GetDay(nowUtc);
        // Past the end time, an overnight occurrence runs into the next day. With 22:00-06:00,
        // 23:00 Monday gives 06:00 Tuesday, while 03:00 Tuesday stays on Tuesday.
        if (startTime > endTime && clock.GetTimeOfDay(nowUtc) > endTime)
            day = day.AddDays(1);

        // Latest asks the clock to resolve an ambiguous local end time to its later instant.
        return clock.GetUtcInstant(day, endTime, AmbiguousTimeResolution.Latest);
    }

    private static int GetWindowSeverityRank(string enforcement) =>
        IsForceShutdown(enforcement) ? ForceShutdownSeverityRank :
        string.Equals(enforcement, "Warning", StringComparison.OrdinalIgnoreCase) ?
            WarningSeverityRank : InfoSeverityRank;

    private static bool IsInfo(string enforcement) =>
        string.Equals(enforcement, "Info", StringComparison.OrdinalIgnoreCase);

    private static bool IsForceShutdown(string enforcement) =>
        string.Equals(enforcement, "ForceShutdown", StringComparison.OrdinalIgnoreCase);
}
