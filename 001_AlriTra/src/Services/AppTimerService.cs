/*
 * Tracks daily screen time in whole minutes and saves the total through the usage storage service
 * on every SetScreenTimeUsed call. Each call works out the policy day, the policy context key and
 * the user/family scope. It compares them with what the previous call saw, then reloads the stored
 * total, keeps the in-memory one, or clears it for a new day before adding a minute. The call
 * right after construction adds nothing, and later calls add a minute only while the session file
 * reads true.
 */
using AlriTra.Contracts.Services;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Helpers.Time;
using AlriTra.Core.Services;
using System;
using System.Diagnostics.CodeAnalysis;

namespace AlriTra.Services;

public class AppTimerService : IAppTimerService
{
  private const string DeviceLocalPolicyContextKey = "device-local";
  private readonly IUsageStorageService _usageStorageService;
  private readonly IDateTimeProvider _dateTimeProvider;
  private readonly IUserSessionFileService _userSessionFileService;
  private readonly ITrustedTimeProvider? _trustedTimeProvider;
  private readonly IFamilyPolicyClockResolver? _familyPolicyClockResolver;
  private readonly ICurrentUserService? _currentUserService;
  /// <summary>
  /// The policy day that the in-memory Duration belongs to; when it differs from the current policy
  /// day, the next SetScreenTimeUsed call runs ResetTimer.
  /// </summary>
  private DateOnly CurrentDate { get; set; }
  private TimeSpan Duration { get; set; } = TimeSpan.Zero;
  private bool IsStartUp { get; set; } = true;
  private (string? UserId, string? FamilyId) _lastUsageScope;
  private string? _lastPolicyContextKey;

  public AppTimerService(
    IUsageStorageService usageStorageService,
    IDateTimeProvider dateTimeProvider,
    IUserSessionFileService userSessionFileService,
    ITrustedTimeProvider? trustedTimeProvider = null,
    IFamilyPolicyClockResolver? familyPolicyClockResolver = null,
    ICurrentUserService? currentUserService = null)
  {
    _usageStorageService = usageStorageService;
    _dateTimeProvider = dateTimeProvider;
    _userSessionFileService = userSessionFileService;
    _trustedTimeProvider = trustedTimeProvider;
    _familyPolicyClockResolver = familyPolicyClockResolver;
    _currentUserService = currentUserService;
    _lastUsageScope = GetUsageScope();
    _lastPolicyContextKey = GetPolicyContextKey();
    CurrentDate = GetPolicyToday();
    Duration = GetPreviousDuration();
  }

  public TimeSpan GetScreenTimeUsed() => GetPreviousDuration();

  public void SetScreenTimeUsed()
  {
    DateOnly today = GetPolicyToday();
    string policyContextKey = GetPolicyContextKey();
    var currentScope = GetUsageScope();

    // A different user or family reloads whatever total storage holds and adopts today without
    // clearing it.
    if (_lastUsageScope != currentScope)
    {
      Duration = GetPreviousDuration();
      CurrentDate = today;
    }
    else if (_lastPolicyContextKey is not null &&
             !string.Equals(_lastPolicyContextKey, policyContextKey, StringComparison.OrdinalIgnoreCase))
    {
      // Deliberately not a ResetTimer: the usage already counted stays when only
      // the rules change, so a changed policy does not read back as a fresh daily cap.
      CurrentDate = today;
    }
    else if (CurrentDate != today)
    {
      ResetTimer();
    }
    else
    {
      // Same scope, context and day, so storage is the source: a stored 30 minutes is reloaded,
      // becomes 31 in IncreaseUsage and is saved back.
      Duration = GetPreviousDuration();
    }

    _lastPolicyContextKey = policyContextKey;
    _lastUsageScope = currentScope;
    IncreaseUsage();
    _usageStorageService.SaveScreenTimeUsageInfo(Duration);
  }

  private void IncreaseUsage()
  {
    bool isSessionActive = GetIsSessionActive();

    // Both conditions are needed; on the first call, or while the session is inactive, Duration
    // stays unchanged and only IsStartUp is cleared.
    if (!IsStartUp && isSessionActive)
    {
      Duration += TimeSpan.FromMinutes(1);
      return;
    }

    IsStartUp = false;
  }

  public void ResetTimer()
  {
    Duration = TimeSpan.Zero;
    _usageStorageService.ClearScreenTimeUsageInfo();
    CurrentDate = GetPolicyToday();
  }

  private DateOnly GetPolicyToday()
  {
    // Without trusted time the device date is used. With it, the resolver's policy clock decides
    // the day, and the device date is the fallback when there is no resolver or it returns no
    // clock.
    if (_trustedTimeProvider is null)
    {
      return _dateTimeProvider.Today;
    }

    DateTime utcNow = _trustedTimeProvider.UtcNow;
    IPolicyClock? policyClock = _familyPolicyClockResolver?.Resolve(utcNow);
    return policyClock is null
      ? _dateTimeProvider.Today
      : policyClock.GetDay(utcNow);
  }

  private string GetPolicyContextKey()
  {
    // Both services are needed for a resolver key; otherwise every call yields the same constant,
    // so the policy-change branch in SetScreenTimeUsed cannot fire.
    if (_trustedTimeProvider is null || _familyPolicyClockResolver is null)
    {
      return DeviceLocalPolicyContextKey;
    }

    return _familyPolicyClockResolver.GetPolicyContextKey(_trustedTimeProvider.UtcNow);
  }

  private (string? UserId, string? FamilyId) GetUsageScope() => (_currentUserService?.GetUserId(), _currentUserService?.GetFamilyId());

  private bool GetIsSessionActive()
  {
    try
    {
      string? content = _userSessionFileService.ReadFile(
        Configurations.ConfigurationManager.SessionSettings.FileName);
      // Only true/false text parses; anything else throws inside bool.Parse and counts as
      // inactive, as does an empty or unreadable file.
      return !string.IsNullOrEmpty(content) && bool.Parse(content);
    }
    catch
    {
      return false;
    }
  }

  private TimeSpan GetPreviousDuration()
    => _usageStorageService.LoadScreenTimeUsageInfo() ?? TimeSpan.Zero;
}
