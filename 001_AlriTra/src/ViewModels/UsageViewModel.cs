/*
 * Backs a page that shows each child's daily and weekly screen and game usage. OnNavigatedTo
 * starts a half-minute refresh timer, loads the family through the V2 service and falls back to
 * V1, then keeps the children the current user may see. For each child it loads weekly usage and
 * stores it in two member-keyed maps, then selects the first child and builds its daily figures,
 * limits, allowed hours and time bank data. _currentFamilyId decides whether the V2 or V1 services
 * are used, and _sessionsSyncedForCurrentLoad lets the session sync run once per navigation.
 * OnNavigatedFrom stops the timer and empties both maps.
 */
using System.Collections.ObjectModel;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using AlriTra.Contracts.Services;
using AlriTra.Contracts.ViewModels;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Contracts.Services.V2;
using AlriTra.Core.Models.AppUsage;
using AlriTra.Core.Models.Family;
using AlriTra.Core.Services.DTO.Usage;
using AlriTra.Core.Services.DTO.Usage.UsageV2;
using AlriTra.Core.Services.DTO.V2.Family;
using AlriTra.Core.Services.DTO.V2.Settings;
using AlriTra.Helpers;
using AlriTra.Helpers.LiveChart;
using AlriTra.Helpers.Usage;
using Microsoft.Extensions.Logging;
using Windows.System;

namespace AlriTra.ViewModels;

public partial class UsageViewModel : ChartSeriesBaseModel, INavigationAware, IDisposable
{
    private readonly IFamilyService _familyService;
    private readonly IFamilyServiceV2 _familyServiceV2;
    private readonly IUsageService _usageService;
    private readonly IUsageServiceV2 _usageServiceV2;
    private readonly ISettingsServiceV2 _settingsServiceV2;
    private readonly IUsageStorageService _usageStorageService;
    private readonly ICurrentUserService _currentUserService;
    private readonly ISessionSyncService _sessionSyncService;
    private readonly IUsageLimitsService _usageLimitsService;
    private readonly ITimeBankService _timeBankService;
    private readonly IFamilyFeaturesService _familyFeaturesService;
    private readonly IChildActiveFamilyResolver _childActiveFamilyResolver;
    private readonly ILogger<UsageViewModel> _logger;
    protected readonly DispatcherQueue _dispatcherQueue;

    // Current family context for V2 API calls
    private string? _currentFamilyId;
    /// <summary>
    /// Reset to false on each OnNavigatedTo and set to true after the first sync attempt, so every
    /// V2 read in one load shares a single sync.
    /// </summary>
    private bool _sessionsSyncedForCurrentLoad;

    [ObservableProperty] private DailyUsageData _selectedUsage;

    [ObservableProperty] private UsageLimitByDay _usageLimitByDay = new UsageLimitByDay();

    [ObservableProperty] private FamilyMember _selected;

    public ObservableCollection<FamilyMember> Children { get; } = new();

    [ObservableProperty] private bool _isLoading;

    [ObservableProperty] private string _text = string.Empty;

    [ObservableProperty] private string _screenAllowedStart = "00:00";

    [ObservableProperty] private string _screenAllowedEnd = "24:00";

    [ObservableProperty] private string _gameAllowedStart = "00:00";

    [ObservableProperty] private string _gameAllowedEnd = "24:00";

    private Timer? Timer { get; set; }
    /// <summary>
    /// Chart-ready weekly series, keyed by the member's Id string; UpdateWeeklyUsageUI reads it.
    /// </summary>
    private readonly Dictionary<string, SortedUsageData> usageDictionary = new();
    /// <summary>
    /// Raw weekly DTOs under the same key as usageDictionary; the V1 daily path reuses them so the
    /// week is not requested again.
    /// </summary>
    private readonly Dictionary<string, GetWeeklyUsageDTOs> weeklyUsageCache = new();

    public UsageViewModel(IFamilyService familyService,
        IFamilyServiceV2 familyServiceV2,
        IUsageService usageService,
        IUsageServiceV2 usageServiceV2,
        ISettingsServiceV2 settingsServiceV2,
        ICurrentUserService currentUserService,
        IUsageStorageService usageStorageService,
        ISessionSyncService sessionSyncService,
        IUsageLimitsService usageLimitsService,
        ITimeBankService timeBankService,
        IFamilyFeaturesService familyFeaturesService,
        IChildActiveFamilyResolver childActiveFamilyResolver,
        ILogger<UsageViewModel> logger)
    {
        // GetForCurrentThread returns null on a thread without a dispatcher queue, so the view
        // model has to be built on the UI thread for the timer callback to marshal its updates.
        _dispatcherQueue = DispatcherQueue.GetForCurrentThread();
        _familyService = familyService;
        _familyServiceV2 = familyServiceV2;
        _usageService = usageService;
        _usageServiceV2 = usageServiceV2;
        _settingsServiceV2 = settingsServiceV2;
        _currentUserService = currentUserService;
        _usageStorageService = usageStorageService;
        _sessionSyncService = sessionSyncService;
        _usageLimitsService = usageLimitsService;
        _timeBankService = timeBankService;
        _familyFeaturesService = familyFeaturesService;
        _childActiveFamilyResolver = childActiveFamilyResolver;
        _logger = logger;
    }

    private async Task<string?> ResolveMemberUsageFamilyIdAsync(string memberUserId)
    {
        // A child may belong to another active family; only when the resolver returns null is the
        // page's own family used. An empty string from the resolver is passed through and rejected
        // by the callers' whitespace check.
        var childFamilyId = await _childActiveFamilyResolver.ResolveChildActiveFamilyIdAsync(memberUserId);
        return childFamilyId ?? _currentFamilyId;
    }

    private void UpdateTimeCallback(object? state)
    {
        // Runs on a thread-pool timer thread; it does nothing until a child is selected and its
        // daily data exists.
        if (Selected != null && SelectedUsage != null)
        {
            var localScreenUsage =
                UsageHelper.ConvertMinutesToDouble(
                    _usageStorageService.LoadChildScreenTimeUsageInfo(Selected.UserId));
            var localGameUsage =
                UsageHelper.ConvertMinutesToDouble(
                    _usageStorageService.LoadChildGameUsageInfo(Selected.UserId));

            // The reads happen on the timer thread, but SelectedUsage is bound to the UI, so the
            // updates are queued to the dispatcher.
            _dispatcherQueue.TryEnqueue(() =>
            {
                // Values only ever rise here: if stored screen time is 42 minutes and the display
                // shows 40, it becomes 42, while a stored 38 leaves 40 in place.
                if (SelectedUsage.ScreenTime < localScreenUsage)
                    SelectedUsage.UpdateScreenUsageData(localScreenUsage);

                if (SelectedUsage?.GameTime < localGameUsage)
                    SelectedUsage.UpdateGameUsageData(localGameUsage);
            });
        }
    }

    private void UpdateText(string text)
    {
        Text = text;
        // The generated setter only raises a change when the value differs; this raises it again
        // in every case.
        OnPropertyChanged(nameof(Text));
    }

    public void OnNavigatedFrom()
    {
        Timer?.Dispose();
        Timer = null;
        usageDictionary.Clear();
        weeklyUsageCache.Clear();
    }

    public async void OnNavigatedTo(object parameter)
    {
        // First tick after 30 seconds, then every 30 seconds, until OnNavigatedFrom disposes it.
        Timer = new Timer(UpdateTimeCallback, null, TimeSpan.FromMinutes(0.5), TimeSpan.FromMinutes(0.5));
        _sessionsSyncedForCurrentLoad = false;

        UpdateText("Fetching daily and weekly usage...");
        IsLoading = true;
        try
        {
            // Try V2 family API first to get family context
            var familyDtoV2 = await _familyServiceV2.GetFamilyAsync();
            if (familyDtoV2 != null)
            {
                var familyData = familyDtoV2.ToFamilyData();
                // A non-empty id here routes every later call in this load to the V2 services.
                _currentFamilyId = familyData.Id.ToString();
                _logger.LogInformation(
                    "Usage page loaded family data for familyId: {FamilyId}, memberCount: {MemberCount}",
                    _currentFamilyId, familyData.Members?.Count ?? 0);
                await HandleWeeklyUsage(familyData);
            }
            else
            {
                // Fall back to V1 family API
                var familyData = await _familyService.GetFamily();
                if (familyData != null)
                {
                    // A null id makes HandleWeeklyUsage and HandleDailyUsage take their V1
                    // branches.
                    _currentFamilyId = null; // No family context - use V1 APIs
                    await HandleWeeklyUsage(familyData);
                }
            }

            // Runs only after the weekly data for all children is loaded, so the daily view starts
            // from the first child.
            await EnsureItemSelected();
        }
        catch
        {
            UpdateText("An error occurred while fetching data. Please try again.");
        }
        finally
        {
            // Runs on success and on failure, so the loading state always ends.
            IsLoading = false;
            UpdateText(string.Empty);
        }
    }

    private async Task HandleWeeklyUsage(FamilyData family)
    {
        // The filtered members are added to Children through AddRangeAsync together with a
        // callback that loads each member's weekly usage; both branches write to the two maps
        // under the member's Id.
        await Children.AddRangeAsync(FilterFamilyMember(family.Members), async item =>
        {
            if (!string.IsNullOrEmpty(_currentFamilyId))
            {
                // Family context available - use V2 APIs
                await SyncSessionsBeforeUsageReadAsync();
                await GetWeeklyUsageV2(item);
            }
            else
            {
                // No family context - fall back to V1 API
                var usage = await GetWeeklyUsage(item.Id.ToString());
                AddWeeklyUsageToDictionary(usage);
            }
        });
    }

    public async Task HandleDailyUsage(FamilyMember member)
    {
        // Zero stands for no limit found; the later branches treat zero specially.
        var screenTimeLimit = 0.0;
        var gameTimeLimit = 0.0;
        // Clears the previous child's hours so a child without a plan shows the whole day.
        ResetAllowedTimeRanges();

        // Read before any network call so the fallback and error paths can still show locally
        // stored usage.
        var localScreenUsage =
            UsageHelper.ConvertMinutesToDouble(_usageStorageService.LoadChildScreenTimeUsageInfo(member.UserId));
        var localGameUsage =
            UsageHelper.ConvertMinutesToDouble(_usageStorageService.LoadChildGameUsageInfo(member.UserId));

        if (!string.IsNullOrEmpty(_currentFamilyId))
        {
            await SyncSessionsBeforeUsageReadAsync();
            try
            {
                var usageFamilyId = await ResolveMemberUsageFamilyIdAsync(member.UserId);
                // With no family id, nothing more is requested and SelectedUsage keeps its earlier
                // value.
                if (string.IsNullOrWhiteSpace(usageFamilyId))
                {
                    // Child membership missing for current family context: keep UI stable and avoid cross-family usage requests.
                    return;
                }

                var limitsDTO = await _settingsServiceV2.GetUsageLimitsAsync(member.UserId, usageFamilyId);
                if (limitsDTO != null)
                {
                    // The plan is matched by the local weekday name, case-insensitively, against
                    // each entry's Day.
                    var today = DateTime.Now.DayOfWeek.ToString();
                    var todaysPlan =
                        limitsDTO.UsageLimitByDay?.FirstOrDefault(d =>
                            d.Day.Equals(today, StringComparison.OrdinalIgnoreCase));
                    if (todaysPlan != null)
                    {
                        screenTimeLimit = todaysPlan.ScreenTime?.TimeLimitMinutes ?? 0;
                        gameTimeLimit = todaysPlan.Game?.TimeLimitMinutes ?? 0;
                        SetAllowedTimeRanges(
                            todaysPlan.ScreenTime?.TimeRange?.Start,
                            todaysPlan.ScreenTime?.TimeRange?.End,
                            todaysPlan.Game?.TimeRange?.Start,
                            todaysPlan.Game?.TimeRange?.End);
                    }
                }

                // The statistics date uses the UTC calendar day as a four-digit year, month and
                // day joined by dashes, while the plan above uses the local weekday.
                var todayStr = DateTime.UtcNow.ToString("yyyy-MM-dd");
                DailySummaryDTO? dailyStats = null;
                try
                {
                    // Fetch daily statistics first to get "Today's Usage" over live aggregates
                    dailyStats = await _usageServiceV2.GetDailyStatisticsAsync(member.UserId, todayStr, usageFamilyId);
                }
                catch
                {
                }

                double limit;
                double current;

                if (dailyStats != null)
                {
                    // Approved extensions raise the plan limits before they are compared with the
                    // allowance.
                    screenTimeLimit += dailyStats.ApprovedExtensionScreenTimeMinutes;
                    gameTimeLimit += dailyStats.ApprovedExtensionGameTimeMinutes;

                    // A zero limit is replaced by double.MaxValue so the allowance wins. Example:
                    // plan 60 plus extension 15 gives 75; with an allowance of 80 minutes, limit
                    // is 75. With no plan and no extension, limit is the allowance itself.
                    limit = Math.Min(dailyStats.AllowanceScreenTime.TotalMinutes,
                        screenTimeLimit > 0 ? screenTimeLimit : double.MaxValue);
                    current = Math.Min(dailyStats.AllowanceGameTime.TotalMinutes,
                        gameTimeLimit > 0 ? gameTimeLimit : double.MaxValue);
                }
                else
                {
                    // Fallback to session aggregates
                    var screenUsageToday =
                        await _usageServiceV2.GetTodayUsageAsync(member.UserId, "ScreenTime", usageFamilyId);
                    var gameUsageToday =
                        await _usageServiceV2.GetTodayUsageAsync(member.UserId, "GameTime", usageFamilyId);

                    // Takes the larger of local and server values: local 45 and server 30 give 45.
                    limit = GetLargestNumber([localScreenUsage, screenUsageToday.TotalMinutes]);
                    current = GetLargestNumber([localGameUsage, gameUsageToday.TotalMinutes]);
                }

                SelectedUsage = new DailyUsageData(limit, current, screenTimeLimit, gameTimeLimit);

                // The statistics already fetched are passed on so the time bank load does not
                // request them again.
                await LoadTimeBankDataForChild(member.UserId, usageFamilyId, dailyStats);
            }
            catch (Exception ex)
            {
                // Any failure above in the V2 path ends up here, including a failed limits request
                // or usage aggregate.
                _logger.LogWarning(ex, "V2 usage API failed for userId: {UserId}, attempting to fetch safe limits",
                    member.UserId);

                // If we failed to get limits above, try one more time or handle default
                if (screenTimeLimit == 0 || gameTimeLimit == 0)
                {
                    try
                    {
                        var limitsDTO = await _settingsServiceV2.GetUsageLimitsAsync(member.UserId, _currentFamilyId);
                        if (limitsDTO != null)
                        {
                            var today = DateTime.Now.DayOfWeek.ToString();
                            var todaysPlan = limitsDTO.UsageLimitByDay?.FirstOrDefault(d =>
                                d.Day.Equals(today, StringComparison.OrdinalIgnoreCase));
                            if (todaysPlan != null)
                            {
                                screenTimeLimit = todaysPlan.ScreenTime?.TimeLimitMinutes ?? 0;
                                gameTimeLimit = todaysPlan.Game?.TimeLimitMinutes ?? 0;
                                SetAllowedTimeRanges(
                                    todaysPlan.ScreenTime?.TimeRange?.Start,
                                    todaysPlan.ScreenTime?.TimeRange?.End,
                                    todaysPlan.Game?.TimeRange?.Start,
                                    todaysPlan.Game?.TimeRange?.End);
                            }
                        }
                    }
                    catch (Exception retryEx)
                    {
                        _logger.LogWarning(retryEx, "Failed to retry limits fetch for userId: {UserId}", member.UserId);
                    }
                }

                // If still zero, use default to prevent showing 0/0
                if (screenTimeLimit == 0)
                {
                    // 120 screen minutes and 60 game minutes are used so the display never divides
                    // by or shows a zero limit.
                    screenTimeLimit = 120;
                    _logger.LogInformation("Using default screen time limit of {Limit} minutes for userId: {UserId}",
                        screenTimeLimit, member.UserId);
                }

                if (gameTimeLimit == 0)
                {
                    gameTimeLimit = 60;
                    _logger.LogInformation("Using default game time limit of {Limit} minutes for userId: {UserId}",
                        gameTimeLimit, member.UserId);
                }

                // On this error path the figures come only from local storage, and time bank data
                // is not loaded.
                SelectedUsage = new DailyUsageData(localScreenUsage, localGameUsage, screenTimeLimit, gameTimeLimit);
            }
        }
        else
        {
            // No family context - fall back to V1 API
            var familyMemberUsageLimits = await _usageLimitsService.GetUsageLimitsAsync(member.Id.ToString());
            // The V1 services key members by Id, not UserId.
            var screenTimeRange = familyMemberUsageLimits?.GetTodaysScreenTimeLimit()?.TimeRange;
            var gameTimeRange = familyMemberUsageLimits?.GetTodaysGameLimit()?.TimeRange;
            SetAllowedTimeRanges(screenTimeRange?.Start, screenTimeRange?.End, gameTimeRange?.Start,
                gameTimeRange?.End);

            GetCurrentUsageDTO? usage;
            // get the weekly usage infomration from the cache if available so we don't need to request it again for each family member
            if (weeklyUsageCache.TryGetValue(member.Id.ToString(), out var weeklyUsage))
                usage = _usageService.GetUsage(member.Id.ToString(), familyMemberUsageLimits, weeklyUsage);
            else
                usage = await _usageService.GetUsage(member.Id.ToString(), familyMemberUsageLimits);
            if (usage != null)
            {
                double limit = GetLargestNumber([localScreenUsage, usage.ScreenTime]);
                double current = GetLargestNumber([localGameUsage, usage.GameTime]);
                SelectedUsage = new DailyUsageData(limit, current, usage.ScreenTimeLimit, usage.GameTimeLimit);
            }
            else
            {
                // Without server data the local values are shown with zero limits.
                SelectedUsage = new DailyUsageData(localScreenUsage, localGameUsage, 0, 0);
            }
        }
    }

    private double GetLargestNumber(List<double> items)
    {
        // Max throws on an empty list; every caller passes exactly two values.
        return items.Max();
    }

    private void ResetAllowedTimeRanges()
    {
        ScreenAllowedStart = "00:00";
        ScreenAllowedEnd = "24:00";
        GameAllowedStart = "00:00";
        GameAllowedEnd = "24:00";
    }

    private void SetAllowedTimeRanges(string? screenStart, string? screenEnd, string? gameStart, string? gameEnd)
    {
        // Blank or missing values fall back to the full-day range of 00:00 to 24:00.
        ScreenAllowedStart = string.IsNullOrWhiteSpace(screenStart) ? "00:00" : screenStart;
        ScreenAllowedEnd = string.IsNullOrWhiteSpace(screenEnd) ? "24:00" : screenEnd;
        GameAllowedStart = string.IsNullOrWhiteSpace(gameStart) ? "00:00" : gameStart;
        GameAllowedEnd = string.IsNullOrWhiteSpace(gameEnd) ? "24:00" : gameEnd;
    }

    private async Task LoadTimeBankDataForChild(string childUserId, string familyId,
        AlriTra.Core.Services.DTO.Usage.UsageV2.DailySummaryDTO? existingDailyStats = null)
    {
        // Without both ids there is nothing to request, so any earlier time bank display is
        // cleared.
        if (string.IsNullOrWhiteSpace(familyId) || string.IsNullOrWhiteSpace(childUserId))
        {
            ClearTimeBankData();
            return;
        }

        try
        {
            // Check if TimeBank is enabled for this family
            var isEnabled = await _familyFeaturesService.GetTimeBankEnabledAsync(familyId);
            // When the feature is off the section is cleared rather than left showing stale
            // balances.
            if (!isEnabled)
            {
                ClearTimeBankData();
                return;
            }

            // Fetch balances
            var balances = await _timeBankService.GetBalancesAsync(childUserId, familyId);
            // Checked after the awaits because the fields below are set on SelectedUsage.
            if (SelectedUsage == null) return;

            SelectedUsage.TimeBankScreenMinutes = balances.Balances.ScreenTime;
            SelectedUsage.TimeBankGameMinutes = balances.Balances.GameTime;

            // Fetch daily stats if they weren't provided
            var dailyStats = existingDailyStats;
            if (dailyStats == null)
            {
                var todayStr = DateTime.UtcNow.ToString("yyyy-MM-dd");
                try
                {
                    dailyStats = await _usageServiceV2.GetDailyStatisticsAsync(childUserId, todayStr, familyId);
                }
                catch
                {
                    // Ignore failure here, we have the balances at least
                }
            }

            if (dailyStats != null)
            {
                // Minutes are rounded to whole numbers, so 12.6 becomes 13; when both rounded
                // values are zero the text is left empty.
                var spentScreen = (int)Math.Round(dailyStats.TimeBankScreenTime.TotalMinutes);
                var spentGame = (int)Math.Round(dailyStats.TimeBankGameTime.TotalMinutes);
                SelectedUsage.TimeBankSpentTodayText = spentScreen + spentGame > 0
                    ? $"Used today: Screen {spentScreen} min, Game {spentGame} min"
                    : "";
            }

            SelectedUsage.TimeBankSummaryText =
                $"Screen: {balances.Balances.ScreenTime} min  |  Game: {balances.Balances.GameTime} min";
            // Set only after every step above succeeds; any exception clears the whole section.
            SelectedUsage.HasTimeBankData = true;
        }
        catch
        {
            // TimeBank data is optional; don't break the UI if it fails
            ClearTimeBankData();
        }
    }

    private void ClearTimeBankData()
    {
        // Nothing to clear before the first daily load has created SelectedUsage.
        if (SelectedUsage == null)
            return;

        SelectedUsage.HasTimeBankData = false;
        SelectedUsage.TimeBankSummaryText = "";
        SelectedUsage.TimeBankSpentTodayText = "";
        SelectedUsage.TimeBankScreenMinutes = 0;
        SelectedUsage.TimeBankGameMinutes = 0;
    }

    private List<FamilyMember> FilterFamilyMember(List<FamilyMember> familyMembers)
    {
        var familyRole = _currentUserService.GetFamilyRole();
        var userId = _currentUserService.GetFamilyUserId();

        // A child sees only the member whose Id matches its own family user id; any other role
        // sees every member whose role is Child.
        return familyRole == FamilyRole.Child
            ? familyMembers.Where(x => x.Id.ToString() == userId).ToList()
            : familyMembers.Where(x => x.Role == FamilyRole.Child).ToList();
    }

    public async Task<GetWeeklyUsageDTOs?> GetWeeklyUsage(string familyMemberId)
    {
        return await _usageService.GetWeeklyUsage(familyMemberId);
    }

    private async Task GetWeeklyUsageV2(FamilyMember member)
    {
        // A no-op when another member in this load already triggered the sync.
        await SyncSessionsBeforeUsageReadAsync();

        // May be null; it is passed to the statistics request unchanged.
        var usageFamilyId = await ResolveMemberUsageFamilyIdAsync(member.UserId);

        var usageList =
            await _usageServiceV2.GetLast7DaysStatisticsAsync(member.UserId, usageFamilyId);

        if (usageList != null && usageList.Count > 0)
        {
            // Game minutes come before screen minutes in the UsageDTO constructor, and the date is
            // written in the same dashed form that AddWeeklyUsageToDictionary parses back.
            var usages = usageList.Select(ds => new UsageDTO(
                    ds.TotalGameTime.TotalMinutes,
                    ds.TotalScreenTime.TotalMinutes,
                    ds.Date.ToString("yyyy-MM-dd")))
                .ToList();

            // Keyed by the member's Id, matching the V1 path and UpdateWeeklyUsageUI, even though
            // the request used UserId.
            var usage = new GetWeeklyUsageDTOs(member.Id.ToString(), usages);
            AddWeeklyUsageToDictionary(usage);
        }
    }

    private void AddWeeklyUsageToDictionary(GetWeeklyUsageDTOs usage)
    {
        // sort the dictionary by date foreach week day usage info to be displayed in the chart.
        var sortedDayUsage =
            MapUsage.MapUsageToWeekDays(usage.Usage.OrderBy(x => DateTime.Parse(x.Date)).ToList());

        var days = sortedDayUsage.Item1;
        var screenTime = sortedDayUsage.Item2;
        var gameTime = sortedDayUsage.Item3;
        // Dictionary.Add throws on a duplicate key, so both maps must be emptied (OnNavigatedFrom
        // does this) before the same member is added again.
        usageDictionary.Add(usage.FamilyUserId, new SortedUsageData(days, screenTime, gameTime));

        weeklyUsageCache.Add(usage.FamilyUserId, usage);
    }

    // Update's the Bar Chart's UI with the selected family member's weekly usage info
    public void UpdateWeeklyUsageUI(string familyMemberId)
    {
        // An unknown id, or a child whose V2 week came back empty, leaves the chart as it is.
        if (usageDictionary.TryGetValue(familyMemberId, out var sortedUsage))
            SetUsage(sortedUsage.Days, sortedUsage.ScreenTime, sortedUsage.GameTime);
    }

    public async Task EnsureItemSelected()
    {
        // With no children, nothing is selected and no daily data is loaded.
        if (Children.Count > 0)
        {
            Selected = Children.First();
            await HandleDailyUsage(Selected);
        }
    }

    public void Dispose()
    {
    }

    private async Task SyncSessionsBeforeUsageReadAsync()
    {
        // A failed sync also sets the flag, in the finally block, so it is not retried until the
        // next navigation resets it.
        if (_sessionsSyncedForCurrentLoad)
            return;

        try
        {
            await _sessionSyncService.SyncSessions();
        }
        catch (Exception ex)
        {
            // A failed sync is logged and the usage reads continue.
            _logger.LogWarning(ex, "Session sync failed before loading usage page summaries.");
        }
        finally
        {
            _sessionsSyncedForCurrentLoad = true;
        }
    }
}
