/*
 * Holds one time-extension request for display, built from the server DTO by FromDTO and exposing
 * computed text for status, scope, minutes and the child's outgoing copy. Status is the only
 * observable field; setting it raises change notifications for the status flags and the
 * granted-scope text derived from it. The other properties change silently. Scope strings go
 * through TimeExtensionScope.Normalize before labelling or comparing, so null or unrecognised
 * scopes count as Daily.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using AlriTra.Core.Services.DTO.V2.TimeExtensionRequests;

namespace AlriTra.Models;

public partial class TimeExtensionRequestItem : ObservableObject
{
    public string RequestId { get; set; } = string.Empty;
    public string ChildUserId { get; set; } = string.Empty;
    public string LimitType { get; set; } = string.Empty; // ScreenTime | GameTime
    /// <summary>
    /// <see cref="TimeExtensionScope.Daily"/>, <see cref="TimeExtensionScope.Weekly"/>,
    /// or <see cref="TimeExtensionScope.Both"/> (deducts today and rolls into the weekly ledger).
    /// </summary>
    public string RequestedScope { get; set; } = TimeExtensionScope.Daily;
    public int RequestedMinutes { get; set; }

    /// <summary>
    /// The generated Status property notifies every listed dependent, because each of them reads
    /// Status; ApprovedScope is not observable, so a later change to it alone does not refresh
    /// GrantedScopeDisplayText.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(StatusDisplayText))]
    [NotifyPropertyChangedFor(nameof(IsPending))]
    [NotifyPropertyChangedFor(nameof(IsApproved))]
    [NotifyPropertyChangedFor(nameof(IsDenied))]
    [NotifyPropertyChangedFor(nameof(GrantedScopeDisplayText))]
    [NotifyPropertyChangedFor(nameof(HasGrantedScopeChange))]
    private string _status = string.Empty;

    public int? ApprovedMinutes { get; set; }
    public string? Reason { get; set; }
    public DateTime CreatedAt { get; set; }
    public DateTime? RespondedAt { get; set; }
    public string? ApprovedScope { get; set; }

    public string ScopeDisplayText => TimeExtensionScope.Label(RequestedScope);

    /// <summary>When approved, the samurai may grant a different scope than the child requested.</summary>
    public string? GrantedScopeDisplayText
    {
        get
        {
            // Returns null unless the request is approved and carries a non-empty approved scope
            // that differs from the requested one after normalising. For example, requested
            // "daily" and approved "Daily" both become Daily and give null, while approved
            // "Weekly" gives "This week".
            if (!IsApproved || string.IsNullOrEmpty(ApprovedScope)
                || string.Equals(
                    TimeExtensionScope.Normalize(ApprovedScope),
                    TimeExtensionScope.Normalize(RequestedScope),
                    StringComparison.Ordinal))
            {
                return null;
            }

            return TimeExtensionScope.Label(ApprovedScope);
        }
    }

    public bool HasGrantedScopeChange => GrantedScopeDisplayText != null;
    /// <summary>
    /// Known status strings map to display text and unknown ones pass through unchanged; matching
    /// here and in the Is* flags is case-sensitive.
    /// </summary>
    public string StatusDisplayText => Status switch
    {
        "Pending" => "Waiting for decision",
        "Approved" => "Approved",
        "Denied" => "Denied",
        "Expired" => "Expired",
        "Cancelled" => "Cancelled",
        _ => Status
    };

    public bool IsPending => Status == "Pending";
    public bool IsApproved => Status == "Approved";
    public bool IsDenied => Status == "Denied";
    /// <summary>
    /// Any value other than exactly "GameTime", including an empty string, shows as Screen Time.
    /// </summary>
    public string LimitTypeDisplayText => LimitType == "GameTime" ? "Game Time" : "Screen Time";
    /// <summary>
    /// For example, 15 minutes of GameTime gives "+15 min Game Time".
    /// </summary>
    public string MinutesDisplayText => $"+{RequestedMinutes} min {LimitTypeDisplayText}";

    /// <summary>
    /// Child-centric "your request" copy.
    /// e.g. "You asked for +15 min gaming".
    /// </summary>
    public string OutgoingTitleText => $"You asked for +{RequestedMinutes} min {(LimitType == "GameTime" ? "gaming" : "screen time")}";

    /// <summary>
    /// Outgoing detail line. e.g. "Waiting for a parent · sent 2 min ago".
    /// </summary>
    public string OutgoingDetailText
        => $"Waiting for a parent · sent {PendingRequestCard.FormatElapsedTime(CreatedAt).ToLowerInvariant()}";
    /// <summary>
    /// For example, 20 gives "20 min", and a null ApprovedMinutes stays null so the view can hide
    /// it.
    /// </summary>
    public string? ApprovedMinutesDisplayText => ApprovedMinutes == null ? null : $"{ApprovedMinutes} min";

    /// <summary>
    /// RequestedScope is normalised here, but ApprovedScope is copied as received and only
    /// normalised when GrantedScopeDisplayText compares it.
    /// </summary>
    public static TimeExtensionRequestItem FromDTO(TimeExtensionRequestDTO dto)
    {
        return new TimeExtensionRequestItem
        {
            RequestId = dto.RequestId,
            ChildUserId = dto.ChildUserId,
            LimitType = dto.LimitType,
            RequestedMinutes = dto.RequestedMinutes,
            ApprovedMinutes = dto.ApprovedMinutes,
            Reason = dto.Reason,
            Status = dto.Status,
            CreatedAt = dto.CreatedAt,
            RespondedAt = dto.RespondedAt,
            RequestedScope = TimeExtensionScope.Normalize(dto.RequestedScope),
            ApprovedScope = dto.ApprovedScope
        };
    }
}
