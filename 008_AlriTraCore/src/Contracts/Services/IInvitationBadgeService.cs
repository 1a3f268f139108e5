namespace AlriTra.Core.Contracts.Services;

/// <summary>
/// Notifies subscribers when the pending family-invitation count changes
/// (e.g. after a SignalR InvitationReceived / MemberAdded message triggers a
/// badge refresh). Subscribers update their tray icon + tooltip accordingly.
/// </summary>
public interface IInvitationBadgeService
{
    event Action<int>? BadgeCountChanged;

    /// <summary>
    /// Updating the count raises BadgeCountChanged with the new value.
    /// </summary>
    void UpdateBadgeCount(int count);

    int GetBadgeCount();
}
