/*
 * Rebuilds and stores a user's offline owning-day state for one family. RefreshAsync loads the
 * stored state, then fetches the family time zone and scheduled-interruption rules, falling back
 * to stored values when either fetch fails. It works out today and yesterday through the policy
 * clock and fetches usage limits and both days' summaries at the same time. It then builds a fresh
 * state and hands it, with the acknowledged sequence, to the store's commit, whose result it
 * returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AlriTra.Core.Client.Contracts;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Contracts.Services.V2;
using AlriTra.Core.Helpers.Time;
using AlriTra.Core.Models.Usage.OwningDay;
using AlriTra.Core.Services.DTO.V2.Settings;
using AlriTra.Core.Services.DTO.Usage.UsageV2;

namespace AlriTra.Core.Services;

public sealed class OfflineOwningDayRefreshService : IOfflineOwningDayRefreshService
{
    private readonly IHttpClientService _httpClientService;
    private readonly IPostRequestService _postRequestService;
    private readonly IOfflineOwningDayStore _store;
    private readonly ITrustedTimeProvider _trustedTimeProvider;
    private readonly ISettingsServiceV2 _settingsServiceV2;

    public OfflineOwningDayRefreshService(
        IHttpClientService httpClientService,
        IPostRequestService postRequestService,
        IOfflineOwningDayStore store,
        ITrustedTimeProvider trustedTimeProvider,
        ISettingsServiceV2 settingsServiceV2)
    {
        _httpClientService = httpClientService;
        _postRequestService = postRequestService;
        _store = store;
        _trustedTimeProvider = trustedTimeProvider;
        _settingsServiceV2 = settingsServiceV2;
    }

    public async Task<bool> RefreshAsync(
        string userId,
        string familyId,
        long acknowledgedThroughSequence,
        CancellationToken cancellationToken = default)
    {
        ArgumentException.ThrowIfNullOrWhiteSpace(userId);
        ArgumentException.ThrowIfNullOrWhiteSpace(familyId);

        var existing = _store.Load(userId, familyId);
        // The instant is read once, so the day calculation and every refresh timestamp share it;
        // the clock's lambda returns this same value instead of reading time again.
        var utcNow = _trustedTimeProvider.UtcNow;
        var timeZoneId = string.Empty;
        bool timeZoneConfigured = false;
        bool timeZoneRefreshed = false;

        // Any exception from the settings call is swallowed, and a null result also leaves
        // timeZoneRefreshed false, so both cases take the fallback below.
        try
        {
            var timeZone = await _settingsServiceV2.GetFamilyTimeZoneAsync(familyId);
            if (timeZone != null)
            {
                timeZoneId = timeZone.TimeZoneId ?? string.Empty;
                timeZoneConfigured = timeZone.IsConfigured;
                timeZoneRefreshed = true;
            }
        }
        catch
        {
        }

        if (!timeZoneRefreshed)
        {
            // A stored zone counts as configured only if it was stored as configured and its id is
            // not blank; for example, stored configured=true with id "" gives configured=false.
            if (existing?.FamilyTimeZoneConfigured == true && !string.IsNullOrWhiteSpace(existing.FamilyTimeZoneId))
            {
                timeZoneId = existing.FamilyTimeZoneId;
                timeZoneConfigured = true;
            }
            else
            {
                timeZoneId = existing?.FamilyTimeZoneId ?? string.Empty;
                timeZoneConfigured = false;
            }
        }

        // Rules are loaded before the clock is built, and a failed load returns the stored rules
        // with Refreshed=false.
        var (rules, rulesRefreshed) = await LoadScheduledInterruptionRulesAsync(familyId, existing);

        var policyClock = PolicyClockFactory.ForFamilyPolicy(timeZoneId, timeZoneConfigured, () => utcNow);
        var today = policyClock.GetDay(utcNow);
        var yesterday = today.AddDays(-1);
        var limitsPath = $"v2/settings/{Uri.EscapeDataString(familyId)}/members/{Uri.EscapeDataString(userId)}/usage-limits";
        var yesterdayPath = DailyStatisticsPath(userId, familyId, yesterday);
        var todayPath = DailyStatisticsPath(userId, familyId, today);

        // All three requests start before any await, so they run concurrently; if one throws,
        // WhenAll rethrows and nothing is committed.
        var limitsTask = GetFreshAsync<UsageLimitsDTO>(limitsPath, cancellationToken);
        var yesterdayTask = GetFreshAsync<DailySummaryDTO>(yesterdayPath, cancellationToken);
        var todayTask = GetFreshAsync<DailySummaryDTO>(todayPath, cancellationToken);

        await Task.WhenAll(limitsTask, yesterdayTask, todayTask);

        var state = new OfflineOwningDayState
        {
            SchemaVersion = 4,
            UserId = userId,
            FamilyId = familyId,
            FamilyTimeZoneId = timeZoneId,
            FamilyTimeZoneConfigured = timeZoneConfigured,
            RefreshedAtUtc = utcNow,
            TimeZoneRefreshedAtUtc = timeZoneRefreshed ? utcNow : existing?.TimeZoneRefreshedAtUtc ?? DateTime.MinValue,
            RulesRefreshedAtUtc = rulesRefreshed ? utcNow : existing?.RulesRefreshedAtUtc ?? DateTime.MinValue,
            BackendSupportsOwningDay = existing?.BackendSupportsOwningDay ?? false,
            UsageLimits = await limitsTask,
            ScheduledInterruptionRules = rules
        };

        // The list is filled in a fixed order: yesterday first, then today.
        var baselines = new List<OfflineDailyUsageBaseline>(2);
        var yesterdaySummary = await yesterdayTask;
        baselines.Add(ToBaseline(yesterday, yesterdaySummary));

        var todaySummary = await todayTask;
        baselines.Add(ToBaseline(today, todaySummary));
        state.DailyBaselines = baselines;

        // acknowledgedThroughSequence is not read here and is only passed on to the store's
        // commit.
        return _store.CommitRefresh(state, acknowledgedThroughSequence);
    }

    private async Task<(List<HouseRuleDTO> Rules, bool Refreshed)> LoadScheduledInterruptionRulesAsync(string familyId, OfflineOwningDayState? existing)
    {
        try
        {
            var authoritativeRules = await _settingsServiceV2.GetHouseRulesAsync(familyId);
            // Only rules whose Type matches "ScheduledInterruption", ignoring case, are kept, and
            // the result is marked refreshed.
            return (authoritativeRules
                .Where(rule => string.Equals(rule.Type, "ScheduledInterruption", StringComparison.OrdinalIgnoreCase))
                .ToList(), true);
        }
        catch
        {
            // On any failure the stored rules are reused, or an empty list when there is no stored
            // state.
            return (existing?.ScheduledInterruptionRules ?? new List<HouseRuleDTO>(), false);
        }
    }

    /// <summary>
    /// Each HTTP GET runs through the post-request service, which returns the typed result,
    /// possibly null.
    /// </summary>
    private Task<T?> GetFreshAsync<T>(string path, CancellationToken cancellationToken)
        => _postRequestService.ProcessAsync(() => _httpClientService.GetFreshAsync<T>(path, cancellationToken));

    /// <summary>
    /// The date goes in as yyyy-MM-dd, and both ids are URI-escaped.
    /// </summary>
    private static string DailyStatisticsPath(string userId, string familyId, DateOnly day)
        => $"v2/usage/statistics/daily/{Uri.EscapeDataString(userId)}?date={day:yyyy-MM-dd}&familyId={Uri.EscapeDataString(familyId)}";

    /// <summary>
    /// A null summary yields a baseline with zero allowances and zero approved extension minutes,
    /// so a missing day still produces an entry.
    /// </summary>
    private static OfflineDailyUsageBaseline ToBaseline(DateOnly date, DailySummaryDTO? summary)
        => new()
        {
            Date = date.ToString("yyyy-MM-dd"),
            AllowanceScreenTime = summary?.AllowanceScreenTime ?? TimeSpan.Zero,
            AllowanceGameTime = summary?.AllowanceGameTime ?? TimeSpan.Zero,
            ApprovedExtensionScreenTimeMinutes = summary?.ApprovedExtensionScreenTimeMinutes ?? 0,
            ApprovedExtensionGameTimeMinutes = summary?.ApprovedExtensionGameTimeMinutes ?? 0
        };
}
