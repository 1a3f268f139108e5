using System.Globalization;
using System.Net;
using System.Text.Json;
using AlriTra.Contracts.Services;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Services.DTO.V2.Usage;
using AlriTra.Core.Exceptions;
using AlriTra.Services.DTO.Notifications;

using Microsoft.Extensions.Logging;

namespace AlriTra.Services;

/// <summary>
/// Listens for <c>TimeBankPaused</c> notifications on the shared notifications poll
/// (<see cref="INotificationBadgeService"/> <c>NotificationsRefreshed</c>), so nothing polls a second time.
/// For each one it reads the actual state via <see cref="ITimeBankService.GetBalancesAsync"/>; if still paused
/// it raises a toast through <see cref="ITimeBankPauseToastNotifier"/>, then marks the notification received —
/// a transient failure leaves it to be picked up (if still present) on the next poll.
/// </summary>
public sealed class TimeBankPausedNotificationSubscriber
{
    /// <summary>
    /// Compared ordinally, so the kind value in metadata must match this casing exactly.
    /// </summary>
    internal const string NotificationKind = "TimeBankPaused";

    /// <summary>
    /// Maximum times a transient failure handling one notification is retried across polls. After this many
    /// failures the notification is given up on and marked received to retire the badge, instead of retrying forever.
    /// </summary>
    internal const int MaxAttempts = 3;

    private const string RelatedEntityType = "FamilyUser";
    private readonly ICurrentUserService _currentUserService;
    private readonly ITimeBankService _timeBankService;
    private readonly INotificationApiClient _notificationApiClient;
    private readonly ITimeBankPauseToastNotifier _notifier;
    private readonly ILogger<TimeBankPausedNotificationSubscriber>? _logger;
    // The child whose notifications this instance handles. A device (and this app process) can host
    // more than one account over time, so the failure bookkeeping is reset when it changes —
    // otherwise notification ids recorded under one account would leak into the next.
    private string? _childUserId;
    // Notification ids currently being handled. A slow read/toast for one notification (or a burst of
    // simultaneous poll firings) must not be picked up again and re-toasted, so a notification id is
    // held here while its handling is in flight and released only once that handling finishes.
    private readonly HashSet<string> _inFlightNotificationIds = new(StringComparer.Ordinal);
    // How many times each notification's handling has failed transiently — capped so a
    // persistently failing one is abandoned instead of retrying forever.
    private readonly Dictionary<string, int> _failureCounts = new(StringComparer.Ordinal);
    // Notifications given up on — never started again by a subsequent poll. Cleared along with the
    // failure counts when the child changes.
    private readonly HashSet<string> _abandonedNotificationIds = new(StringComparer.Ordinal);
    private readonly object _inFlightLock = new();

    public TimeBankPausedNotificationSubscriber(
        INotificationBadgeService badgeService,
        ICurrentUserService currentUserService,
        ITimeBankService timeBankService,
        INotificationApiClient notificationApiClient,
        ITimeBankPauseToastNotifier notifier,
        ILogger<TimeBankPausedNotificationSubscriber>? logger = null)
    {
        _currentUserService = currentUserService;
        _timeBankService = timeBankService;
        _notificationApiClient = notificationApiClient;
        _notifier = notifier;
        _logger = logger;

        badgeService.NotificationsRefreshed += OnNotificationsRefreshed;
    }

    /// <summary>
    /// Whether a notification is a Time Bank paused signal: a <see cref="NotificationType.ChildUsage"/>
    /// notification related to a family user whose metadata JSON carries <c>kind: "TimeBankPaused"</c>.
    /// </summary>
    internal static bool IsTimeBankPausedNotification(ApiNotification notification)
    {
        // The entity type is compared case-insensitively. Blank metadata is rejected before any
        // JSON parse is tried.
        if (notification.Type != NotificationType.ChildUsage
            || !string.Equals(notification.RelatedEntityType, RelatedEntityType, StringComparison.OrdinalIgnoreCase)
            || string.IsNullOrWhiteSpace(notification.Metadata))
        {
            return false;
        }

        try
        {
            using var document = JsonDocument.Parse(notification.Metadata);
            // The root must be an object, because TryGetProperty throws on any other kind of
            // value.
            return document.RootElement.ValueKind == JsonValueKind.Object
                && document.RootElement.TryGetProperty("kind", out var kindElement)
                && kindElement.ValueKind == JsonValueKind.String
                && string.Equals(kindElement.GetString(), NotificationKind, StringComparison.Ordinal);
        }
        catch (JsonException)
        {
            // Malformed metadata counts as "not this notification" rather than being an error.
            return false;
        }
    }

    /// <summary>
    /// The pause instant embedded in the notification's metadata (<c>pausedAtUtc</c>, ISO-8601,
    /// UTC) — <c>null</c> when absent or unparsable. Used as a fallback when the live re-check can't
    /// supply the instant itself.
    /// </summary>
    internal static DateTime? ReadPausedAtUtc(string? metadata)
    {
        if (string.IsNullOrWhiteSpace(metadata))
        {
            return null;
        }

        try
        {
            using var document = JsonDocument.Parse(metadata);
            // A value with no offset is assumed to be UTC. A value with an offset is converted to
            // UTC, so "2024-01-01T02:00+02:00" yields 00:00Z.
            if (document.RootElement.ValueKind == JsonValueKind.Object
                && document.RootElement.TryGetProperty("pausedAtUtc", out var element)
                && element.ValueKind == JsonValueKind.String
                && DateTime.TryParse(
                    element.GetString(),
                    CultureInfo.InvariantCulture,
                    DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal,
                    out var parsed))
            {
                return parsed;
            }
        }
        catch (JsonException)
        {
        }

        return null;
    }

    private void OnNotificationsRefreshed(
        IReadOnlyList<ApiNotification> notifications)
    {
        // Only a child session handles these, and the shared poll also fires for other account
        // types.
        if (!_currentUserService.IsChild())
        {
            return;
        }

        var childUserId = _currentUserService.GetFamilyMemberUserId();
        var familyId = _currentUserService.GetFamilyId();
        if (string.IsNullOrWhiteSpace(childUserId) || string.IsNullOrWhiteSpace(familyId))
        {
            return;
        }

        // A different child signed in on this (shared) device — forget the retry counts and abandoned
        // ids recorded under the previous one before handling this poll.
        ResetIfChildChanged(childUserId);

        // The list is assumed to be a snapshot. Each matching notification is handled
        // fire-and-forget, so one poll can start several handlers at once.
        foreach (var notification in notifications)
        {
            // Only unreceived paused-Time-Bank notifications addressed to this child (or to no child).
            if (notification.IsReceived
                || string.IsNullOrWhiteSpace(notification.Id)
                || !IsTimeBankPausedNotification(notification))
            {
                continue;
            }

            // A blank RelatedEntityId means the notification is addressed to no particular child,
            // so it is accepted.
            if (!string.IsNullOrWhiteSpace(notification.RelatedEntityId)
                && !string.Equals(notification.RelatedEntityId, childUserId, StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }

            // Don't re-handle (and so re-toast) a notification whose handling is still in flight,
            // or act on abandoned ones.
            if (!TryBeginHandling(notification.Id))
            {
                continue;
            }

            // Not awaited, so the poll event never blocks. HandleAsync catches everything and
            // always releases the in-flight id.
            _ = HandleAsync(notification.Id, childUserId, familyId, ReadPausedAtUtc(notification.Metadata));
        }
    }

    internal async Task HandleAsync(
        string notificationId,
        string childUserId,
        string familyId,
        DateTime? metadataPausedAtUtc = null)
    {
        try
        {
            // The live state is read because the pause may already have been lifted since the
            // notification was created.
            var balances = await _timeBankService.GetBalancesAsync(childUserId, familyId);

            if (balances.IsPaused)
            {
                // Prefer the pause instant from the balances; fall back to the one embedded in the
                // notification metadata.
                _notifier.NotifyIfNew(
                    childUserId,
                    paused: true,
                    pausedThroughDate: balances.PausedThroughDate,
                    pausedAtUtc: balances.PausedAtUtc ?? metadataPausedAtUtc,
                    notificationId: notificationId);
            }

            // The notification is marked received even when the bank is no longer paused, so a
            // stale signal still retires the badge. The failure count clears only after this
            // succeeds.
            await _notificationApiClient.MarkNotificationAsReceivedAsync(notificationId);
            ClearFailures(notificationId);
        }
        catch (Exception ex)
        {
            // Not entitled — permanent for this account right now: give up immediately rather than retrying.
            if (IsNotEntitled(ex) || RecordFailure(notificationId) >= MaxAttempts)
            {
                _logger?.LogDebug(ex, "Giving up on Time Bank paused notification {NotificationId}.", notificationId);
                await GiveUpAsync(notificationId);
            }
            else
            {
                // Transient — leave the notification in place and retry on a later poll.
                _logger?.LogDebug(ex, "Time Bank paused notification {NotificationId} not handled yet.", notificationId);
            }
        }
        finally
        {
            // The id is released only after GiveUpAsync has added it to the abandoned set, so a
            // concurrent poll cannot start it again in between.
            lock (_inFlightLock)
            {
                _inFlightNotificationIds.Remove(notificationId);
            }
        }
    }

    // Entitlement errors don't clear on retry, so they skip the retry budget and are abandoned immediately.
    private static bool IsNotEntitled(Exception ex) =>
        ex is RequestException request &&
        (request.HttpStatusCode == HttpStatusCode.Forbidden || request.IsEntitlementError);

    /// <summary>
    /// Gives up on a notification that couldn't be handled: marks it abandoned so it is never started
    /// again — no toast, no retry loop — and best-effort marks it received so the badge retires.
    /// </summary>
    private async Task GiveUpAsync(string notificationId)
    {
        // The id is recorded as abandoned before the network call, so it stays retired even if
        // marking it received fails.
        lock (_inFlightLock)
        {
            _abandonedNotificationIds.Add(notificationId);
            _failureCounts.Remove(notificationId);
        }

        try
        {
            await _notificationApiClient.MarkNotificationAsReceivedAsync(notificationId);
        }
        catch (Exception markEx)
        {
            _logger?.LogDebug(markEx, "Could not mark Time Bank paused notification {NotificationId} received.", notificationId);
        }
    }

    private int RecordFailure(string notificationId)
    {
        lock (_inFlightLock)
        {
            _failureCounts.TryGetValue(notificationId, out var count);
            // A missing key reads as 0, so the first failure returns 1.
            return _failureCounts[notificationId] = count + 1;
        }
    }

    private void ClearFailures(string notificationId)
    {
        lock (_inFlightLock)
        {
            _failureCounts.Remove(notificationId);
        }
    }

    /// <summary>Clears the retry counts and abandoned set when a different child signs in.</summary>
    private void ResetIfChildChanged(string childUserId)
    {
        lock (_inFlightLock)
        {
            // The comparison is case-insensitive, to match the RelatedEntityId filter. The first
            // call always resets, because the stored id starts out null.
            if (string.Equals(_childUserId, childUserId, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            _childUserId = childUserId;
            _failureCounts.Clear();
            _abandonedNotificationIds.Clear();
        }
    }

    private bool TryBeginHandling(string notificationId)
    {
        lock (_inFlightLock)
        {
            // Add returns false when the id is already held, so this check-and-claim is atomic
            // under the lock.
            return !_abandonedNotificationIds.Contains(notificationId) && _inFlightNotificationIds.Add(notificationId);
        }
    }
}
