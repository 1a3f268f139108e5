using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using AlriTra.Helpers;
using AlriTra.Models;
using AlriTra.Services;
using AlriTra.Services.DTO.Notifications;
using Windows.UI.Text;

namespace AlriTra.ViewModels;

public partial class NotificationItemViewModel : ObservableObject
{
    private readonly ApiNotification _notification;
    private readonly INotificationApiClient _apiClient;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(TitleFontWeight))]
    private bool _isRead;

    [ObservableProperty]
    private bool _isMarkingAsRead;

    [ObservableProperty]
    private bool _isActioning;

    /// <summary>
    /// Current parent response state for time requests.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsActioned))]
    [NotifyPropertyChangedFor(nameof(IsActionable))]
    [NotifyPropertyChangedFor(nameof(IsTimeRequestActionsVisible))]
    [NotifyPropertyChangedFor(nameof(IsChoreActionsVisible))]
    [NotifyPropertyChangedFor(nameof(IsFamilySwitchActionsVisible))]
    [NotifyPropertyChangedFor(nameof(ActionStatusDisplay))]
    private NotificationActionStatus _actionStatus;

    /// <summary>
    /// Error message from a failed action (inline, not modal).
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasError))]
    private string? _errorMessage;

    /// <summary>
    /// Optional parent note for approve/deny actions.
    /// </summary>
    [ObservableProperty]
    private string _feedbackText = string.Empty;

    /// <summary>
    /// Indicates if the user can request more time (child only, limit reached notifications).
    /// </summary>
    [ObservableProperty]
    private bool _canRequestMoreTime;

    /// <summary>
    /// Catch-all key used when the child has at least one unanswered time request
    /// but we cannot tie it to a specific (unprocessed/expired) limit row.
    /// </summary>
    private const string CatchAllPendingKey = "*";

    /// <summary>
    /// Title font weight based on isRead state (unread = SemiBold)
    /// </summary>
    public FontWeight TitleFontWeight => IsRead ? Microsoft.UI.Text.FontWeights.Normal : Microsoft.UI.Text.FontWeights.SemiBold;

    /// <summary>
    /// Whether there is an error message to display
    /// </summary>
    public bool HasError => !string.IsNullOrEmpty(ErrorMessage);

    // Read-only properties exposing notification data for binding
    public string Id => _notification.Id;
    /// <summary>
    /// Entity ID from the API — used to map time requests to notifications by child+entity.
    /// </summary>
    public string RelatedEntityId => _notification.RelatedEntityId;

    public string Title => GetDisplayTitle();
    public string Message => GetDisplayMessage();
    public DateTime CreatedAt => _notification.CreatedAt;
    public NotificationType Type => _notification.Type;
    public string? Metadata => _notification.Metadata;

    /// <summary>
    /// Display-time label — recompute on demand since it depends on current time
    /// </summary>
    public string TimeDisplay => GetTimeDisplay();

    /// <summary>
    /// Whether this notification represents an actionable time request (parent mode only)
    /// </summary>
    public bool IsParentActionable { get; }

    /// <summary>
    /// Whether this is a time request notification (parent mode, pending only)
    /// </summary>
    public bool IsTimeRequestActionable { get; }

    /// <summary>
    /// Whether this is a chore submission notification (parent mode, pending only)
    /// </summary>
    public bool IsChoreActionable { get; }

    /// <summary>
    /// Whether this is a pending family switch request (parent mode).
    /// </summary>
    public bool IsFamilySwitchActionable { get; }

    /// <summary>
    /// UI-friendly type label
    /// </summary>
    public string TypeDisplay => GetTypeDisplay();

    /// <summary>
    /// Glyph for type icon (Segoe MDL2 / Fluent icon)
    /// </summary>
    public string TypeIcon => GetTypeIcon();

    /// <summary>
    /// Whether this notification is actionable: a request still awaiting parent action AND not yet actioned.
    /// </summary>
    public bool IsActionable => (IsTimeRequestActionable || IsChoreActionable || IsFamilySwitchActionable)
                                && ActionStatus == NotificationActionStatus.None;

    /// <summary>
    /// Show Approve/Modify/Deny inline for un-actioned time-request notifications. Hides
    /// once a decision has been recorded so the card becomes read-only with the
    /// "Approved ✓"/"Denied ✗" status chip.
    /// </summary>
    public bool IsTimeRequestActionsVisible => IsTimeRequestActionable
                                               && ActionStatus == NotificationActionStatus.None;

    public bool IsChoreActionsVisible => IsChoreActionable
                                         && ActionStatus == NotificationActionStatus.None;

    public bool IsFamilySwitchActionsVisible => IsFamilySwitchActionable
                                                && ActionStatus == NotificationActionStatus.None;

    public bool IsLimitReached => Type == NotificationType.LimitReached && !IsSecurityEvent;

    public bool IsSecurityEvent => IsSecurityNotification(_notification);

    // Command properties
    public ICommand MarkAsReadCommand { get; }
    public ICommand DismissCommand { get; }
    public ICommand ApproveCommand { get; }
    public ICommand DenyCommand { get; }
    public ICommand ModifyCommand { get; }
    public ICommand RequestMoreTimeCommand { get; }

    /// <summary>
    /// Child's initials, extracted from notification title (e.g. "JD").
    /// </summary>
    public string ChildInitials { get; }

    /// <summary>
    /// Child profile avatar URL, resolved from the supplied user id → picture map.
    /// Empty when no profile picture is available — the card falls back to initials.
    /// </summary>
    public string ProfilePictureUrl { get; }

    /// <summary>
    /// Event raised when dismiss is requested.
    /// </summary>
    public event Action<NotificationItemViewModel>? DismissRequested;

    /// <summary>
    /// Event raised when approve is requested.
    /// </summary>
    public event Action<NotificationItemViewModel>? ApproveRequested;

    /// <summary>
    /// Event raised when deny is requested.
    /// </summary>
    public event Action<NotificationItemViewModel>? DenyRequested;

    /// <summary>
    /// Event raised when modify is requested.
    /// </summary>
    public event Action<NotificationItemViewModel, double>? ModifyRequested;

    /// <summary>
    /// Event raised when request more time is requested.
    /// </summary>
    public event Action<NotificationItemViewModel>? RequestMoreTimeRequested;

    /// <summary>
    /// Shorthand for callers that only know whether some time request is unanswered: true becomes a
    /// one-entry set holding the catch-all key, so every LimitReached card with a limit type is
    /// treated as pending.
    /// </summary>
    public NotificationItemViewModel(ApiNotification notification, INotificationApiClient apiClient,
        bool isParentMode, bool hasPendingTimeRequest = false)
        : this(notification, apiClient, isParentMode,
            hasPendingTimeRequest ? BuildCatchAllPendingLimitSet() : null)
    {
    }

    /// <summary>
    /// Full constructor. Every actionable and visibility flag is computed once here from
    /// isParentMode and the notification, and they never change afterwards; only ActionStatus,
    /// IsRead and the busy flags change later.
    /// </summary>
    public NotificationItemViewModel(ApiNotification notification, INotificationApiClient apiClient,
        bool isParentMode, IReadOnlyCollection<string>? pendingLimitTypes,
        IReadOnlyDictionary<string, string>? profilePicturesByUserId = null,
        string? currentUserId = null)
    {
        _notification = notification;
        _apiClient = apiClient;
        _isRead = notification.IsRead;
        // Computed locally as well as through IsSecurityEvent because that property reads
        // _notification on every call, and this value is needed several times below.
        var isSecurityEvent = IsSecurityNotification(notification);
        // A ChildUsage notification whose title or content mentions a time extension request is
        // handled like a TimeRequest. The matching is an ordinary substring search that ignores
        // case, so it depends on the server's English wording.
        var isParentRewardNotification = notification.Type == NotificationType.ChildUsage &&
            (notification.Content?.Contains("Time extension request", StringComparison.OrdinalIgnoreCase) == true ||
             notification.Title?.Contains("Time extension request", StringComparison.OrdinalIgnoreCase) == true);
        // These are the outcome notices sent back to the child. They are excluded from
        // CanRequestMoreTime below so an answered request can't be re-asked from its own reply
        // card.
        var isChildRewardNotification = notification.Type == NotificationType.ChildUsage &&
            (notification.Title?.Contains("Time extension approved", StringComparison.OrdinalIgnoreCase) == true ||
             notification.Title?.Contains("Time extension denied", StringComparison.OrdinalIgnoreCase) == true);
        // Null when metadata is missing, is not JSON, or has neither limitType nor usageType. A
        // null limit type turns off both CanRequestMoreTime and the pending reconciliation.
        var limitType = ExtractLimitType(notification);
        var isChoreNotification = IsChoreSubmissionNotification(notification);

        IsTimeRequestActionable = isParentMode && (notification.Type == NotificationType.TimeRequest || isParentRewardNotification);
        IsChoreActionable = isParentMode && isChoreNotification;
        // Unlike the other two flags, the parent-mode check for family switch requests is passed
        // into the helper.
        IsFamilySwitchActionable = FamilySwitchNotificationHelper.IsPendingFamilySwitchRequest(notification, isParentMode);
        IsParentActionable = IsTimeRequestActionable || IsChoreActionable || IsFamilySwitchActionable;

        // This action targets the LimitReached notification, so child time requests and system alerts do NOT qualify.
        CanRequestMoreTime = !isParentMode && !isSecurityEvent && !isChildRewardNotification && limitType != null
            && (notification.Type == NotificationType.LimitReached ||
                (notification.Type == NotificationType.ChildUsage && !isParentRewardNotification));

        ChildInitials = ExtractChildInitials(notification);
        ProfilePictureUrl = ResolveProfilePictureUrl(notification, profilePicturesByUserId, currentUserId, isParentMode);

        // Seeded from metadata or age before the reconciliation below, which only downgrades when
        // this is still None. A server-recorded Approved or Denied is therefore never overwritten
        // with Pending.
        _actionStatus = DetermineActionStatus(notification);

        // If pending-limit data arrived BEFORE the notification (startup race), reconcile now:
        // an unactioned LimitReached for a limit type with a pending time request becomes
        // "Pending" instead of clickable. Time-request notifications already carry their own
        // status from the API, so only downgrade when not actioned yet.
        if (!isParentMode && pendingLimitTypes is { Count: > 0 } && CanRequestMoreTime
            && _actionStatus == NotificationActionStatus.None
            && limitType is not null && (pendingLimitTypes.Contains(limitType)
                                         || pendingLimitTypes.Contains(CatchAllPendingKey)))
        {
            // Assigned to the backing field, not the generated property, because the object is
            // still being built and no binding is listening yet. This is the only place in the
            // class where Pending is set.
            _actionStatus = NotificationActionStatus.Pending;
            CanRequestMoreTime = false;
        }

        MarkAsReadCommand = new AsyncRelayCommand(MarkAsReadAsync);
        DismissCommand = new RelayCommand(() => DismissRequested?.Invoke(this));
        // IsActioning is set before raising the event and is never cleared in this class. The
        // handler has to reset it (or set ActionStatus) on both success and failure, or the card
        // stays busy.
        ApproveCommand = new RelayCommand(() => { IsActioning = true; ApproveRequested?.Invoke(this); });
        DenyCommand = new RelayCommand(() => { IsActioning = true; DenyRequested?.Invoke(this); });
        // Minutes come from the command parameter. With the generic RelayCommand, a parameter that
        // doesn't convert to double is rejected rather than passed as zero.
        ModifyCommand = new RelayCommand<double>(minutes => { IsActioning = true; ModifyRequested?.Invoke(this, minutes); });
        RequestMoreTimeCommand = new RelayCommand(() => { IsActioning = true; RequestMoreTimeRequested?.Invoke(this); });
    }

    public async Task MarkAsReadAsync()
    {
        // Guards against double-clicks and re-entry while a call is in flight, so at most one
        // MarkNotificationAsRead request runs per card.
        if (IsRead || IsMarkingAsRead)
            return;

        try
        {
            IsMarkingAsRead = true;
            await _apiClient.MarkNotificationAsReadAsync(Id);
            IsRead = true;
            // The DTO is updated too, so anything still holding the ApiNotification sees the read
            // state without a reload.
            _notification.IsRead = true;
        }
        catch (Exception)
        {
            // Failures are swallowed and the card is still marked read locally. The user sees it
            // as read even though the server may still count it unread until the next refresh.
            IsRead = true;
            _notification.IsRead = true;
        }
        finally
        {
            IsMarkingAsRead = false;
        }
    }

    private string GetDisplayTitle()
    {
        // Security events get fixed local text in place of the server title and content. The
        // switch keys are the canonical spellings returned by TryExtractSecurityEventType, never
        // the raw metadata casing.
        var securityEventType = TryExtractSecurityEventType(_notification);
        return securityEventType switch
        {
            "ClockTamper" => "System clock changed",
            "AdminAccount" => "Windows account security warning",
            _ => _notification.Title
        };
    }

    private string GetDisplayMessage()
    {
        var securityEventType = TryExtractSecurityEventType(_notification);
        return securityEventType switch
        {
            "ClockTamper" => "Windows clock or timezone changed on the child device. Screen-time limits were not reached by this event.",
            "AdminAccount" => "The child is using an administrator Windows account, which can bypass enforcement. Move them to a standard account.",
            _ => _notification.Content
        };
    }

    internal static bool IsSecurityNotification(ApiNotification notification)
    {
        return TryExtractSecurityEventType(notification) is not null;
    }

    private static string? TryExtractSecurityEventType(ApiNotification notification)
    {
        // Metadata is parsed again on every Title, Message, TypeDisplay, TypeIcon and
        // IsSecurityEvent read. Nothing is cached, so each access costs a JSON parse.
        if (string.IsNullOrWhiteSpace(notification.Metadata))
            return null;

        try
        {
            using var doc = System.Text.Json.JsonDocument.Parse(notification.Metadata);
            if (!doc.RootElement.TryGetProperty("eventType", out var eventTypeElement) ||
                eventTypeElement.ValueKind != System.Text.Json.JsonValueKind.String)
                return null;

            var eventType = eventTypeElement.GetString();
            // Matching ignores case, so "clocktamper" and "ClockTamper" both map to the same
            // canonical value. Any other eventType means the notification is not a security event.
            if (string.Equals(eventType, "ClockTamper", StringComparison.OrdinalIgnoreCase))
                return "ClockTamper";
            if (string.Equals(eventType, "AdminAccount", StringComparison.OrdinalIgnoreCase))
                return "AdminAccount";
            return null;
        }
        catch (JsonException)
        {
            return null;
        }
    }

    private string GetTimeDisplay()
    {
        var elapsed = DateTime.UtcNow - CreatedAt;
        // Clamps a CreatedAt in the future (device clock behind the server) to "Just now" instead
        // of a negative count. This assumes CreatedAt is UTC, because it is subtracted from
        // UtcNow.
        if (elapsed < TimeSpan.Zero) elapsed = TimeSpan.Zero;
        if (elapsed.TotalMinutes < 1) return "Just now";
        if (elapsed.TotalHours < 1) return $"{(int)elapsed.TotalMinutes} min ago";
        // Values are truncated, not rounded: 119 minutes shows "1h ago" and 47 hours shows "1d
        // ago". From 7 days on, a short date such as "Mar 4" is shown in the current culture.
        if (elapsed.TotalDays < 1) return $"{(int)elapsed.TotalHours}h ago";
        if (elapsed.TotalDays < 7) return $"{(int)elapsed.TotalDays}d ago";
        return CreatedAt.ToString("MMM d");
    }

    private string GetTypeDisplay()
    {
        // The parent-actionable flags come first, so a ChildUsage extension request is labelled
        // "Time request" instead of "Activity", and a chore submission is labelled "Quest update".
        if (IsChoreActionable) return "Quest update";
        if (IsTimeRequestActionable) return "Time request";
        if (IsSecurityEvent) return "Security";
        return Type switch
        {
            NotificationType.TimeRequest => "Time request",
            NotificationType.LimitReached => "Limit reached",
            NotificationType.FamilyRequest => "Family",
            NotificationType.UsageAlert => "Usage Alert",
            NotificationType.UsageLimit => "Time Limit",
            NotificationType.SystemUpdate => "System",
            NotificationType.ChildUsage => "Activity",
            NotificationType.General => "General",
            _ => "General"
        };
    }

    private string GetTypeIcon()
    {
        if (IsChoreActionable) return "\uE73E"; // CheckList / quest icon
        if (IsTimeRequestActionable) return "\uE823"; // MobileTime icon
        if (IsSecurityEvent) return "\uE7BA"; // Warning icon
        // Fallback: detect chore notifications that lack explicit metadata flags.
        if (!string.IsNullOrEmpty(Metadata) && Metadata.Contains("choreTitle", StringComparison.OrdinalIgnoreCase))
            return "\uE73E";

        return Type switch
        {
            NotificationType.TimeRequest => "\uE823", // MobileTime icon
            NotificationType.LimitReached => "\uE7BA", // Warning icon
            NotificationType.FamilyRequest => "\uE716", // People icon
            NotificationType.General => "\uE8BD", // Info icon
            NotificationType.UsageAlert => "\uE7BA", // Warning icon
            NotificationType.SystemUpdate => "\uE895", // Download icon
            NotificationType.ChildUsage => "\uE77B", // Account icon
            _ => "\uE8BD" // Information icon
        };
    }

    /// <summary>
    /// Fallback used when the child has an unanswered time request but we don't know (yet)
    /// which specific limit row it pairs with.
    /// </summary>
    private static IReadOnlyCollection<string> BuildCatchAllPendingLimitSet()
    {
        // The comparer here only affects this set. The reconciliation in the constructor calls
        // Contains on whatever collection the caller passed, so callers' own sets decide whether
        // limit-type matching ignores case.
        return new HashSet<string>(StringComparer.OrdinalIgnoreCase) { CatchAllPendingKey };
    }

    /// <summary>
    /// Extract the limit type from the notification's metadata JSON.
    /// Used to match a LimitReached notification to a specific pending time request.
    /// </summary>
    private static string? ExtractLimitType(ApiNotification notification)
    {
        if (string.IsNullOrEmpty(notification.Metadata))
            return null;

        try
        {
            using var doc = System.Text.Json.JsonDocument.Parse(notification.Metadata);
            // limitType wins over usageType when both are present. GetString throws
            // InvalidOperationException, not JsonException, for non-string values, and that
            // exception is caught below.
            if (doc.RootElement.TryGetProperty("limitType", out var limitTypeProp))
            {
                return NormalizeLimitType(limitTypeProp.GetString());
            }
            if (doc.RootElement.TryGetProperty("usageType", out var usageTypeProp))
            {
                return NormalizeLimitType(usageTypeProp.GetString());
            }
        }
        catch (JsonException)
        {
            // Metadata was not valid JSON — ignore limit-type matching.
        }
        catch (InvalidOperationException)
        {
            // Limit type value was not a string — ignore limit-type matching.
        }

        return null;
    }

    /// <summary>
    /// Normalize backend limit-type spellings to the canonical short names
    /// "GameTime" and "ScreenTime".
    /// </summary>
    private static string? NormalizeLimitType(string? raw)
    {
        if (string.IsNullOrWhiteSpace(raw))
            return null;

        if (string.Equals(raw, "GameTime", StringComparison.OrdinalIgnoreCase) ||
            string.Equals(raw, "Game", StringComparison.OrdinalIgnoreCase))
            return "GameTime";

        if (string.Equals(raw, "ScreenTime", StringComparison.OrdinalIgnoreCase) ||
            string.Equals(raw, "Screen", StringComparison.OrdinalIgnoreCase))
            return "ScreenTime";

        // Unknown spellings are passed through unchanged, so a value like "AppTime" can still
        // match a pending set that holds exactly that string.
        return raw;
    }

    /// <summary>
    /// Extract the server-issued request id from the notification's metadata JSON.
    /// </summary>
    internal static string? TryExtractRequestId(string? metadata)
    {
        if (string.IsNullOrEmpty(metadata))
            return null;

        try
        {
            using var doc = System.Text.Json.JsonDocument.Parse(metadata);
            if (doc.RootElement.TryGetProperty("requestId", out var prop)
                && prop.ValueKind == System.Text.Json.JsonValueKind.String)
            {
                var value = prop.GetString();
                return string.IsNullOrWhiteSpace(value) ? null : value;
            }
        }
        catch (JsonException)
        {
            // Metadata did not contain a usable requestId.
        }

        return null;
    }

    /// <summary>
    /// Extract child initials from notification title (e.g. "John Doe – requests..." → "JD").
    /// </summary>
    private static string ExtractChildInitials(ApiNotification notification)
    {
        var title = notification.Title;
        // An en dash is tried first, then a hyphen, so a hyphenated first name before an en dash
        // stays whole. A dash at index 0 or no dash at all gives "?". Example: "Mary Ann Lee –
        // asks" gives "MA", and "Bo - done" gives "BO".
        var dash = title.IndexOf('–');
        if (dash < 0) dash = title.IndexOf('-');
        if (dash > 0)
        {
            var name = title[..dash].Trim();
            var parts = name.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length >= 2) return $"{parts[0][0]}{parts[1][0]}".ToUpper();
            if (parts.Length == 1 && parts[0].Length >= 2) return parts[0][..2].ToUpper();
            if (parts.Length == 1) return parts[0][0].ToString().ToUpper();
        }
        return "?";
    }

    /// <summary>
    /// Resolve the child avatar URL for a notification by resolving the subject user id, then looking
    /// it up in the supplied userId → profilePictureUrl map.
    /// </summary>
    internal static string ResolveProfilePictureUrl(
        ApiNotification notification,
        IReadOnlyDictionary<string, string>? profilePicturesByUserId,
        string? currentUserId,
        bool isParentMode)
    {
        if (profilePicturesByUserId == null || profilePicturesByUserId.Count == 0)
            return string.Empty;

        var subjectUserId = ResolveSubjectUserId(notification, currentUserId, isParentMode);
        if (string.IsNullOrWhiteSpace(subjectUserId))
            return string.Empty;

        // A missing key gives an empty string, and the card falls back to initials. Lookup follows
        // the dictionary's own comparer.
        return profilePicturesByUserId.TryGetValue(subjectUserId, out var url) ? url : string.Empty;
    }

    /// <summary>
    /// Resolve which user id a notification refers to: metadata.childUserId first, then the
    /// related FamilyUser entity id, then the current user for child-side notifications.
    /// </summary>
    internal static string? ResolveSubjectUserId(ApiNotification notification, string? currentUserId, bool isParentMode)
    {
        if (!string.IsNullOrEmpty(notification.Metadata))
        {
            var childUserId = TryExtractChildUserId(notification.Metadata);
            if (!string.IsNullOrWhiteSpace(childUserId))
                return childUserId;
        }

        if (string.Equals(notification.RelatedEntityType, "FamilyUser", StringComparison.OrdinalIgnoreCase)
            && !string.IsNullOrWhiteSpace(notification.RelatedEntityId))
        {
            return notification.RelatedEntityId;
        }

        // On a child device, a notification without a named subject is about the signed-in child.
        // In parent mode there is no such fallback, so it returns null.
        if (!isParentMode && !string.IsNullOrWhiteSpace(currentUserId))
            return currentUserId;

        return null;
    }

    private static string? TryExtractChildUserId(string? metadata)
    {
        if (string.IsNullOrEmpty(metadata))
            return null;

        try
        {
            using var doc = System.Text.Json.JsonDocument.Parse(metadata);
            if (doc.RootElement.TryGetProperty("childUserId", out var prop)
                && prop.ValueKind == System.Text.Json.JsonValueKind.String)
                return prop.GetString();
        }
        catch (JsonException) { }
        return null;
    }

    /// <summary>
    /// Returns true only for notifications that are submissions awaiting parent approval,
    /// NOT for approval/denial confirmations sent back to the child.
    /// </summary>
    internal static bool IsChoreSubmissionNotification(ApiNotification notification)
    {
        // Content-based fast paths for the server-generated submission notifications.
        if (notification.Content?.Contains("Quest submitted for approval", StringComparison.OrdinalIgnoreCase) == true ||
            notification.Content?.Contains("Chore submitted for approval", StringComparison.OrdinalIgnoreCase) == true)
            return true;

        if (string.IsNullOrEmpty(notification.Metadata))
            return false;

        try
        {
            using var doc = System.Text.Json.JsonDocument.Parse(notification.Metadata);

            // Explicitly flagged as a submission
            if (doc.RootElement.TryGetProperty("isPendingApproval", out var pending) &&
                pending.ValueKind == System.Text.Json.JsonValueKind.True)
                return true;

            // Explicitly flagged as an approval/denial notification — NOT actionable
            if (doc.RootElement.TryGetProperty("isApproved", out _))
                return false;

            // Has choreId but no isApproved field → it's the original submission
            if (doc.RootElement.TryGetProperty("choreId", out var choreId) &&
                choreId.ValueKind == System.Text.Json.JsonValueKind.String &&
                !string.IsNullOrWhiteSpace(choreId.GetString()))
                return true;
        }
        catch (JsonException) { }

        return false;
    }

    internal static string? TryExtractChoreId(string? metadata)
    {
        if (string.IsNullOrEmpty(metadata))
            return null;
        try
        {
            using var doc = System.Text.Json.JsonDocument.Parse(metadata);
            if (doc.RootElement.TryGetProperty("choreId", out var prop)
                && prop.ValueKind == System.Text.Json.JsonValueKind.String)
                return prop.GetString();
        }
        catch (JsonException) { }
        return null;
    }

    internal static string? TryExtractChoreTitle(string? metadata)
    {
        if (string.IsNullOrEmpty(metadata))
            return null;
        try
        {
            using var doc = System.Text.Json.JsonDocument.Parse(metadata);
            if (doc.RootElement.TryGetProperty("choreTitle", out var prop)
                && prop.ValueKind == System.Text.Json.JsonValueKind.String)
                return prop.GetString();
        }
        catch (JsonException) { }
        return null;
    }

    /// <summary>
    /// Determine the action status from the notification's metadata and age.
    /// </summary>
    private static NotificationActionStatus DetermineActionStatus(ApiNotification notification)
    {
        // Check if the backend recorded this notification's parent response in metadata
        if (!string.IsNullOrEmpty(notification.Metadata))
        {
            try
            {
                using var doc = System.Text.Json.JsonDocument.Parse(notification.Metadata);

                // actionStatus takes precedence over isApproved. Enum.TryParse also accepts
                // numeric strings, so "2" parses to whichever member has that value. An
                // unparseable string or a value that is not a string falls through to isApproved.
                if (doc.RootElement.TryGetProperty("actionStatus", out var actionProp)
                    && actionProp.ValueKind == System.Text.Json.JsonValueKind.String)
                {
                    var value = actionProp.GetString();
                    if (Enum.TryParse<NotificationActionStatus>(value, true, out var status))
                        return status;
                }

                if (doc.RootElement.TryGetProperty("isApproved", out var approved))
                {
                    if (approved.ValueKind == System.Text.Json.JsonValueKind.True)
                        return NotificationActionStatus.Approved;
                    if (approved.ValueKind == System.Text.Json.JsonValueKind.False)
                        return NotificationActionStatus.Denied;
                }
            }
            catch (System.Text.Json.JsonException)
            {
                // Metadata wasn't valid JSON — fall through to age check
            }
        }

        // Unread time/family requests older than 48 h without parent action → show Expired.
        if ((notification.Type == NotificationType.TimeRequest
                || notification.Type == NotificationType.FamilyRequest)
            && !notification.IsRead
            && DateTime.UtcNow - notification.CreatedAt > TimeSpan.FromHours(48))
        {
            return NotificationActionStatus.Expired;
        }

        return NotificationActionStatus.None;
    }

    /// <summary>
    /// Whether a parent response has been recorded for this request.
    /// </summary>
    public bool IsActioned => ActionStatus is not NotificationActionStatus.None;

    /// <summary>
    /// Human-readable action-status text shown on the inline status chip.
    /// Empty string when no action has been taken.
    /// </summary>
    public string ActionStatusDisplay => ActionStatus switch
    {
        NotificationActionStatus.Approved => "Approved ✓",
        NotificationActionStatus.Denied => "Denied ✗",
        NotificationActionStatus.Modified => "Modified",
        NotificationActionStatus.Expired => "Expired",
        NotificationActionStatus.Pending => "Waiting for parent approval...",
        _ => string.Empty
    };
}
