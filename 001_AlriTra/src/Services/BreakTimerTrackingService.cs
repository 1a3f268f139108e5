/*
 * Drives BreakTimerService once a minute and keeps its settings current. A threading timer,
 * started in the constructor, posts each tick to the dispatcher queue; every fifth tick, and the
 * first one too, it also fetches break settings from the cloud settings API for a child. That
 * fetch stores a local copy and rewrites the per-user keys that BreakTimerService reads on each
 * run. Each tick then reloads activation, visibility and break state, so the one-minute interval
 * is what makes each Run equal one minute of play or break. DataUpdated is raised on the
 * dispatcher thread, both after each run and when BreakTimerService reports a change.
 */
using Microsoft.UI.Dispatching;
using AlriTra.Contracts.Services;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Contracts.Services.V2;
using AlriTra.Core.Models.Family;

namespace AlriTra.Services;

public class BreakTimerTrackingService : IBreakTimerTrackingService
{
    private readonly IBreakTimerService _breakTimerService;
    private readonly ISettingsServiceV2 _settingsServiceV2;
    private readonly ICurrentUserService _currentUserService;
    private readonly IUsageSettingsService _usageSettingsService;
    private readonly ILocalSettingsService _localSettingsService;
    /// <summary>
    /// Captured from the constructing thread; timer callbacks post onto it.
    /// </summary>
    private readonly DispatcherQueue _dispatcherQueue = DispatcherQueue.GetForCurrentThread();
    private Timer _timeUpdateTimer;
    protected readonly TimeSpan _updateInterval;
    private int _ticksSinceLastApiRefresh;
    /// <summary>
    /// One API refresh every five ticks, which is five minutes at the 60-second interval.
    /// </summary>
    private const int ApiRefreshIntervalTicks = 5;

    public BreakTimerTrackingService(
        IBreakTimerService breakTimerService,
        ISettingsServiceV2 settingsServiceV2,
        ICurrentUserService currentUserService,
        IUsageSettingsService usageSettingsService,
        ILocalSettingsService localSettingsService)
    {
        _breakTimerService = breakTimerService;
        _settingsServiceV2 = settingsServiceV2;
        _currentUserService = currentUserService;
        _usageSettingsService = usageSettingsService;
        _localSettingsService = localSettingsService;
        _updateInterval = TimeSpan.FromSeconds(60);
        // BreakTimerService's updates are forwarded through OnDataUpdated onto the dispatcher
        // thread.
        _breakTimerService.DataUpdated += OnDataUpdated;
        // Fire the very first cycle right after Start() by pre-loading the counter.
        _ticksSinceLastApiRefresh = ApiRefreshIntervalTicks;
        StartTimeUpdates();
    }

    public void RunBreakTimer()
    {
        FetchSettings();

        // Visibility is set from the activation flag just fetched, before CheckForBreak decides
        // whether to run.
        _breakTimerService.GetIsBreakTimerVisible();

        _breakTimerService.CheckForBreak();

        DataUpdated?.Invoke();
    }

    public void FetchSettings()
    {
        _breakTimerService.FetchActivationSettings();
    }

    public void StartTimeUpdates()
    {
        if (_timeUpdateTimer == null)
        {
            _timeUpdateTimer = new Timer(UpdateTimeCallback, null, 0, (int)_updateInterval.TotalMilliseconds);
        }
    }

    private void UpdateTimeCallback(object state)
    {
        _dispatcherQueue.TryEnqueue(() =>
        {
            _ticksSinceLastApiRefresh++;
            if (_ticksSinceLastApiRefresh >= ApiRefreshIntervalTicks)
            {
                _ticksSinceLastApiRefresh = 0;
                // Not awaited; RunBreakTimer runs right after the fetch starts, so settings it
                // writes may only take effect on a later tick.
                _ = RefreshSettingsFromApiAsync();
            }
            RunBreakTimer();
        });
    }

    private async Task RefreshSettingsFromApiAsync()
    {
        // Only a child session fetches; for other users the stored keys stay as they are.
        if (!_currentUserService.IsChild())
        {
            return;
        }

        try
        {
            var familyId = _currentUserService.GetFamilyId();
            if (string.IsNullOrWhiteSpace(familyId))
            {
                return;
            }

            var settings = await _settingsServiceV2.GetBreakTimerSettingsAsync(familyId);
            if (settings is null)
            {
                return;
            }

            var userId = _currentUserService.GetFamilyUserId();

            var localKey = "break_settings_" + userId;
            // The DTO is saved under a per-user key before the legacy keys are rewritten.
            await _localSettingsService.SaveSettingAsync(localKey, settings);

            SyncLegacyBreakSettings(settings, userId);
        }
        catch
        {
            // Fire and forget — keep the timer running with the last-known local copy.
        }
    }

    // Translates the V2 cloud DTO into the legacy per-user settings keys so
    // consumers that still read them observe the change.
    private void SyncLegacyBreakSettings(Core.Services.DTO.V2.Settings.UpdateBreakTimerSettingsDTO settings, string legacyUserId)
    {
        // The user id is the prefix of every key written below, so without it nothing is written.
        if (string.IsNullOrWhiteSpace(legacyUserId))
        {
            return;
        }

        // Clamped to 1–480 and 1–60 minutes, with a lead time of 5 when the API sends zero or
        // less. Example: IntervalMinutes 600 becomes 480, and 0 becomes 1.
        var intervalMinutes = Math.Clamp(settings.IntervalMinutes, 1, 480);
        var warningMinutes = settings.WarningMinutesBefore > 0 ? settings.WarningMinutesBefore : 5;
        var durationMinutes = Math.Clamp(settings.BreakDurationMinutes, 1, 60);

        // The flag comes from whether the settings apply to this family member's id, though keys
        // are prefixed with the family user id; when it is false, BreakTimerService turns break
        // monitoring off on its next run.
        _usageSettingsService.SetSettingsBool(legacyUserId + "IsBreakEnabled",
            settings.AppliesTo(_currentUserService.GetFamilyMemberUserId()));
        _usageSettingsService.SetSettings(legacyUserId + "BreakEnforcement",
            settings.Enforcement ?? "Warning");
        _usageSettingsService.SetSettingsInt(legacyUserId + "BreakInterval", intervalMinutes);
        _usageSettingsService.SetSettingsInt(legacyUserId + "BreakLeadTime", warningMinutes);
        _usageSettingsService.SetSettingsInt(legacyUserId + "BreakDuration", durationMinutes);
    }

    public void StopTimeUpdates()
    {
        _timeUpdateTimer?.Dispose();
        _timeUpdateTimer = null;
    }

    public BreakTimerData Data
    {
        // No copy of its own: this is BreakTimerService's live data object.
        get => _breakTimerService.Data;
    }

    public event Action DataUpdated;

    public void OnDataUpdated()
    {
        // BreakTimerService may raise its event on any thread, so listeners are always called
        // through the queue.
        _dispatcherQueue.TryEnqueue(() =>
        {
            DataUpdated?.Invoke();
        });
    }
}
