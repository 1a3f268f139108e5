using System.Globalization;

using AlriTra.Contracts.Services;
using AlriTra.Helpers;
using AlriTra.Messages;

using CommunityToolkit.Mvvm.Messaging;

using Microsoft.Extensions.Logging;

namespace AlriTra.Services;

/// <summary>
/// Raises the toast for a paused Time Bank (<see cref="ITimeBankPauseToastNotifier"/>), de-duplicated per
/// pause identity (the pause instant, or the pause-until date when no instant is known), and sends a
/// <see cref="TimeBankPauseChangedMessage"/> whenever the observed pause state changes or a toast is shown.
/// A signal carrying a notification id toasts for a new pause; other signals toast only when the pause
/// identity changed since the last observed signal.
/// </summary>
public sealed class TimeBankPauseToastNotifier : ITimeBankPauseToastNotifier
{
    /// <summary>
    /// Used for the through-date part of the key when a pause has no end date and no known pause
    /// instant.
    /// </summary>
    private const string OpenEndedKey = "open-ended";

    private readonly IAppNotificationService _appNotificationService;
    private readonly Func<string, string?> _lookup;
    private readonly ILogger<TimeBankPauseToastNotifier>? _logger;
    // The child whose pause state this instance tracks. A device (and this app process) can host more
    // than one account over time, so the change-detection state below is reset when the child changes.
    private string? _childUserId;
    // Whether any signal has been observed for the current child yet; the first one only seeds the state.
    private bool _hasObserved;
    private string? _lastSeenKey;
    private (bool Paused, DateOnly? PausedThroughDate) _lastSeenState;
    // The pause identity this process has already shown a toast for; cleared when a signal is not paused.
    private string? _lastToastedKey;
    private readonly object _lock = new();

    public TimeBankPauseToastNotifier(
        IAppNotificationService appNotificationService,
        Func<string, string?>? lookup = null,
        ILogger<TimeBankPauseToastNotifier>? logger = null)
    {
        _appNotificationService = appNotificationService;
        _lookup = lookup ?? TimeBankPauseText.ResourceLookup;
        _logger = logger;
    }

    /// <inheritdoc />
    public bool NotifyIfNew(
        string childUserId,
        bool paused,
        DateOnly? pausedThroughDate,
        DateTime? pausedAtUtc,
        string? notificationId = null)
    {
        // The key is computed outside the lock because it depends only on the arguments.
        var key = PauseKey(paused, pausedThroughDate, pausedAtUtc);

        (bool Paused, DateOnly? PausedThroughDate) eventState = (paused, paused ? pausedThroughDate : null);
        bool keyChanged, stateChanged, toast;

        lock (_lock)
        {
            // A different child signed in on this (shared) device — forget everything tracked for the
            // previous one before judging this signal.
            if (!string.Equals(childUserId ?? string.Empty, _childUserId, StringComparison.OrdinalIgnoreCase))
            {
                _childUserId = childUserId ?? string.Empty;
                _hasObserved = false;
                _lastSeenKey = null;
                _lastSeenState = default;
                _lastToastedKey = null;
            }

            // Both flags are false on the first signal, which only seeds the stored state.
            keyChanged = _hasObserved && !string.Equals(key, _lastSeenKey, StringComparison.Ordinal);
            stateChanged = _hasObserved && eventState != _lastSeenState;

            if (key is null)
            {
                toast = false;
                // A signal that is not paused clears the toast memory, so a later pause with the
                // same identity toasts again.
                _lastToastedKey = null;
            }
            else if (string.Equals(key, _lastToastedKey, StringComparison.Ordinal))
            {
                toast = false;
            }
            else
            {
                // Non-short-circuit OR on bools: either a notification id or a changed key
                // triggers a toast.
                toast = !string.IsNullOrEmpty(notificationId) | keyChanged;
            }

            if (toast)
            {
                _lastToastedKey = key;
            }

            _lastSeenKey = key;
            _lastSeenState = eventState;
            _hasObserved = true;
        }

        // The toast and the message are sent outside the lock, so slow UI or recipients never hold
        // it.
        if (toast)
        {
            ShowToast(pausedThroughDate);
        }

        if (toast | keyChanged | stateChanged)
        {
            WeakReferenceMessenger.Default.Send(new TimeBankPauseChangedMessage(paused, paused ? pausedThroughDate : null));
        }

        return toast;
    }

    /// <summary>
    /// De-dup key for a paused signal: the UTC tick count of the pause instant (normalised to UTC first,
    /// an unspecified kind being taken as UTC). When no instant is available, falls back to the pause-until
    /// date ("open-ended" when there is no end date). <c>null</c> when the signal is not paused.
    /// </summary>
    internal static string? PauseKey(bool paused, DateOnly? pausedThroughDate, DateTime? pausedAtUtc)
    {
        if (!paused)
        {
            return null;
        }

        if (pausedAtUtc is { } at)
        {
            // An unspecified kind is treated as UTC rather than local. This matches the metadata
            // parse and keeps the keys equal.
            var utc = at.Kind == DateTimeKind.Unspecified
                ? DateTime.SpecifyKind(at, DateTimeKind.Utc)
                : at.ToUniversalTime();
            return "at:" + utc.Ticks.ToString(CultureInfo.InvariantCulture);
        }

        // Example: 2024-05-03 becomes "through:2024-05-03". With no date, the key is
        // "through:open-ended".
        return "through:" + (pausedThroughDate?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) ?? OpenEndedKey);
    }

    private void ShowToast(DateOnly? pausedThroughDate)
    {
        // A toast failure is only logged. The de-dup key has already been recorded, so that pause
        // will not be retried.
        try
        {
            var culture = TimeBankPauseText.ResolvedCulture(_lookup);
            _appNotificationService.ShowTimeBankPausedNotification(
                TimeBankPauseText.ToastTitle(_lookup),
                TimeBankPauseText.ToastMessage(pausedThroughDate, _lookup, culture),
                TimeBankPauseText.ToastDismissText(_lookup),
                TimeBankPauseText.ToastViewTimeBankText(_lookup));
        }
        catch (Exception ex)
        {
            _logger?.LogDebug(ex, "Time Bank paused toast could not be shown.");
        }
    }
}
