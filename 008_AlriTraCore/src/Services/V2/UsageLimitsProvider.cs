/*
 * Supplies the current user's game-time and screen-time limits for today, read from the V2
 * settings API. GetUsageLimitsAsync first checks a single-entry in-memory cache keyed by user and
 * family id. On a miss it pushes the family time zone into the offline day store and the
 * interruption cache, then fetches the limits DTO and maps it; failures and empty results give
 * null and are not cached. The two GetTodays methods read ids from the current-user service and
 * choose the weekday by the family policy clock, falling back to trusted local time. They then add
 * today's approved extension minutes from the daily statistics, returning a new limit object.
 * Optional dependencies may be null, in which case their steps are skipped.
 */
using AlriTra.Core.Contracts.Mappers;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Contracts.Services.V2;
using AlriTra.Core.Models.Family;
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;

namespace AlriTra.Core.Services.V2;

/// <summary>
/// V2-only usage-limits reader behind the application-wide IUsageLimitsProvider seam.
/// </summary>
public class UsageLimitsProvider : IUsageLimitsProvider
{
    private readonly ISettingsServiceV2 _settingsServiceV2;
    private readonly IUsageServiceV2 _usageServiceV2;
    private readonly IUsageLimitsDtoMapper _mapper;
    private readonly ICurrentUserService _currentUserService;
    private readonly ITrustedTimeProvider _trustedTimeProvider;
    private readonly ILogger<UsageLimitsProvider> _logger;
    /// <summary>
    /// The three optional dependencies default to null in the constructor, and every use checks
    /// them first.
    /// </summary>
    private readonly IOfflineOwningDayStore? _offlineOwningDayStore;
    private readonly IFamilyPolicyClockResolver? _familyPolicyClockResolver;
    private readonly IScheduledInterruptionRuntimeCache? _scheduledInterruptionRuntimeCache;

    private static readonly TimeSpan CacheLifetime = TimeSpan.FromSeconds(60);
    /// <summary>
    /// A single slot: a successful read for another user or family overwrites it, and familyUserId
    /// is not part of the key.
    /// </summary>
    private FamilyMemberUsageLimits? _cachedLimits;
    private string? _cachedLimitsUserId;
    private string? _cachedLimitsFamilyId;
    /// <summary>
    /// Holds Environment.TickCount64 in milliseconds at store time, so the age check is unaffected
    /// by wall-clock changes.
    /// </summary>
    private long _cachedAtTicks;

    public UsageLimitsProvider(
        ISettingsServiceV2 settingsServiceV2,
        IUsageServiceV2 usageServiceV2,
        IUsageLimitsDtoMapper mapper,
        ICurrentUserService currentUserService,
        ITrustedTimeProvider trustedTimeProvider,
        ILogger<UsageLimitsProvider> logger,
        IOfflineOwningDayStore? offlineOwningDayStore = null,
        IFamilyPolicyClockResolver? familyPolicyClockResolver = null,
        IScheduledInterruptionRuntimeCache? scheduledInterruptionRuntimeCache = null)
    {
        _settingsServiceV2 = settingsServiceV2;
        _usageServiceV2 = usageServiceV2;
        _mapper = mapper;
        _currentUserService = currentUserService;
        _trustedTimeProvider = trustedTimeProvider;
        _logger = logger;
        _offlineOwningDayStore = offlineOwningDayStore;
        _familyPolicyClockResolver = familyPolicyClockResolver;
        _scheduledInterruptionRuntimeCache = scheduledInterruptionRuntimeCache;
    }

    /// <summary>
    /// Entry age is checked with a strict less-than: stored at tick 1,000,000, a call at 1,059,999
    /// hits the cache and a call at 1,060,000 refetches.
    /// </summary>
    public async Task<FamilyMemberUsageLimits?> GetUsageLimitsAsync(
        string userId,
        string familyId,
        string familyUserId)
    {
        // Bounded read-cache with a 60 s TTL. Only successful reads are
        // cached (failures are returned as null) - never cache failure.
        if (_cachedLimits is not null
            && Environment.TickCount64 - _cachedAtTicks < CacheLifetime.TotalMilliseconds
            && string.Equals(_cachedLimitsUserId, userId, StringComparison.Ordinal)
            && string.Equals(_cachedLimitsFamilyId, familyId, StringComparison.Ordinal))
        {
            return _cachedLimits;
        }

        try
        {
            // If either id is empty there is no network call; control falls through to the warning
            // and null.
            if (!string.IsNullOrEmpty(familyId) && !string.IsNullOrEmpty(userId))
            {
                // The time-zone sync runs before the limits fetch and swallows its own errors, so
                // it cannot block the limits.
                await SyncFamilyTimeZoneAsync(userId, familyId);

                var usageLimitsDto = await _settingsServiceV2.GetUsageLimitsAsync(userId, familyId);

                // Limits with no per-day entries count as unusable and are not cached, so the next
                // call tries again.
                if (usageLimitsDto is not null
                    && usageLimitsDto.UsageLimitByDay is not null
                    && usageLimitsDto.UsageLimitByDay.Length > 0)
                {
                    var result = _mapper.FromDto(usageLimitsDto, familyUserId);
                    CacheLimits(userId, familyId, result);

                    _logger.LogInformation(
                        "Retrieved usage limits from V2 API for user {UserId}",
                        userId);

                    return result;
                }
            }
        }
        catch (Exception ex)
        {
            // Any exception, including one from the mapper, gives null, and the cache is left as
            // it was.
            _logger.LogWarning(ex,
                "V2 usage limits request failed for user {UserId}",
                userId);
            return null;
        }

        _logger.LogWarning(
            "Could not retrieve usage limits for user {UserId} in family {FamilyId} - V2 returned no usable limits",
            userId,
            familyId);
        return null;
    }

    private void CacheLimits(string userId, string familyId, FamilyMemberUsageLimits limits)
    {
        _cachedLimits = limits;
        _cachedLimitsUserId = userId;
        _cachedLimitsFamilyId = familyId;
        _cachedAtTicks = Environment.TickCount64;
    }

    public async Task<GameLimit?> GetTodaysGameLimitAsync()
    {
        var userId = _currentUserService.GetUserId();
        var familyId = _currentUserService.GetFamilyId();
        var familyUserId = _currentUserService.GetFamilyUserId();

        var usageLimits = await GetUsageLimitsAsync(userId, familyId, familyUserId);
        // A null limits result leaves gameLimit null, which also skips the extension lookup below.
        var gameLimit = usageLimits?.GetTodaysGameLimit(GetPolicyDayOfWeek());

        // Apply approved time extension (additive)
        if (gameLimit is not null)
        {
            // Example: a base limit of 60 minutes with 30 approved minutes gives 90 minutes, and
            // the time range is kept.
            var extMinutes = await GetApprovedExtensionMinutesAsync(userId, familyId, "GameTime");
            // Zero means no extension; the fetch helper also returns zero on any failure.
            if (extMinutes > 0)
            {
                // A copy, so the cached limits shared by later calls keep their base value.
                gameLimit = new GameLimit { TimeLimit = gameLimit.TimeLimit + TimeSpan.FromMinutes(extMinutes), TimeRange = gameLimit.TimeRange };
            }
        }

        return gameLimit;
    }

    public async Task<ScreenLimit?> GetTodaysScreenTimeLimitAsync()
    {
        var userId = _currentUserService.GetUserId();
        var familyId = _currentUserService.GetFamilyId();
        var familyUserId = _currentUserService.GetFamilyUserId();

        var usageLimits = await GetUsageLimitsAsync(userId, familyId, familyUserId);
        var screenLimit = usageLimits?.GetTodaysScreenTimeLimit(GetPolicyDayOfWeek());

        // Apply approved time extension (additive)
        if (screenLimit is not null)
        {
            // Same additive step as for game time, but with the "ScreenTime" key, which reads the
            // screen-time extension field.
            var extMinutes = await GetApprovedExtensionMinutesAsync(userId, familyId, "ScreenTime");
            if (extMinutes > 0)
            {
                screenLimit = new ScreenLimit { TimeLimit = screenLimit.TimeLimit + TimeSpan.FromMinutes(extMinutes), TimeRange = screenLimit.TimeRange };
            }
        }

        return screenLimit;
    }

    private async Task SyncFamilyTimeZoneAsync(string userId, string familyId)
    {
        // Without the offline store the whole sync is skipped, including the
        // scheduled-interruption cache update.
        if (_offlineOwningDayStore is null)
        {
            return;
        }

        try
        {
            var tz = await _settingsServiceV2.GetFamilyTimeZoneAsync(familyId);
            // A null response leaves both stores with their previous time zone.
            if (tz is null)
            {
                return;
            }

            // A missing zone id is passed as an empty string together with the IsConfigured flag.
            _offlineOwningDayStore.UpdateFamilyTimeZone(userId, familyId, tz.TimeZoneId ?? string.Empty, tz.IsConfigured);

            // Push the timezone to the scheduled-interruption runtime cache as well,
            // so time windows are evaluated in the family timezone.
            _scheduledInterruptionRuntimeCache?.UpdateTimeZone(familyId, tz.TimeZoneId ?? string.Empty, tz.IsConfigured);
        }
        catch (Exception ex)
        {
            // Logged at debug level only; the limits fetch goes on regardless.
            _logger.LogDebug(ex, "Skipped family timezone sync for user {UserId}", userId);
        }
    }

    private async Task<int> GetApprovedExtensionMinutesAsync(string userId, string familyId, string limitType)
    {
        try
        {
            if (string.IsNullOrEmpty(userId) || string.IsNullOrEmpty(familyId))
                return 0;

            // Uses the same policy day as the limit lookup, so the extension belongs to the same
            // day as the limit it is added to.
            var policyDate = GetPolicyToday();
            var todayStr = policyDate.ToString("yyyy-MM-dd");

            var summary = await _usageServiceV2.GetDailyStatisticsAsync(userId, todayStr, familyId);
            if (summary is null)
                return 0;

            // Any value other than "ScreenTime" reads the game-time extension.
            return limitType == "ScreenTime"
                ? summary.ApprovedExtensionScreenTimeMinutes
                : summary.ApprovedExtensionGameTimeMinutes;
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to fetch approved extension minutes for user {UserId}", userId);
            // Returning 0 leaves the caller's base limit unchanged.
            return 0;
        }
    }

    private DayOfWeek GetPolicyDayOfWeek()
    {
        // The policy clock resolved for trusted UTC decides the day; with no resolver or no clock,
        // the trusted local time is used.
        var utcNow = _trustedTimeProvider.UtcNow;
        var policyClock = _familyPolicyClockResolver?.Resolve(utcNow);
        return policyClock?.GetDayOfWeek(utcNow)
            ?? DateOnly.FromDateTime(_trustedTimeProvider.LocalNow).DayOfWeek;
    }

    private DateOnly GetPolicyToday()
    {
        // Same fallback order as GetPolicyDayOfWeek, but returns the full date for the statistics
        // lookup.
        var utcNow = _trustedTimeProvider.UtcNow;
        var policyClock = _familyPolicyClockResolver?.Resolve(utcNow);
        return policyClock?.GetDay(utcNow)
            ?? DateOnly.FromDateTime(_trustedTimeProvider.LocalNow);
    }
}
