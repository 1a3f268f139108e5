/*
 * Turns each notification refresh into at most one FamilySwitchActionedMessage per decision
 * notification, and only while a child is signed in. The constructor subscribes to the badge
 * service's refresh event. Approvals go through HandleApprovedAsync, which is started without
 * awaiting, so the event handler returns before the refresh finishes.
 */
using CommunityToolkit.Mvvm.Messaging;
using AlriTra.Contracts.Services;
using AlriTra.Core.Contracts.Services;
using AlriTra.Helpers;
using AlriTra.Messages;

namespace AlriTra.Services;

/// <summary>
/// Observes the notification feed and dispatches family switch decisions:
/// an approved item refreshes the active family before broadcasting the
/// decision; a denied item is broadcast directly. Each notification is
/// handled only once.
/// </summary>
public sealed class ActiveFamilyDecisionSubscriber
{
    private readonly ICurrentUserService _currentUserService;
    /// <summary>
    /// Ordinal set of every notification id already acted on. It only grows, so a decision seen in
    /// several refreshes is sent once.
    /// </summary>
    private readonly HashSet<string> _processedNotificationIds = new(StringComparer.Ordinal);
    private readonly object _processedNotificationIdsLock = new();

    public ActiveFamilyDecisionSubscriber(
        INotificationBadgeService badgeService,
        ICurrentUserService currentUserService)
    {
        _currentUserService = currentUserService;
        badgeService.NotificationsRefreshed += OnNotificationsRefreshed;
    }

    private void OnNotificationsRefreshed(IReadOnlyList<DTO.Notifications.ApiNotification> notifications)
    {
        // With no child signed in or a blank child id, the batch is skipped without marking
        // anything, so those notifications can still be acted on in a later refresh.
        if (!_currentUserService.IsChild())
            return;

        var childUserId = _currentUserService.GetFamilyMemberUserId();
        if (string.IsNullOrWhiteSpace(childUserId))
            return;

        foreach (var notification in notifications)
        {
            if (!FamilySwitchNotificationHelper.IsFamilySwitchDecision(
                    notification,
                    out var approved,
                    out var targetFamilyId)) continue;
            // Ids are marked only after the notification is confirmed as a decision, so other
            // notifications never enter the set.
            if (!TryMarkNotificationProcessed(notification.Id)) continue;

            var decisionStatus = approved ? "Approved" : "Denied";
            // The related entity id identifies the request and falls back to the notification id
            // when it is null.
            var requestId = notification.RelatedEntityId ?? notification.Id;
            if (approved)
                _ = HandleApprovedAsync(requestId, childUserId, targetFamilyId);
            else
                WeakReferenceMessenger.Default.Send(
                    new FamilySwitchActionedMessage(requestId, childUserId, decisionStatus, targetFamilyId));
        }
    }

    private bool TryMarkNotificationProcessed(string notificationId)
    {
        lock (_processedNotificationIdsLock)
        {
            return _processedNotificationIds.Add(notificationId);
        }
    }

    private async Task HandleApprovedAsync(string requestId, string childUserId, string? toFamilyId)
    {
        try
        {
            // Refreshing first means receivers of an approval see the updated active family
            // whenever the refresh succeeds.
            await _currentUserService.RefreshActiveFamilyAsync();
        }
        catch
        {
            // A failed refresh does not stop the decision from being broadcast.
        }

        WeakReferenceMessenger.Default.Send(
            new FamilySwitchActionedMessage(
                requestId,
                childUserId,
                "Approved",
                toFamilyId));
    }
}
