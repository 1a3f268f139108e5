using AlriTra.Core.Models.Family;

namespace AlriTra.Core.Contracts.Services;

/// <summary>
/// Current user identity, role and active-family state, with change events.
/// </summary>
public interface ICurrentUserService
{
    event Action RoleChanged;
    event Action InfoCleared;

    /// <summary>
    /// Fires when the SignalR notification tells the client that
    /// the current user was added as a Member or Admin of a different
    /// family. UI surfaces should subscribe and either prompt the user
    /// ("Added to {family}. Switch now?") or silently switch via
    /// SwitchFamilyAsync depending on the UX policy in the bug-fix
    /// spec.
    /// </summary>
    event Action ActiveFamilyChanged;

    /// <summary>
    /// Family-scoped ids come from the saved family info; after a family switch they are correct
    /// only once a refresh or sync has run.
    /// </summary>
    string GetFamilyUserId();
    string GetFamilyId();
    string GetUserId();

    /// Adapter read helpers — present while the family is mid-migration to
    /// dual user identity (see Core/Services/UserIdentityHelpers.cs). New
    /// code should prefer the specific helper that matches the value: tracking
    /// for sessions/usage/game time, identity for the future limitless-save
    /// endpoint, and OId for legacy account-tab callers.
    string GetTrackingUserId();
    /// <summary>
    /// Identity id, intended for the limitless-save endpoint.
    /// </summary>
    string GetIdentityUserId();
    /// <summary>
    /// OId, intended for legacy account-tab callers.
    /// </summary>
    string GetOId();
    string GetFamilyMemberUserId();
    string GetUserName();
    void UpdateUserName(string name);
    /// <summary>
    /// Role comes from the JWT claim, which may lag behind a family switch made through the DTO.
    /// </summary>
    FamilyRole GetFamilyRole();
    /// <summary>
    /// True when the current role is parent or family admin.
    /// </summary>
    bool IsParentOrFamilyAdmin();
    bool IsChild();
    bool HasFamilyRole();
    /// <summary>
    /// Loads the current user into the saved user info.
    /// </summary>
    Task SetCurrentUser();

    /// <summary>
    /// Re-fetches the caller's family list from the backend and repopulates
    /// the user_info save (FamilyName, FamilyId, FamilyUserId). Invoked by
    /// SignalR reconnect/invitation handlers, 401 recovery, post-login, and
    /// logout. Does NOT touch family role — that comes from the JWT.
    /// </summary>
    Task RefreshActiveFamilyAsync();

    /// <summary>
    /// Re-checks whether the current backend user still belongs to a family.
    /// Returns InFamily when any family row resolves, NoFamily only when the
    /// family list is an affirmative empty list, and Unknown for ambiguous
    /// HTTP/transient failures.
    /// </summary>
    Task<FamilyMembershipStatus> ResolveFamilyMembershipAsync();

    /// <summary>
    /// Returns the most recently resolved family membership status, or Unknown
    /// when no successful/negative membership check has completed.
    /// </summary>
    FamilyMembershipStatus GetResolvedFamilyMembershipStatus();

    /// <summary>
    /// Called from AdminSelectFamilyRedirectBuilder.HandleAfterClose after a
    /// successful SelectFamily call. Writes FamilyName/FamilyRole/FamilyUserId
    /// from the confirmed DTO rather than the JWT claim, which can lag by up
    /// to TokenService._cacheDurationSeconds. Raises ActiveFamilyChanged so
    /// the tray can refresh countdowns and reset bridges immediately.
    /// Falls back to RefreshActiveFamilyAsync() on null/empty input or
    /// exceptions so a flaky local write doesn't leave the user stuck.
    /// </summary>
    Task SyncFamilyMemberFromDtoAsync(AlriTra.Core.Services.DTO.V2.Family.GetFamilyDTO familyDto);

    /// <summary>
    /// Loads the current user's usage limits from the backend.
    /// </summary>
    Task FetchUsageLimits();
    /// <summary>
    /// Clears the saved user info and raises InfoCleared.
    /// </summary>
    void ClearInfo();
    /// <summary>
    /// Raises RoleChanged for subscribers.
    /// </summary>
    void NotifyRoleChanged();
}
