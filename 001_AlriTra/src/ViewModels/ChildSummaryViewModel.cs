/*
 * Loads and shows a parent's summary of one child: today's screen and gaming time against today's
 * limits, a weekly doughnut of screen versus gaming time, and the child's top apps today, plus
 * commands that open other child pages or a store link. Navigation supplies a FamilyMemberCard,
 * and LoadAsync then takes a new load version, reloads the family's children and syncs sessions
 * once. It then resolves the family and policy day used for usage and runs three loaders in
 * parallel. Each loader writes to bound properties only if no newer load has started. Per-child
 * dictionaries keep the last good gaming and weekly values so a momentary zero from the service
 * does not replace real usage.
 */
using System.Collections.ObjectModel;
using System.Net;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using AlriTra.Contracts.Services;
using AlriTra.Contracts.ViewModels;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Contracts.Services.V2;
using AlriTra.Core.Exceptions;
using AlriTra.Core.Helpers.Time;
using AlriTra.Core.Models.Family;
using AlriTra.Core.Services.DTO.Usage;
using AlriTra.Core.Services.DTO.Usage.UsageV2;
using AlriTra.Core.Services.DTO.V2.Family;
using AlriTra.Core.Services.DTO.V2.Settings;
using AlriTra.Helpers;
using AlriTra.Helpers.LiveChart;
using AlriTra.Models;
using Microsoft.Extensions.Logging;
using Microsoft.UI.Xaml.Media;
using LiveChartsCore;
using LiveChartsCore.Kernel;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Drawing.Geometries;
using SkiaSharp;
using Windows.System;
using WinUIEx;

namespace AlriTra.ViewModels;

/// <summary>
/// Parent-facing compact workspace for one child member of the family.
/// </summary>
public partial class ChildSummaryViewModel : ObservableObject, INavigationAware
{
    /// <summary>
    /// Result of one today-usage read: a failed read has null Minutes and IsSuccess false, which
    /// lets callers tell a successful read of zero from a failure.
    /// </summary>
    internal sealed record TryUsageResult(double? Minutes, bool IsSuccess);

    private readonly IFamilyServiceV2 _familyServiceV2;
    private readonly IUsageServiceV2 _usageServiceV2;
    private readonly ISettingsServiceV2 _settingsServiceV2;
    private readonly ISessionSyncService _sessionSyncService;
    private readonly IChildActiveFamilyResolver _childActiveFamilyResolver;
    private readonly INavigationService _navigationService;
    private readonly ILogger<ChildSummaryViewModel> _logger;
    /// <summary>
    /// Optional; when absent the policy day is resolved from DateTime.UtcNow instead.
    /// </summary>
    private readonly ITrustedTimeProvider? _trustedTimeProvider;
    /// <summary>
    /// Child whose summary is shown, set only by OnNavigatedTo; LoadAsync and every navigation
    /// command return early while it is null.
    /// </summary>
    private FamilyMemberCard? _card;
    /// <summary>
    /// Reset at the start of each load and set by SyncSessionsBeforeUsageReadAsync, so sessions
    /// sync at most once per load.
    /// </summary>
    private bool _sessionsSyncedForCurrentLoad;
    /// <summary>
    /// Incremented for each load; loaders compare their captured value against it before writing,
    /// so results from a superseded load are dropped.
    /// </summary>
    private int _loadVersion;

    /// <summary>
    /// Last successful gaming minutes per child when the latest fetch returned 0.
    /// Localized gaming-platform timestamps can make freshly played sessions appear
    /// outside the policy day for a brief window; keeping the last good value avoids
    /// flashing a false "no gaming" state.
    /// </summary>
    private readonly Dictionary<string, double> _lastKnownTodayGameUsageMinutesByChild = new(StringComparer.Ordinal);

    /// <summary>
    /// Last successful device-equivalent category totals per child for the weekly
    /// header when the weekly series fetches return nothing.
    /// </summary>
    private readonly Dictionary<string, (double ScreenMinutes, double GameMinutes)> _lastKnownWeeklyCategoryTotalsByChild
        = new(StringComparer.Ordinal);

    /// <summary>
    /// Last successful weekly gaming hours per child, used to backfill today's bucket
    /// when a later weekly response still publishes a lagging zero.
    /// </summary>
    private readonly Dictionary<string, List<double>> _lastKnownWeeklyGameHoursByChild
        = new(StringComparer.Ordinal);

    /// <summary>
    /// Read-only view of _card, so OnNavigatedTo raises its change notification by hand.
    /// </summary>
    public FamilyMemberCard? MemberCard => _card;

    public INavigationService NavigationService => _navigationService;

    /// <summary>
    /// Rebuilt on every load from the family's members whose role is Child.
    /// </summary>
    public ObservableCollection<FamilyMemberCard> FamilyMembers { get; } = new();

    [ObservableProperty]
    private string _childName = string.Empty;

    [ObservableProperty]
    private double _screenTimeProgress;

    [ObservableProperty]
    private string _screenTimeRemainingText = string.Empty;

    [ObservableProperty]
    private double _gameTimeProgress;

    [ObservableProperty]
    private string _gameTimeRemainingText = string.Empty;

    [ObservableProperty]
    private bool _isLoading;

    [ObservableProperty]
    private bool _hasWeeklyCategoryChart;

    /// <summary>
    /// Replaced as a whole array rather than mutated, so every assignment is followed by an
    /// explicit OnPropertyChanged.
    /// </summary>
    public ISeries[] PieSeries { get; private set; } = Array.Empty<ISeries>();

    public ObservableCollection<UsageCategoryLegendItem> CategoryLegend { get; } = new();

    [ObservableProperty]
    private bool _hasTopApps;

    [ObservableProperty]
    private string _topAppsEmptyText = TopAppsEmptyDefaultText;

    public ObservableCollection<ChildTopAppItem> TopApps { get; } = new();

    public ObservableCollection<string> PlaceholderCategories { get; } = new()
    {
        "Category 1",
        "Category 2",
        "Category 3",
        "Category 4"
    };

    /// <summary>
    /// Shown when no apps are listed, including after a failed or cancelled top-apps request; a
    /// forbidden response switches to TopAppsNotInPlanText instead.
    /// </summary>
    internal const string TopAppsEmptyDefaultText = "No app usage recorded today yet.";

    internal const string TopAppsNotInPlanText = "App-level usage is part of the Family plan.";

    private const int TopAppsCount = 5;

    // Slice colours for the child's weekly screen time breakdown.
    private static readonly SKColor[] CategoryPalette =
    {
        SKColor.Parse("#925CAD"),
        SKColor.Parse("#651579"),
        SKColor.Parse("#8A13A8"),
        SKColor.Parse("#530966")
    };

    public ChildSummaryViewModel(
        IFamilyServiceV2 familyServiceV2,
        IUsageServiceV2 usageServiceV2,
        ISettingsServiceV2 settingsServiceV2,
        ISessionSyncService sessionSyncService,
        IChildActiveFamilyResolver childActiveFamilyResolver,
        INavigationService navigationService,
        ILogger<ChildSummaryViewModel> logger,
        ITrustedTimeProvider? trustedTimeProvider = null)
    {
        _familyServiceV2 = familyServiceV2;
        _usageServiceV2 = usageServiceV2;
        _settingsServiceV2 = settingsServiceV2;
        _sessionSyncService = sessionSyncService;
        _childActiveFamilyResolver = childActiveFamilyResolver;
        _navigationService = navigationService;
        _logger = logger;
        _trustedTimeProvider = trustedTimeProvider;
    }

    /// <summary>
    /// A parameter that is not a FamilyMemberCard is logged and ignored, leaving the previous child
    /// and data in place.
    /// </summary>
    public async void OnNavigatedTo(object parameter)
    {
        if (parameter is not FamilyMemberCard card)
        {
            _logger.LogWarning("Child summary expected FamilyMemberCard parameter.");
            return;
        }

        _card = card;
        // MemberCard has no generated notifier, so the binding is told of the new card here before
        // loading starts.
        OnPropertyChanged(nameof(MemberCard));
        ChildName = card.Name;
        await LoadAsync();
    }

    public void OnNavigatedFrom()
    {
        // No-op, but interface requires it.
    }

    private async Task LoadAsync()
    {
        if (_card is null)
        {
            return;
        }

        // The captured version lets the three parallel loaders detect that navigation started a
        // newer load while they were awaiting.
        var loadVersion = Interlocked.Increment(ref _loadVersion);
        _sessionsSyncedForCurrentLoad = false;
        IsLoading = true;
        HasWeeklyCategoryChart = false;
        HasTopApps = false;
        // Visible results are cleared before any request so the previous child's chart, legend and
        // apps do not stay on screen during the load.
        TopApps.Clear();
        CategoryLegend.Clear();
        PieSeries = Array.Empty<ISeries>();
        OnPropertyChanged(nameof(PieSeries));

        try
        {
            var family = await _familyServiceV2.GetFamilyAsync();
            // With no family nothing is loaded, but the finally block still clears IsLoading.
            if (family is null)
            {
                return;
            }

            var familyData = family.ToFamilyData();
            var familyId = familyData.Id.ToString();
            var children = familyData.Members
                .Where(m => m.Role == FamilyRole.Child)
                .Select(m => FamilyMemberCard.Create(m, 0, 0, 0, 0))
                .ToList();

            FamilyMembers.Clear();
            foreach (var child in children)
            {
                FamilyMembers.Add(child);
            }

            // Runs before any usage read so today's figures include the latest synced sessions; a
            // sync failure is logged and loading continues.
            await SyncSessionsBeforeUsageReadAsync();

            var childActiveFamilyId = await _childActiveFamilyResolver.ResolveChildActiveFamilyIdAsync(_card.UserId);
            // Usage is read in the child's active family when the resolver finds one, otherwise in
            // the family just loaded.
            var usageFamilyId = childActiveFamilyId ?? familyId;
            // The policy day supplies the date key, weekday and date that the time-left and weekly
            // loaders use to pick today's data.
            var policyDay = await FamilyPolicyDayResolver.ResolveAsync(
                _settingsServiceV2,
                usageFamilyId,
                _trustedTimeProvider?.UtcNow ?? DateTime.UtcNow,
                _logger);

            // The loaders run concurrently and each checks the load version on its own before
            // writing; they catch their own request failures, so the outer catch mainly covers the
            // family, sync and policy-day steps.
            await Task.WhenAll(
                LoadTimeLeftTodayAsync(_card.UserId, usageFamilyId, policyDay, loadVersion),
                LoadWeeklyCategoryChartAsync(_card.UserId, usageFamilyId, policyDay, loadVersion),
                LoadTopAppsAsync(_card.UserId, usageFamilyId, loadVersion));
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to load child summary for {UserId}", _card.UserId);
        }
        finally
        {
            // Runs on every exit path, including early returns and failures, so the loading
            // indicator never stays on.
            IsLoading = false;
        }
    }

    /// <summary>
    /// Today's usage against today's limit, approved extensions included, for the gaming and
    /// screen time tiles. With a limit table present a day without an entry has no limit; a limit
    /// that could not be read shows as unavailable.
    /// </summary>
    private async Task LoadTimeLeftTodayAsync(string childUserId, string familyId, FamilyPolicyDay policyDay, int expectedLoadVersion)
    {
        DailySummaryDTO? dailyStats = null;
        try
        {
            // A failed daily-stats read leaves dailyStats null; screen minutes then read as 0 and
            // approved extensions are not added.
            dailyStats = await _usageServiceV2.GetDailyStatisticsAsync(childUserId, policyDay.DateKey, familyId);
        }
        catch (Exception ex)
        {
            _logger.LogDebug(ex, "Daily stats failed for child summary user {UserId}", childUserId);
        }

        // The fresh today read is preferred over the stats figure for gaming;
        // ResolveTodayGameUsageMinutes decides between them and the per-child cache.
        var todayGameUsage = await GetTodayUsageResultAsync(childUserId, "GameTime", familyId);
        var gameMinutes = ResolveTodayGameUsageMinutes(childUserId, dailyStats, todayGameUsage);
        var screenMinutes = dailyStats is not null ? GetEffectiveDailyScreenMinutes(dailyStats) : 0;

        // Null limits stand for "unavailable" and stay null when the limits request fails or
        // returns no per-day table.
        double? screenLimit = null;
        double? gameLimit = null;
        try
        {
            var limits = await _settingsServiceV2.GetUsageLimitsAsync(childUserId, familyId);
            if (limits?.UsageLimitByDay is not null)
            {
                // Matches the entry whose Day equals the weekday name, ignoring case, for example
                // "monday" for DayOfWeek.Monday; no matching entry gives a limit of 0, which
                // GetTimeLeft shows as no limit.
                var todayEntry = limits.UsageLimitByDay.FirstOrDefault(d =>
                    d.Day.Equals(policyDay.DayOfWeek.ToString(), StringComparison.OrdinalIgnoreCase));
                screenLimit = todayEntry?.ScreenTime?.TimeLimitMinutes ?? 0;
                gameLimit = todayEntry?.Game?.TimeLimitMinutes ?? 0;
            }
        }
        catch (Exception ex)
        {
            _logger.LogDebug(ex, "Usage limits failed for child summary user {UserId}", childUserId);
        }

        // Lifted nullable addition keeps a null limit null, so an unavailable limit stays
        // unavailable; for example a 60 minute limit plus a 15 minute approved extension gives 75.
        if (dailyStats is not null)
        {
            screenLimit += dailyStats.ApprovedExtensionScreenTimeMinutes;
            gameLimit += dailyStats.ApprovedExtensionGameTimeMinutes;
        }

        // Checked after all awaits so a superseded load cannot overwrite the tiles of a newer one.
        if (!ShouldApplyLoadResult(expectedLoadVersion))
        {
            return;
        }

        (ScreenTimeProgress, ScreenTimeRemainingText) = GetTimeLeft(screenMinutes, screenLimit);
        (GameTimeProgress, GameTimeRemainingText) = GetTimeLeft(gameMinutes, gameLimit);
    }

    /// <summary>
    /// Progress is a percentage held to 0–100; a null limit reads as unavailable and a zero or
    /// negative one as no limit.
    /// </summary>
    private static (double Progress, string RemainingText) GetTimeLeft(double usedMinutes, double? limitMinutes) =>
        limitMinutes switch
        {
            null => (0, FamilyMemberCard.UnknownLimitText),
            <= 0 => (0, FamilyMemberCard.NoLimitText),
            _ => (Math.Clamp(usedMinutes * 100d / limitMinutes.Value, 0d, 100d), FormatRemaining(limitMinutes.Value - usedMinutes)),
        };

    /// <summary>
    /// A fresh /usage/today read; a failed read gives no minutes and IsSuccess false.
    /// </summary>
    private async Task<TryUsageResult> GetTodayUsageResultAsync(string childUserId, string limitType, string? familyId)
    {
        // Any exception, including a forbidden or cancelled request, becomes a failed result
        // instead of propagating into the parallel load.
        try
        {
            var todayUsage = await _usageServiceV2.GetTodayUsageAsync(childUserId, limitType, familyId);
            return new TryUsageResult(todayUsage.TotalMinutes, IsSuccess: true);
        }
        catch (Exception ex)
        {
            _logger.LogDebug(ex, "Today usage unavailable for {LimitType} for child summary user {UserId}", limitType, childUserId);
            return new TryUsageResult(null, IsSuccess: false);
        }
    }

    /// <summary>
    /// Fills the weekly doughnut from the last seven days, falling back to cached totals when the
    /// request fails or returns no days, and hides the chart when there is nothing positive to
    /// show.
    /// </summary>
    private async Task LoadWeeklyCategoryChartAsync(string childUserId, string familyId, FamilyPolicyDay policyDay, int expectedLoadVersion)
    {
        IReadOnlyList<DailySummaryDTO>? dailySummaries = null;
        try
        {
            // Forbidden, cancelled and other failures are only logged and leave dailySummaries
            // null, which sends the method to the cache branch.
            dailySummaries = await _usageServiceV2.GetLast7DaysStatisticsAsync(childUserId, familyId);
        }
        catch (RequestException ex) when (ex.HttpStatusCode == HttpStatusCode.Forbidden)
        {
            _logger.LogDebug(ex, "Weekly stats forbidden for child summary user {UserId}", childUserId);
        }
        catch (OperationCanceledException ex)
        {
            _logger.LogDebug(ex, "Weekly stats cancelled for child summary user {UserId}", childUserId);
        }
        catch (Exception ex)
        {
            _logger.LogDebug(ex, "Weekly stats failed for child summary user {UserId}", childUserId);
        }

        double screenMinutes;
        double gameMinutes;

        if (dailySummaries is { Count: > 0 })
        {
            // A separate today read for this loader, used to replace the stats-based gaming figure
            // in today's weekly bucket.
            var todayGameUsage = await GetTodayUsageResultAsync(childUserId, "GameTime", familyId);
            var (days, screenTimeHours, gameTimeHours) =
                BuildWeeklyMappedUsage(dailySummaries, todayGameUsage, policyDay.Date);
            // Patches today's bucket from the last weekly load only when the today read failed and
            // the bucket is zero.
            MergeWeeklyGameWithCache(childUserId, days, gameTimeHours, todayGameUsage.IsSuccess, policyDay.DayOfWeek);
            // The mapped series are in hours, so totals are turned back into minutes; for example
            // 1.5 hours becomes 90 minutes.
            screenMinutes = screenTimeHours.Sum(hours => hours * 60d);
            gameMinutes = gameTimeHours.Sum(hours => hours * 60d);
            // Stores the merged gaming hours so a later load can backfill today's bucket from
            // them.
            _lastKnownWeeklyGameHoursByChild[childUserId] = gameTimeHours.ToList();
        }
        else if (_lastKnownWeeklyCategoryTotalsByChild.TryGetValue(childUserId, out var cached)
            && (cached.ScreenMinutes > 0 || cached.GameMinutes > 0))
        {
            screenMinutes = cached.ScreenMinutes;
            gameMinutes = cached.GameMinutes;
        }
        else
        {
            if (!ShouldApplyLoadResult(expectedLoadVersion))
            {
                return;
            }

            HasWeeklyCategoryChart = false;
            return;
        }

        // All-zero totals hide the chart and skip the cache update, so earlier positive totals
        // stay available as a fallback.
        if (screenMinutes <= 0 && gameMinutes <= 0)
        {
            if (!ShouldApplyLoadResult(expectedLoadVersion))
            {
                return;
            }

            HasWeeklyCategoryChart = false;
            return;
        }

        if (!ShouldApplyLoadResult(expectedLoadVersion))
        {
            return;
        }

        // Totals are cached only once the version check passes and at least one of them is
        // positive.
        _lastKnownWeeklyCategoryTotalsByChild[childUserId] = (screenMinutes, gameMinutes);
        ApplyWeeklyCategorySeries(screenMinutes, gameMinutes);
    }

    /// <summary>
    /// Loads up to five of today's top apps, shows the plan message when the service answers
    /// forbidden, and otherwise leaves the default empty text.
    /// </summary>
    private async Task LoadTopAppsAsync(string childUserId, string familyId, int expectedLoadVersion)
    {
        var items = new List<ChildTopAppItem>();
        var emptyText = TopAppsEmptyDefaultText;

        try
        {
            var topApps = await _usageServiceV2.GetTopAppsTodayAsync(childUserId, familyId);
            items = MapTopApps(topApps);
        }
        catch (RequestException ex) when (ex.HttpStatusCode == HttpStatusCode.Forbidden)
        {
            _logger.LogDebug(ex, "Top apps forbidden for child summary user {UserId}", childUserId);
            emptyText = TopAppsNotInPlanText;
        }
        catch (OperationCanceledException ex)
        {
            _logger.LogDebug(ex, "Top apps cancelled for child summary user {UserId}", childUserId);
        }
        catch (Exception ex)
        {
            _logger.LogDebug(ex, "Top apps failed for child summary user {UserId}", childUserId);
        }

        // Stale results are discarded before touching TopApps, which may already hold a newer
        // load's items.
        if (!ShouldApplyLoadResult(expectedLoadVersion))
        {
            return;
        }

        TopApps.Clear();
        foreach (var item in items)
        {
            TopApps.Add(item);
        }

        TopAppsEmptyText = emptyText;
        // Derived from the collection after the refill, so an empty or failed result hides the
        // list and shows TopAppsEmptyText.
        HasTopApps = TopApps.Count > 0;
    }

    internal static List<ChildTopAppItem> MapTopApps(TopAppsTodayDTO? topApps)
    {
        if (topApps?.Apps is null)
        {
            return new List<ChildTopAppItem>();
        }

        // Apps with blank names are removed before Take, so up to five named apps are kept in the
        // order the service returned them.
        return topApps.Apps
            .Where(app => !string.IsNullOrWhiteSpace(app.AppName))
            .Take(TopAppsCount)
            .Select(app =>
            {
                // Only absolute https URIs with a host are kept for store and icon links; anything
                // else becomes null and the store link is hidden.
                var storeUri = TryGetHttpsUri(app.StoreUrl, out var httpsStore) ? httpsStore!.AbsoluteUri : null;
                var storeName = app.StoreName?.Trim();

                return new ChildTopAppItem
                {
                    DisplayName = app.AppName!,
                    TimePlayedText = FormatDurationMinutes(app.TotalMinutes),
                    IsGame = app.IsGame,
                    IconUrl = TryGetHttpsUri(app.IconUrl, out var httpsIcon) ? httpsIcon!.AbsoluteUri : null,
                    HasStoreLink = storeUri is not null,
                    StoreUri = storeUri,
                    StoreLinkText = BuildStoreLinkText(storeName)
                };
            })
            .ToList();
    }

    /// <summary>
    /// A blank or null store name gives the generic text; otherwise the trimmed name is used, for
    /// example " Store " gives "View on Store".
    /// </summary>
    internal static string BuildStoreLinkText(string? storeName)
    {
        return string.IsNullOrWhiteSpace(storeName)
            ? "View store page"
            : $"View on {storeName.Trim()}";
    }

    internal static bool TryGetHttpsUri(string? value, out Uri? uri)
    {
        if (!string.IsNullOrWhiteSpace(value)
            && Uri.TryCreate(value.Trim(), UriKind.Absolute, out var parsed)
            && parsed.Scheme == Uri.UriSchemeHttps
            && !string.IsNullOrEmpty(parsed.Host))
        {
            uri = parsed;
            return true;
        }

        uri = null;
        return false;
    }

    /// <summary>
    /// Builds the doughnut and its legend from up to two categories, skipping any category whose
    /// total is not positive.
    /// </summary>
    private void ApplyWeeklyCategorySeries(double screenMinutes, double gameMinutes)
    {
        var categories = new List<(string Label, double Minutes)>();
        if (screenMinutes > 0)
        {
            categories.Add(("Screen time", screenMinutes));
        }

        if (gameMinutes > 0)
        {
            categories.Add(("Gaming time", gameMinutes));
        }

        if (categories.Count == 0)
        {
            HasWeeklyCategoryChart = false;
            return;
        }

        var series = new List<ISeries>();
        CategoryLegend.Clear();

        for (var i = 0; i < categories.Count; i++)
        {
            var (label, rawMinutes) = categories[i];
            // Minutes are rounded for both the slice and the legend, so 90.6 minutes shows as "1h
            // 31m".
            var minutes = Math.Round(rawMinutes);
            // There are at most two categories, so only the first two palette colours are used.
            var color = CategoryPalette[i % CategoryPalette.Length];

            series.Add(new PieSeries<double>
            {
                Name = label,
                Values = new ObservableCollection<double> { minutes },
                InnerRadius = 40,
                Fill = new LiveChartsCore.SkiaSharpView.Painting.SolidColorPaint(color),
                DataLabelsFormatter = (ChartPoint<double, DoughnutGeometry, LabelGeometry> chartPoint) =>
                    $"{label} {FormatDurationMinutes(chartPoint.Model)}"
            });

            CategoryLegend.Add(new UsageCategoryLegendItem
            {
                Name = label,
                TimeText = FormatDurationMinutes(minutes),
                DotBrush = new SolidColorBrush(Windows.UI.Color.FromArgb(color.Alpha, color.Red, color.Green, color.Blue))
            });
        }

        PieSeries = series.ToArray();
        OnPropertyChanged(nameof(PieSeries));
        HasWeeklyCategoryChart = true;
    }

    /// <summary>
    /// Picks a safe gamed time for UI consumers. Always prefers a fresh /usage/today read
    /// over the stats endpoint because Xbox/PSN localized timestamps can make /usage/today
    /// legitimately undercount today by several minutes right before the next Apps.Sync,
    /// which is a valid state we don't want to flash to 0 or fall back on.
    /// Only when the fresh own-usage read fails (forbidden, transport error, etc.) do we
    /// fall back to the stats endpoint and the per-child cached value.
    /// </summary>
    private double ResolveTodayGameUsageMinutes(
        string childUserId,
        DailySummaryDTO? dailyStats,
        TryUsageResult todayGameUsage)
    {
        // Stats gaming minutes are 0 when stats are missing; hasStats keeps that case apart from
        // real stats reading 0.
        var statsGame = dailyStats is not null ? GetEffectiveDailyGameMinutes(dailyStats) : 0;
        var hasStats = dailyStats is not null;

        // Order on a successful read: fresh minutes above 0, then stats above 0, then a cached
        // value above 0, then 0; for example fresh 0, stats 0 and cached 35 gives 35.
        if (todayGameUsage.IsSuccess)
        {
            // Fresh /usage/today is authoritative whenever it's reachable, even when it
            // reads 0. When the child just played and the timestamps are still being
            // backfilled by the platform sync, /usage/today may legitimately read 0
            // for a few minutes. Trust the last non-zero we saw to avoid flashing the
            // UI to "no gaming left" during that window; if no prior non-zero exists,
            // that really is a fresh day.
            var fresh = todayGameUsage.Minutes ?? 0;

            if (fresh > 0)
            {
                _lastKnownTodayGameUsageMinutesByChild[childUserId] = fresh;
                return fresh;
            }

            if (hasStats && statsGame > 0)
            {
                _lastKnownTodayGameUsageMinutesByChild[childUserId] = statsGame;
                return statsGame;
            }

            if (_lastKnownTodayGameUsageMinutesByChild.TryGetValue(childUserId, out var transientCached)
                && transientCached > 0)
            {
                return transientCached;
            }

            // Caching 0 records that no gaming has been seen for this child today on this path.
            _lastKnownTodayGameUsageMinutesByChild[childUserId] = 0;
            return 0;
        }

        // On a failed read, stats above 0 win, then any cached value, even 0, then the stats
        // figure itself, which is 0 here.
        if (hasStats && statsGame > 0)
        {
            _lastKnownTodayGameUsageMinutesByChild[childUserId] = statsGame;
            return statsGame;
        }

        if (_lastKnownTodayGameUsageMinutesByChild.TryGetValue(childUserId, out var cached))
        {
            return cached;
        }

        return statsGame;
    }

    private static double GetEffectiveDailyScreenMinutes(DailySummaryDTO summary)
    {
        // Negative totals count as 0; a positive total is used directly, and only a zero total
        // falls back to allowance plus time bank, itself held at 0 or more.
        var payload = Math.Max(0, summary.TotalScreenTime.TotalMinutes);
        if (payload > 0)
        {
            return payload;
        }

        return Math.Max(
            0,
            summary.AllowanceScreenTime.TotalMinutes + summary.TimeBankScreenTime.TotalMinutes);
    }

    private static double GetEffectiveDailyGameMinutes(DailySummaryDTO summary)
    {
        // Same rule as the screen figure: a positive total wins, otherwise allowance plus time
        // bank, never below 0.
        var payload = Math.Max(0, summary.TotalGameTime.TotalMinutes);
        if (payload > 0)
        {
            return payload;
        }

        return Math.Max(
            0,
            summary.AllowanceGameTime.TotalMinutes + summary.TimeBankGameTime.TotalMinutes);
    }

    /// <summary>
    /// Maps last-week stats onto the local 7-day row. <paramref name="todayGameUsage"/> replaces the day's
    /// gaming minutes from the stats payload only when it is an authoritative successful read (including 0).
    /// A failed request keeps stats-based gaming so transient errors never erase real gaming time.
    /// </summary>
    internal static (List<string> Days, List<double> ScreenTimeHours, List<double> GameTimeHours) BuildWeeklyMappedUsage(
        IEnumerable<DailySummaryDTO> dailySummaries,
        TryUsageResult todayGameUsage,
        DateOnly today)
    {
        // Each summary becomes a UsageDTO with gaming minutes first, then screen minutes, then its
        // date as yyyy-MM-dd; MapUsage.MapUsageToWeekDays arranges these into day labels and hour
        // series.
        var summaryDtos = dailySummaries
            .Select(ds => new UsageDTO(
                GetEffectiveWeeklyGameMinutes(ds, todayGameUsage, today),
                GetEffectiveWeeklyScreenMinutes(ds),
                ds.Date.ToString("yyyy-MM-dd")))
            .ToList();

        var (days, screenTimeHours, gameTimeHours) = MapUsage.MapUsageToWeekDays(summaryDtos);
        return (days, screenTimeHours, gameTimeHours);
    }

    private static double GetEffectiveWeeklyScreenMinutes(DailySummaryDTO summary)
        => AlriTra.Core.Helpers.UsageEffectiveTime.GetEffectiveScreenMinutes(summary);

    private static double GetEffectiveWeeklyGameMinutes(
        DailySummaryDTO summary,
        TryUsageResult todayGameUsage,
        DateOnly today)
    {
        var effective = AlriTra.Core.Helpers.UsageEffectiveTime.GetEffectiveGameMinutes(summary);

        // Only the summary whose date matches the policy day is replaced; every other day keeps
        // the value from UsageEffectiveTime.
        if (DateOnly.FromDateTime(summary.Date) != today)
        {
            return effective;
        }

        if (todayGameUsage.IsSuccess)
        {
            // A successful today read replaces the stats figure even when it is 0, and a null
            // Minutes counts as 0.
            return todayGameUsage.Minutes ?? 0;
        }

        return effective;
    }

    /// <summary>
    /// Reuse today's reconciled gaming value from the last successful weekly load
    /// when the current response published a lagging zero — applied after the
    /// reconciled weekly mapping. Only the policy-day bucket is patched;
    /// no earlier buckets are touched. No cache entry means no backfill.
    /// </summary>
    private void MergeWeeklyGameWithCache(
        string childUserId,
        List<string> days,
        List<double> gameTimeHours,
        bool hasAuthoritativeTodayGame,
        DayOfWeek today)
    {
        // A successful today read, zero or not, already decided today's bucket, so the cache is
        // not consulted.
        if (hasAuthoritativeTodayGame)
        {
            return;
        }

        if (!_lastKnownWeeklyGameHoursByChild.TryGetValue(childUserId, out var cached) || cached.Count == 0)
        {
            return;
        }

        MergeTodayGameHoursFromCache(days, gameTimeHours, cached, today);
    }

    /// <summary>
    /// Patch the today bucket index with the cached hours when the current
    /// value is still zero. Compared by three-letter weekday so "Wednesday"
    /// matches the "Wed" day labels. Other days and a present non-zero
    /// value are left untouched.
    /// </summary>
    internal static void MergeTodayGameHoursFromCache(
        List<string> days,
        List<double> gameTimeHours,
        IReadOnlyList<double> cachedGameHours,
        DayOfWeek today)
    {
        var todayName = today.ToString();
        var jsShort = todayName.Length >= 3 ? todayName[..3] : todayName;
        // Walks only as far as the shortest of the three lists, so a cached series of a different
        // length cannot index past any list; cached values are matched by position, not by date.
        var length = Math.Min(days.Count, Math.Min(gameTimeHours.Count, cachedGameHours.Count));

        for (var i = 0; i < length; i++)
        {
            var dayShort = days[i].Length >= 3 ? days[i][..3] : days[i];
            if (!string.Equals(dayShort, jsShort, StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }

            // For example, with today at index 3, a current 0 and cached 1.5 hours, the bucket
            // becomes 1.5; a current value above 0 is kept.
            if (gameTimeHours[i] <= 0 && cachedGameHours[i] > 0)
            {
                gameTimeHours[i] = cachedGameHours[i];
            }
        }
    }

    /// <summary>
    /// A result applies only if no later LoadAsync has incremented the version since this loader's
    /// load began.
    /// </summary>
    private bool ShouldApplyLoadResult(int expectedLoadVersion) => expectedLoadVersion == _loadVersion;

    /// <summary>
    /// Syncs sessions once per load so today's usage reads reflect the latest
    /// sessions; repeated calls within the same load are skipped.
    /// </summary>
    private async Task SyncSessionsBeforeUsageReadAsync()
    {
        if (_sessionsSyncedForCurrentLoad)
        {
            return;
        }

        try
        {
            await _sessionSyncService.SyncSessions();
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Session sync failed before loading child summary usage data.");
        }
        finally
        {
            // Set in finally, so a failed sync also counts as done for this load and is not
            // retried until the next one.
            _sessionsSyncedForCurrentLoad = true;
        }
    }

    private static string FormatRemaining(double minutes)
    {
        if (minutes <= 0)
        {
            return "0 min remaining";
        }

        // Hours and minutes are truncated, not rounded: 125.7 gives "2h 5 min remaining", 120
        // gives "2h remaining" and 0.5 gives "0 min remaining".
        var hours = (int)(minutes / 60);
        var mins = (int)(minutes % 60);

        if (hours > 0 && mins > 0)
            return $"{hours}h {mins} min remaining";
        if (hours > 0)
            return $"{hours}h remaining";
        return $"{mins} min remaining";
    }

    internal static string FormatDurationMinutes(double minutes)
    {
        if (minutes <= 0)
        {
            return "0m";
        }

        // Truncates like FormatRemaining but in short form: 75.9 gives "1h 15m", 60 gives "1h",
        // 0.4 gives "0m", and zero or negative gives "0m".
        var hours = (int)(minutes / 60);
        var mins = (int)(minutes % 60);

        if (hours > 0 && mins > 0)
            return $"{hours}h {mins}m";
        if (hours > 0)
            return $"{hours}h";
        return $"{mins}m";
    }

    [RelayCommand]
    private void OpenSchedule()
    {
        if (_card is null)
        {
            return;
        }

        // The target page is named by its view model's full type name and receives the same card,
        // so it opens for the same child.
        _navigationService.NavigateTo(typeof(ChildScheduleViewModel).FullName!, _card);
    }

    [RelayCommand]
    private void OpenControls()
    {
        if (_card is null)
        {
            return;
        }

        _navigationService.NavigateTo(typeof(ChildControlsViewModel).FullName!, _card);
    }

    [RelayCommand]
    private void OpenChoreRewards()
    {
        if (_card is null)
        {
            return;
        }

        _navigationService.NavigateTo(typeof(ChildQuestProgressViewModel).FullName!, _card);
    }

    [RelayCommand]
    private async Task OpenStoreAsync(string? uriString)
    {
        // The command parameter is checked again at launch, so only absolute https URIs with a
        // host are opened; any other value is logged and ignored.
        if (!TryGetHttpsUri(uriString, out var uri))
        {
            _logger.LogWarning("Refused to open a store URI that is not absolute https");
            return;
        }

        try
        {
            // Launch failures are logged and swallowed so the command never throws to the UI.
            await Launcher.LaunchUriAsync(uri!);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to open store URI");
        }
    }
}
