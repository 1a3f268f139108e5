/*
 * Holds one chore as the app shows it: a record of identifiers, reward settings, timestamps and
 * feedback, plus read-only properties that turn these into display text and action flags. FromDTO
 * builds an item from a service ChoreRewardDTO and fills in defaults for blank optional fields.
 * Status is the only property that raises change notifications, and the status text and flags
 * derived from it are notified along with it, so a bound view refreshes them when Status changes.
 * The other setters raise nothing, so text derived from them updates only when a binding reads it
 * again.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using AlriTra.Core.Services.DTO.V2.ChoreRewards;
using AlriTra.Helpers;

namespace AlriTra.Models;

public partial class ChoreRewardItem : ObservableObject
{
    public string Id { get; set; } = string.Empty;
    public string ChildUserId { get; set; } = string.Empty;
    public string Title { get; set; } = string.Empty;
    public string RewardLimitType { get; set; } = string.Empty;
    public int RewardMinutes { get; set; }

    /// <summary>
    /// The toolkit generates a public Status property from this field, and setting it raises
    /// PropertyChanged for Status and for each member listed here. The code compares against
    /// "Available", "PendingApproval", "Approved" and "Rejected", and every comparison is exact and
    /// case-sensitive.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(StatusDisplayText))]
    [NotifyPropertyChangedFor(nameof(IsRewardGranted))]
    [NotifyPropertyChangedFor(nameof(CanMarkDone))]
    [NotifyPropertyChangedFor(nameof(CanApprove))]
    [NotifyPropertyChangedFor(nameof(CanReject))]
    [NotifyPropertyChangedFor(nameof(CanEdit))]
    [NotifyPropertyChangedFor(nameof(CanDelete))]
    [NotifyPropertyChangedFor(nameof(IsAvailable))]
    [NotifyPropertyChangedFor(nameof(IsPendingApproval))]
    [NotifyPropertyChangedFor(nameof(IsRejected))]
    [NotifyPropertyChangedFor(nameof(IsApproved))]
    private string _status = string.Empty;
    public string? RejectionReason { get; set; }
    public string? ApprovalFeedback { get; set; }
    public DateTime? RewardGrantedAt { get; set; }
    public DateTime CreatedAt { get; set; }
    public DateTime? CompletedAt { get; set; }
    public DateTime? ApprovedAt { get; set; }
    public DateTime? RejectedAt { get; set; }
    /// <summary>
    /// When both timestamps are set, ApprovedAt is used; the result is null only when neither is
    /// set.
    /// </summary>
    public DateTime? DecidedAt => ApprovedAt ?? RejectedAt;
    public string? FeedbackText { get; set; }
    public int XpValue { get; set; }

    // Display properties
    public string ChildName { get; set; } = string.Empty;
    public string EffortTier { get; set; } = "Medium";

    /// <summary>Repeat mode of the chore, "Once" by default.</summary>
    public string Repeat { get; set; } = "Once";

    /// <summary>Human-readable repeat hint from the parent (e.g. weekdays only), if set.</summary>
    public string RepeatText { get; set; } = string.Empty;
    public string StatusDisplayText
    {
        get
        {
            // A status outside the four known values is shown as its raw text, and an empty status
            // shows as empty.
            return Status switch
            {
                "Available"       => "Available",
                "PendingApproval" => "Waiting for approval",
                "Approved"        => "Approved",
                "Rejected"        => "Denied",
                _                 => Status
            };
        }
    }
    /// <summary>
    /// Both "GameTime" and "GamingTime" count as game time here, matching RewardBadgeText and
    /// RewardMetaText.
    /// </summary>
    public string RewardDescription => RewardLimitType is "GameTime" or "GamingTime"
        ? $"+{RewardMinutes} min Game Time"
        : $"+{RewardMinutes} min Screen Time";
    /// <summary>
    /// Uses the same game-time test as RewardDescription: 45 minutes with "GamingTime" gives "45m
    /// Gaming Time". Any other limit type, including an empty one, is shown as screen time.
    /// </summary>
    public string RewardBadgeText => RewardLimitType is "GameTime" or "GamingTime"
        ? $"{RewardMinutes}m Gaming Time"
        : $"{RewardMinutes}m Screen Time";

    /// <summary>Short "+30m" label.</summary>
    public string RewardShortText => $"+{RewardMinutes}m";

    /// <summary>Kind + date line.</summary>
    public string RewardMetaText
    {
        get
        {
            var kind = RewardLimitType is "GameTime" or "GamingTime"
                ? "Gaming"
                : "Screen time";
            var added = "Added " + UtcDateTimeDisplay.Format(CreatedAt, "MMM d");
            // Joins the kind and the date, for example "Gaming · Added " followed by the formatted
            // CreatedAt.
            return kind + " · " + added;
        }
    }

    /// <summary>e.g. "Jul 2, 2026" in the user's timezone.</summary>
    public string CreatedAtDisplayText => UtcDateTimeDisplay.Format(CreatedAt, "MMM d, yyyy");

    /// <summary>Compact date for list badges, e.g. "3/21/2026".</summary>
    public string CreatedAtShortDisplayText => UtcDateTimeDisplay.Format(CreatedAt, "M/d/yyyy");

    /// <summary>Date and time for detail views.</summary>
    public string CreatedAtDetailDisplayText => UtcDateTimeDisplay.Format(CreatedAt, "g");

    /// <summary>Date the chore was marked complete (request sent), e.g. "Jul 2, 2026", in the user's timezone.</summary>
    public string CompletedAtDisplayText => UtcDateTimeDisplay.Format(CompletedAt, "MMM d, yyyy");

    /// <summary>Completion date with time for detail views.</summary>
    public string CompletedAtDetailDisplayText => UtcDateTimeDisplay.Format(CompletedAt, "g");

    /// <summary>
    /// Approval alone is not enough: a grant timestamp must also be present, so an approved item
    /// with a null RewardGrantedAt reports false.
    /// </summary>
    public bool IsRewardGranted => Status == "Approved" && RewardGrantedAt.HasValue;
    /// <summary>
    /// Mark-done, edit and delete are enabled only while the chore is available, and approve and
    /// reject only while it waits for approval. An unrecognised status enables none of them.
    /// </summary>
    public bool CanMarkDone => Status == "Available";
    public bool CanApprove => Status == "PendingApproval";
    public bool CanReject => Status == "PendingApproval";
    public bool CanEdit => Status == "Available";
    public bool CanDelete => Status == "Available";
    public bool HasRejectionReason => !string.IsNullOrWhiteSpace(RejectionReason);

    /// <summary>Approval note from the parent, or the rejection message if there is none.</summary>
    public string? ParentFeedback => !string.IsNullOrWhiteSpace(ApprovalFeedback)
        ? ApprovalFeedback
        : RejectionReason;

    /// <summary>
    /// True when there is either a non-blank approval note or a non-blank rejection reason. A
    /// whitespace-only approval note falls through to the rejection reason.
    /// </summary>
    public bool HasParentFeedback => !string.IsNullOrWhiteSpace(ParentFeedback);

    /// <summary>
    /// Copies the DTO fields one for one and reads the reward kind and minutes from dto.Reward. A
    /// blank EffortTier becomes "Medium", a blank Repeat becomes "Once" and a null RepeatText
    /// becomes empty, matching the property initialisers.
    /// </summary>
    public static ChoreRewardItem FromDTO(ChoreRewardDTO dto, string childName)
    {
        return new ChoreRewardItem
        {
            Id = dto.Id,
            ChildUserId = dto.ChildUserId,
            ChildName = childName,
            Title = dto.Title,
            RewardLimitType = dto.Reward.LimitType,
            RewardMinutes = dto.Reward.Minutes,
            Status = dto.Status,
            RejectionReason = dto.RejectionReason,
            ApprovalFeedback = dto.ApprovalFeedback,
            RewardGrantedAt = dto.RewardGrantedAt,
            CreatedAt = dto.CreatedAt,
            CompletedAt = dto.CompletedAt,
            ApprovedAt = dto.ApprovedAt,
            RejectedAt = dto.RejectedAt,
            EffortTier = string.IsNullOrWhiteSpace(dto.EffortTier) ? "Medium" : dto.EffortTier,
            XpValue = dto.XpValue,
            Repeat = string.IsNullOrWhiteSpace(dto.Repeat) ? "Once" : dto.Repeat,
            RepeatText = dto.RepeatText ?? string.Empty
        };
    }

    /// <summary>
    /// Simple status tests for view bindings, refreshed together with Status through its
    /// notification list.
    /// </summary>
    public bool IsAvailable => Status == "Available";
    public bool IsPendingApproval => Status == "PendingApproval";
    public bool IsRejected => Status == "Rejected";
    public bool IsApproved => Status == "Approved";
}
