/*
 * Listens for clock tamper events between Start and Stop and logs each one. For a child user, when
 * a notification client is supplied, it also sends a child-usage notification carrying the skew
 * details. An in-flight flag guarded by _sync allows one send at a time. A 24-hour cooldown, kept
 * in a JSON file in the state directory, allows one per day. The timestamp is written only after
 * the API reports success, so a failed send leaves the next event free to try again.
 */
using System.Text.Json;
using ApplicationInsights.Core.Interfaces;
using AlriTra.Core.Contracts.Services;
using AlriTra.Helpers;
using AlriTra.Services.DTO.Notifications;
using TamperEventArgs = AlriTra.Core.Contracts.Services.TrustedClockTamperEventArgs;
namespace AlriTra.Services;

/// <summary>
/// Reports trusted-clock tamper events to the parent as a child-usage notification,
/// at most once per cooldown period.
/// </summary>
public sealed class TrustedClockTamperMonitor
{
    /// <summary>
    /// Measured between the events' ExpectedUtc values, not their WallClockUtc.
    /// </summary>
    private static readonly TimeSpan ParentNotificationCooldown = TimeSpan.FromHours(24);
    /// <summary>
    /// The cooldown lives in a file, so it carries across process restarts. The default directory
    /// is the AlriTra folder under CommonApplicationData.
    /// </summary>
    private const string NotificationStateFileName = "trusted-clock-tamper-notification.json";

    private readonly ITrustedTimeProvider _trustedTimeProvider;
    private readonly INotificationApiClient _notificationApiClient;
    private readonly ICurrentUserService _currentUserService;
    private readonly ILoggerService _logger;
    private readonly string _stateDirectory;

    private bool _started;
    /// <summary>
    /// Set by a successful TryBeginParentNotification and reset in NotifyParentAsync's finally
    /// block, so overlapping events cannot send twice.
    /// </summary>
    private bool _notificationInFlight;
    private readonly object _sync = new();

    public TrustedClockTamperMonitor(
        ITrustedTimeProvider trustedTimeProvider,
        ICurrentUserService currentUserService,
        ILoggerService logger,
        INotificationApiClient? notificationApiClient = null,
        string? stateDirectory = null)
    {
        _trustedTimeProvider = trustedTimeProvider;
        _currentUserService = currentUserService;
        _logger = logger;
        _notificationApiClient = notificationApiClient!;
        _stateDirectory = stateDirectory
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "AlriTra");
    }

    public void Start()
    {
        lock (_sync)
        {
            // Repeated Start calls are ignored, so the handler is never attached twice.
            if (_started)
                return;

            _trustedTimeProvider.ClockTamperDetected += OnClockTamperDetected;
            // Runs after the handler is attached, so an event the provider flushes here can reach
            // OnClockTamperDetected.
            _trustedTimeProvider.FlushPendingTamperEventIfSubscribed();
            _started = true;
        }
    }

    public void Stop()
    {
        lock (_sync)
        {
            if (!_started)
                return;

            _trustedTimeProvider.ClockTamperDetected -= OnClockTamperDetected;
            _started = false;
        }
    }

    private void OnClockTamperDetected(object? sender, TamperEventArgs e)
    {
        _logger.LogInformation(
            "Clock tamper handled. SkewMinutes={0:F1}",
            e.Skew.TotalMinutes);

        // Every event is logged, but only child users with a notification client go on to notify
        // the parent.
        if (!_currentUserService.IsChild() || _notificationApiClient is null)
            return;

        // Not awaited; NotifyParentAsync catches and logs its own failures.
        _ = NotifyParentAsync(e);
    }

    private async Task NotifyParentAsync(TamperEventArgs e)
    {
        var notificationUtc = NormalizeUtc(e.ExpectedUtc);
        // Example: if the last saved send was at hour 0 and this event's expected time is hour 23,
        // the gap is under 24 hours and the send is suppressed. At hour 24 the gap is not less
        // than the cooldown, so it sends.
        if (!TryBeginParentNotification(notificationUtc))
        {
            _logger.LogInformation(
                "Clock tamper parent notification suppressed by cooldown. SkewMinutes={0:F1}",
                e.Skew.TotalMinutes);
            return;
        }

        try
        {
            // Fixed strings and RemainingMinutes of 0 describe a security event. Skew in the
            // metadata is rounded to one decimal, for example 90.04 becomes 90.0.
            var request = new CreateChildUsageNotificationRequest
            {
                GameName = "System clock",
                UsageType = "Security",
                RemainingMinutes = 0,
                ViolationReason = "SecurityEvent",
                Metadata = JsonSerializer.Serialize(new
                {
                    kind = "ClockTamper",
                    wallClockUtc = e.WallClockUtc,
                    expectedUtc = e.ExpectedUtc,
                    skewMinutes = Math.Round(e.Skew.TotalMinutes, 1)
                })
            };

            var notified = await _notificationApiClient.CreateChildUsageNotificationAsync(request);
            // Only a true result starts a new cooldown; false or an exception keeps the previous
            // timestamp.
            if (notified)
                SaveNotificationState(notificationUtc);
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
        }
        finally
        {
            // Cleared whatever the outcome, so a failed send doesn't block later events.
            lock (_sync)
            {
                _notificationInFlight = false;
            }
        }
    }

    private bool TryBeginParentNotification(DateTime notificationUtc)
    {
        lock (_sync)
        {
            if (_notificationInFlight)
                return false;

            // Read under the lock. A missing, unreadable or malformed file yields null, which
            // means no cooldown applies.
            var lastNotificationUtc = LoadNotificationState()?.LastNotificationUtc;
            if (lastNotificationUtc.HasValue
                && notificationUtc - NormalizeUtc(lastNotificationUtc.Value) < ParentNotificationCooldown)
            {
                return false;
            }

            _notificationInFlight = true;
            return true;
        }
    }

    private NotificationState? LoadNotificationState()
    {
        try
        {
            if (!File.Exists(NotificationStateFilePath))
                return null;

            var json = File.ReadAllText(NotificationStateFilePath);
            return JsonSerializer.Deserialize<NotificationState>(json);
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
            return null;
        }
    }

    private void SaveNotificationState(DateTime notificationUtc)
    {
        try
        {
            // Creates the state directory if needed; this does nothing when it already exists.
            Directory.CreateDirectory(_stateDirectory);
            File.WriteAllText(
                NotificationStateFilePath,
                JsonSerializer.Serialize(new NotificationState { LastNotificationUtc = notificationUtc }));
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
        }
    }

    /// <summary>
    /// Unspecified values are taken as UTC unchanged, and Local values are converted, so saved and
    /// new times compare on one basis.
    /// </summary>
    private static DateTime NormalizeUtc(DateTime value)
    {
        if (value.Kind == DateTimeKind.Utc)
            return value;
        if (value.Kind == DateTimeKind.Local)
            return value.ToUniversalTime();

        return DateTime.SpecifyKind(value, DateTimeKind.Utc);
    }

    private string NotificationStateFilePath =>
        Path.Combine(_stateDirectory, NotificationStateFileName);

    /// <summary>
    /// Serialized by System.Text.Json with default naming as a single LastNotificationUtc property.
    /// </summary>
    private sealed class NotificationState
    {
        public DateTime LastNotificationUtc { get; set; }
    }
}
