/*
 * Drives a list page of daily and weekly schedule presets. On navigation it either reuses content
 * already rendered, when the retention coordinator finds the cached partition warm and no live
 * refresh due, or starts a cancellable load. The load reads the family id, fetches family data and
 * feature flags, and shows an upgrade view when the enabled flag is false. Otherwise it reads the
 * per-kind limits, fetches the presets and rebuilds the card collections. Session-clear and
 * family-change events wipe held state on the UI thread, and a family change reloads only while
 * the page is selected.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using AlriTra.Contracts.Services;
using AlriTra.Contracts.ViewModels;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Contracts.Services.V2;
using AlriTra.Core.Helpers;
using AlriTra.Core.Services.DTO.V2.Family;
using AlriTra.Core.Services.DTO.V2.SchedulePresets;
using AlriTra.Core.Services.DTO.V2.Subscription;
using AlriTra.Helpers;
using AlriTra.Models.SchedulePresets;
using Microsoft.Extensions.Logging;

namespace AlriTra.ViewModels;

/// <summary>
/// List + tabs ViewModel for Schedule Presets (Daily + Weekly).
/// </summary>
public partial class SchedulePresetsViewModel : ObservableObject, INavigationAware, IDisposable
{
    /// <summary>
    /// Feature keys are matched case-insensitively against the family feature list by FeatureBool
    /// and FeatureInt.
    /// </summary>
    private const string EnabledKey = "schedule_presets_enabled";
    private const string DailyMaxKey = "schedule_presets_daily_max";
    private const string WeeklyMaxKey = "schedule_presets_weekly_max";

    private readonly ISchedulePresetService _presetService;
    private readonly IFamilyServiceV2 _familyServiceV2;
    private readonly IFamilyFeaturesService _familyFeaturesService;
    private readonly ICurrentUserService _currentUserService;
    private readonly IUserInfoStorageService _userInfoStorageService;
    private readonly ILogger<SchedulePresetsViewModel> _logger;

    /// <summary>
    /// Captured at the start of each load; when it is blank the load ends early without an error.
    /// </summary>
    private string? _familyId;

    /// <summary>
    /// These raw lists back the count properties and feed RebuildCards, so they must be filled
    /// before RaisePresetNotifications runs.
    /// </summary>
    private readonly List<DailySchedulePresetDTO> _dailyPresets = new();
    private readonly List<WeeklySchedulePresetDTO> _weeklyPresets = new();

    private readonly NavigationRetentionCoordinator _retention = new();
    internal NavigationRetentionCoordinator RetentionCoordinator => _retention;
    /// <summary>
    /// Source for the load in progress; each LoadAsync replaces it, and it is cancelled on
    /// navigating away or on a family change.
    /// </summary>
    private CancellationTokenSource? _loadCts;
    /// <summary>
    /// Kept as an int so it works with Volatile.Read/Write; 1 means the page is currently shown.
    /// </summary>
    private int _isPageSelected = 0;
    /// <summary>
    /// Set after a successful load and cleared on session or family reset; CanRenderWarm uses it to
    /// decide whether cached content may be shown.
    /// </summary>
    private bool _hasRenderedContent;
    /// <summary>
    /// Null when the constructing thread has no dispatcher queue, in which case queued UI work runs
    /// inline.
    /// </summary>
    private Microsoft.UI.Dispatching.DispatcherQueue? _dispatcherQueue;

    public ObservableCollection<DailyPresetCard> DailyCards { get; } = new();
    public ObservableCollection<WeeklyPresetCard> WeeklyCards { get; } = new();

    [ObservableProperty] private bool _isLoading;
    [ObservableProperty] private bool _isRefreshing;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(HasError))] private string? _errorMessage;
    [ObservableProperty] private bool _showUpgrade;

    /// <summary>
    /// Starts on "Weekly"; any value other than "Daily" or "Weekly" hides both lists.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(ShowDailyList), nameof(ShowWeeklyList), nameof(IsDailyTabActive), nameof(IsWeeklyTabActive))] private string _selectedTab = "Weekly";

    /// <summary>
    /// A max of 0 means no limit: the count text shows only the count, and the AtMax and OverMax
    /// flags stay false.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(DailyCountText), nameof(DailyAtMax), nameof(DailyOverMax), nameof(CanCreateDaily))] private int _dailyMax;
    [ObservableProperty, NotifyPropertyChangedFor(nameof(WeeklyCountText), nameof(WeeklyAtMax), nameof(WeeklyOverMax), nameof(CanCreateWeekly))] private int _weeklyMax;

    public INavigationService NavigationService { get; }

    public bool HasError => !string.IsNullOrEmpty(ErrorMessage);
    public int DailyCount => _dailyPresets.Count;
    public int WeeklyCount => _weeklyPresets.Count;

    /// <summary>
    /// For example, 3 presets with a max of 5 give "3/5", and with a max of 0 they give "3".
    /// </summary>
    public string DailyCountText => DailyMax > 0 ? $"{DailyCount}/{DailyMax}" : DailyCount.ToString();
    public string WeeklyCountText => WeeklyMax > 0 ? $"{WeeklyCount}/{WeeklyMax}" : WeeklyCount.ToString();

    /// <summary>
    /// AtMax blocks creation through CanCreate and the New commands; OverMax flags a count above
    /// the limit, such as 6 presets with a max of 5.
    /// </summary>
    public bool DailyAtMax => DailyMax > 0 && DailyCount >= DailyMax;
    public bool WeeklyAtMax => WeeklyMax > 0 && WeeklyCount >= WeeklyMax;
    public bool DailyOverMax => DailyMax > 0 && DailyCount > DailyMax;
    public bool WeeklyOverMax => WeeklyMax > 0 && WeeklyCount > WeeklyMax;
    public bool CanCreateDaily => !DailyAtMax;
    public bool CanCreateWeekly => !WeeklyAtMax;

    public bool IsDailyTabActive => SelectedTab == "Daily";
    public bool IsWeeklyTabActive => SelectedTab == "Weekly";
    /// <summary>
    /// The upgrade view takes precedence over either list.
    /// </summary>
    public bool ShowDailyList => IsDailyTabActive && !ShowUpgrade;
    public bool ShowWeeklyList => IsWeeklyTabActive && !ShowUpgrade;
    public bool HasNoDailyPresets => DailyCount == 0;
    public bool HasNoWeeklyPresets => WeeklyCount == 0;

    public SchedulePresetsViewModel(
        ISchedulePresetService presetService,
        IFamilyServiceV2 familyServiceV2,
        IFamilyFeaturesService familyFeaturesService,
        ICurrentUserService currentUserService,
        IUserInfoStorageService userInfoStorageService,
        INavigationService navigationService,
        ILogger<SchedulePresetsViewModel> logger)
    {
        _presetService = presetService;
        _familyServiceV2 = familyServiceV2;
        _familyFeaturesService = familyFeaturesService;
        _currentUserService = currentUserService;
        _userInfoStorageService = userInfoStorageService;
        NavigationService = navigationService;
        _logger = logger;
        // A queue is only found if the view model is built on a thread that has one.
        _dispatcherQueue = TryGetDispatcherQueue();
        // These subscriptions are removed again in Dispose.
        _currentUserService.InfoCleared += OnSessionCleared;
        _currentUserService.ActiveFamilyChanged += OnActiveFamilyChanged;
    }

    public Task? OnNavigatedToTask { get; private set; }

    public void OnNavigatedTo(object parameter)
    {
        // Marked as selected before deciding, so a family change during the load will trigger a
        // reload.
        System.Threading.Volatile.Write(ref _isPageSelected, 1);
        // Hot-path retention: skip load when prior data still fresh.
        var cacheKeyNavigatedTo = CachePartition.BuildRetentionKey(_userInfoStorageService);
        // Warm path: content was rendered for the same retention key and the freshness policy asks
        // for no live refresh, so the busy flags are cleared and a completed task is exposed.
        if (_retention.CanRenderWarm(_hasRenderedContent, cacheKeyNavigatedTo) &&
            !_retention.ShouldRefreshLive(PageFreshnessPolicy.SchedulePresets, DateTimeOffset.UtcNow))
        {
            IsRefreshing = false;
            IsLoading = false;
            OnNavigatedToTask = Task.CompletedTask;
            return;
        }

        // Stored so a caller can await the load started by navigation.
        OnNavigatedToTask = LoadAsync();
    }

    public void OnNavigatedFrom()
    {
        System.Threading.Volatile.Write(ref _isPageSelected, 0);
        // The load checks its token only after the presets fetch, so earlier awaits still run to
        // completion.
        _loadCts?.Cancel();
    }

    public Task LoadAsync()
    {
        _loadCts?.Cancel();
        var cts = new CancellationTokenSource();
        _loadCts = cts;
        return LoadInternalAsync(cts.Token);
    }

    private async Task LoadInternalAsync(CancellationToken ct)
    {
        IsLoading = true;
        IsRefreshing = true;
        ErrorMessage = null;
        ShowUpgrade = false;

        // Only if this token is still current at the end does the coordinator record the partition
        // and the completion time, so an older overlapping load cannot mark the page fresh.
        var token = _retention.BeginLoad();

        try
        {
            _familyId = _currentUserService.GetFamilyId();
            // With no family the load finishes quietly and leaves existing data as it is.
            if (string.IsNullOrWhiteSpace(_familyId)) { IsLoading = false; IsRefreshing = false; return; }

            // The key is taken before the awaits, so the render is recorded against the session
            // that started the load.
            var partition = CachePartition.BuildRetentionKey(_userInfoStorageService);

            // Its return value is not used; the call is awaited before the features are read.
            await _familyServiceV2.GetFamilyAsync();

            var features = await _familyFeaturesService.GetFamilyFeaturesAsync(_familyId);

            // A missing flag counts as enabled; only an explicit false shows the upgrade view, and
            // in that case the limits and lists are left unchanged.
            var scheduleEnabled = FeatureBool(features, EnabledKey) ?? true;
            if (!scheduleEnabled)
            {
                ShowUpgrade = true;
                IsLoading = false; IsRefreshing = false;
                return;
            }

            // A missing limit becomes 0, which means unlimited.
            DailyMax = FeatureInt(features, DailyMaxKey) ?? 0;
            WeeklyMax = FeatureInt(features, WeeklyMaxKey) ?? 0;

            // Cleared before the fetch, so a retry does not append duplicates.
            _dailyPresets.Clear();
            _weeklyPresets.Clear();

            var result = await _presetService.GetPresetsAsync(_familyId);
            // A cancelled load returns here, and the finally block still clears the busy flags.
            if (ct.IsCancellationRequested) return;

            _dailyPresets.AddRange(result.DailyPresets);
            _weeklyPresets.AddRange(result.WeeklyPresets);

            // Cards are rebuilt before notifications are raised, so bound views see the new cards
            // and counts together.
            RebuildCards();
            RaisePresetNotifications();

            _hasRenderedContent = true;
            if (_retention.IsCurrent(token))
            {
                _retention.MarkRendered(partition);
                _retention.MarkLiveCompleted(DateTimeOffset.UtcNow);
            }
        }
        catch (OperationCanceledException) { }
        catch (Exception ex)
        {
            // Any other failure is shown through ErrorMessage, which also turns HasError on.
            ErrorMessage = ex.Message;
            _logger.LogError(ex, "Failed to load schedule presets");
        }
        finally
        {
            // Runs on every exit, including cancellation and the early returns.
            IsRefreshing = false;
            IsLoading = false;
        }
    }

    private void RebuildCards()
    {
        // Indexes daily presets by id for the weekly cards; presets without an id are left out,
        // and for a duplicate id the first one wins.
        var dailyById = _dailyPresets
            .Where(p => !string.IsNullOrEmpty(p.Id))
            .GroupBy(p => p.Id!)
            .ToDictionary(g => g.Key, g => g.First());

        DailyCards.Clear();
        foreach (var dto in _dailyPresets)
            DailyCards.Add(new DailyPresetCard(dto, _weeklyPresets));

        WeeklyCards.Clear();
        foreach (var dto in _weeklyPresets)
            WeeklyCards.Add(new WeeklyPresetCard(dto, dailyById));
    }

    /// <summary>
    /// Performs the same reset as a family change, but without cancelling or reloading.
    /// </summary>
    private void OnSessionCleared()
    {
        EnqueueOnUiThread(() =>
        {
            _retention.Reset();
            _hasRenderedContent = false;
            _dailyPresets.Clear();
            _weeklyPresets.Clear();
            DailyCards.Clear();
            WeeklyCards.Clear();
            ShowUpgrade = false;
            RaisePresetNotifications();
        });
    }

    private void OnActiveFamilyChanged()
    {
        // The running load is cancelled at once, before the reset queued on the UI thread.
        _loadCts?.Cancel();
        EnqueueOnUiThread(() =>
        {
            _retention.Reset();
            _hasRenderedContent = false;
            _dailyPresets.Clear();
            _weeklyPresets.Clear();
            DailyCards.Clear();
            WeeklyCards.Clear();
            ShowUpgrade = false;
            RaisePresetNotifications();
            // Reloads only when the page is shown; otherwise the next navigation loads, because
            // the reset makes a warm render impossible.
            if (System.Threading.Volatile.Read(ref _isPageSelected) == 1)
                OnNavigatedToTask = LoadAsync();
        });
    }

    /// <summary>
    /// Detaches from the user service events so they no longer reach this instance.
    /// </summary>
    public void Dispose()
    {
        _currentUserService.InfoCleared -= OnSessionCleared;
        _currentUserService.ActiveFamilyChanged -= OnActiveFamilyChanged;
    }

    private void EnqueueOnUiThread(Microsoft.UI.Dispatching.DispatcherQueueHandler action)
    {
        // Falls back to running inline when there is no queue or it refuses the item.
        if (_dispatcherQueue != null && _dispatcherQueue.TryEnqueue(action)) return;
        action();
    }

    private static Microsoft.UI.Dispatching.DispatcherQueue? TryGetDispatcherQueue()
    {
        // Any exception while getting the queue is treated as having no queue.
        try { return Microsoft.UI.Dispatching.DispatcherQueue.GetForCurrentThread(); }
        catch { return null; }
    }

    /// <summary>
    /// Computed properties have no generated change events, so every property derived from the
    /// lists is raised by hand after the lists change.
    /// </summary>
    private void RaisePresetNotifications()
    {
        OnPropertyChanged(nameof(DailyCount));
        OnPropertyChanged(nameof(WeeklyCount));
        OnPropertyChanged(nameof(DailyCountText));
        OnPropertyChanged(nameof(WeeklyCountText));
        OnPropertyChanged(nameof(DailyAtMax));
        OnPropertyChanged(nameof(WeeklyAtMax));
        OnPropertyChanged(nameof(DailyOverMax));
        OnPropertyChanged(nameof(WeeklyOverMax));
        OnPropertyChanged(nameof(CanCreateDaily));
        OnPropertyChanged(nameof(CanCreateWeekly));
        OnPropertyChanged(nameof(HasNoDailyPresets));
        OnPropertyChanged(nameof(HasNoWeeklyPresets));
        OnPropertyChanged(nameof(ShowDailyList));
        OnPropertyChanged(nameof(ShowWeeklyList));
    }

    /// <summary>
    /// Generated hook: the visibility of both lists depends on ShowUpgrade.
    /// </summary>
    partial void OnShowUpgradeChanged(bool value)
    {
        OnPropertyChanged(nameof(ShowDailyList));
        OnPropertyChanged(nameof(ShowWeeklyList));
    }

    [RelayCommand]
    private void SelectTab(string tab)
    {
        // Blank tab names are ignored.
        if (!string.IsNullOrWhiteSpace(tab)) SelectedTab = tab;
    }

    [RelayCommand]
    private void NewDaily()
    {
        // The same check as CanCreateDaily, so a stale binding cannot open the editor past the
        // limit.
        if (DailyAtMax) return;
        NavigateToEditor(PresetEditorRequest.CreateDaily());
    }

    [RelayCommand]
    private void NewWeekly()
    {
        if (WeeklyAtMax) return;
        NavigateToEditor(PresetEditorRequest.CreateWeekly());
    }

    [RelayCommand]
    private void EditDaily(DailyPresetCard? card)
    {
        // Cards without an id cannot be opened for editing.
        if (card == null || string.IsNullOrEmpty(card.Dto.Id)) return;
        NavigateToEditor(PresetEditorRequest.EditDaily(card.Dto.Id!));
    }

    [RelayCommand]
    private void EditWeekly(WeeklyPresetCard? card)
    {
        if (card == null || string.IsNullOrEmpty(card.Dto.Id)) return;
        NavigateToEditor(PresetEditorRequest.EditWeekly(card.Dto.Id!));
    }

    private void NavigateToEditor(PresetEditorRequest request)
    {
        // Navigates by the editor view model's full name and passes the request as the parameter.
        NavigationService.NavigateTo(typeof(SchedulePresetEditorViewModel).FullName!, request, false);
    }

    [RelayCommand]
    private async Task RetryAsync()
    {
        await LoadAsync();
    }

    [RelayCommand]
    private void OpenSubscriptionPage()
    {
        try
        {
            // Opens the subscription web page through the shell's default handler; any failure to
            // launch is swallowed.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
            {
                FileName = "https://app.example/Home/Subscriptions",
                UseShellExecute = true,
            });
        }
        catch { }
    }

    /// <summary>
    /// Takes the first feature whose key matches case-insensitively; the result is null if the
    /// response, its list or the key is missing.
    /// </summary>
    private static bool? FeatureBool(FamilyFeaturesResponse? features, string key)
        => features?.Features?.FirstOrDefault(f => string.Equals(f.FeatureKey, key, StringComparison.OrdinalIgnoreCase))?.BoolValue;

    private static int? FeatureInt(FamilyFeaturesResponse? features, string key)
        => features?.Features?.FirstOrDefault(f => string.Equals(f.FeatureKey, key, StringComparison.OrdinalIgnoreCase))?.NumericValue;
}
