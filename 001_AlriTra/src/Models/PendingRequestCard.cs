using System;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using AlriTra.Core.Services.DTO.V2.TimeExtensionRequests;

namespace AlriTra.Models;

/// <summary>
/// A child's request for extra screen or gaming time, as shown on a parent's card.
/// </summary>
public partial class PendingRequestCard : ObservableObject
{
    private string _grantScopeOverride;

    /// <summary>UPPERCASE initials from the child's display name; "?" when name is empty.</summary>
    public string Initials
    {
        get
        {
            if (!string.IsNullOrWhiteSpace(ChildName))
            {
                var first = ChildName.Trim();
                // Only the first character of the trimmed name is taken, so "Ana Lee" gives "A";
                // the blank check above guarantees at least one character for the slice.
                return first[..1].ToUpperInvariant();
            }

            return "?";
        }
    }

    /// <summary>True when this request is for game time (vs screen time).</summary>
    public bool IsGameTime => string.Equals(LimitType, "GameTime", StringComparison.OrdinalIgnoreCase);

    /// <summary>"Screen time" or "Gaming time" — paired with the title amount, e.g. "+30 min screen time".</summary>
    public string LimitTypeLabel => IsGameTime ? "Gaming time" : "Screen time";

    /// <summary>Bold title next to the limit-type icon: "+30 min screen time".</summary>
    public string RequestTitleText => RequestedMinutes > 0
        ? $"+{FormatDurationForTitle(RequestedMinutes)} {LimitTypeLabel.ToLowerInvariant()}"
        : LimitTypeLabel;

    /// <summary>
    /// Splits minutes into hours and a remainder, e.g. 90 gives "1h 30 min", 120 gives "1h", 45
    /// gives "45 min"; zero or a negative input falls through to the minutes branch.
    /// </summary>
    private static string FormatDurationForTitle(int minutes)
    {
        var hours = minutes / 60;
        var mins = minutes % 60;
        if (hours > 0 && mins > 0)
        {
            return $"{hours}h {mins} min";
        }

        if (hours > 0)
        {
            return $"{hours}h";
        }

        return $"{mins} min";
    }

    /// <summary>Segoe MDL2 / Fluent glyph for the limit type.</summary>
    public string LimitTypeIconGlyph => IsGameTime
        ? "\uE7FC" // Game
        : "\uE7F4"; // TV monitor

    /// <summary>Why the kid wants the extra time; shown italic under the request line, omitted when empty.</summary>
    public string Reason { get; set; }

    public bool HasReason => !string.IsNullOrWhiteSpace(Reason);

    /// <summary>
    /// Reason wrapped in typographic quotes for display under the request title. Empty
    /// when there is no reason.
    /// </summary>
    public string ReasonQuotedText => HasReason ? $"“{Reason.Trim()}”" : string.Empty;

    /// <summary>Minutes requested by the child (raw integer).</summary>
    public int RequestedMinutes { get; set; }

    /// <summary>When the child submitted the request.</summary>
    public DateTime CreatedAt { get; set; }

    /// <summary>
    /// The window the child asked for: "Daily", "Weekly", or "Both". Defaults to "Daily".
    /// </summary>
    public string RequestedScope { get; set; } = "Daily";

    /// <summary>Display label for the requested window.</summary>
    public string ScopeDisplayText => TimeExtensionScope.Label(RequestedScope);

    /// <summary>
    /// Which scopes can still be raised for this child. Gates which of the three grant buttons a
    /// card offers.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CanGrantDaily))]
    [NotifyPropertyChangedFor(nameof(CanGrantWeekly))]
    [NotifyPropertyChangedFor(nameof(CanGrantBoth))]
    [NotifyPropertyChangedFor(nameof(CanApprove))]
    private TimeExtensionScopeAvailability _scopeAvailability = TimeExtensionScopeAvailability.Unknown;

    /// <summary>Whether the Daily button is offered.</summary>
    public bool CanGrantDaily => ScopeAvailability.IsDailyAvailable;

    /// <summary>Whether the Weekly button is offered.</summary>
    public bool CanGrantWeekly => ScopeAvailability.IsWeeklyAvailable;

    /// <summary>Whether the "Both" button is offered.</summary>
    public bool CanGrantBoth => ScopeAvailability.IsBothAvailable;

    /// <summary>
    /// Whether to offer any approve action at all. False when no scope is available.
    /// </summary>
    public bool CanApprove => !ScopeAvailability.HasNoneAvailable;

    /// <summary>
    /// Window the current approval would raise: the override set through <see cref="SetGrantScope"/>
    /// when still allowed, otherwise the requested window when still allowed, otherwise the
    /// availability's default scope.
    /// </summary>
    public string EffectiveGrantScope
    {
        get
        {
            // An override only wins while the current availability still allows it, so a stale
            // choice silently gives way when availability changes.
            if (_grantScopeOverride is not null && ScopeAvailability.Allows(_grantScopeOverride))
            {
                return TimeExtensionScope.Normalize(_grantScopeOverride);
            }

            // When the child's own window is no longer allowed, the availability decides instead
            // of the request.
            if (!ScopeAvailability.Allows(RequestedScope))
            {
                return ScopeAvailability.DefaultScope();
            }

            return TimeExtensionScope.Normalize(RequestedScope);
        }
    }

    /// <summary>Overrides the window the next approval raises.</summary>
    public void SetGrantScope(string scope)
    {
        // Setting the override changes every scope-derived property, so each one is raised here; a
        // new property that reads EffectiveGrantScope needs adding to this list and to
        // OnScopeAvailabilityChanged.
        _grantScopeOverride = scope;
        OnPropertyChanged(nameof(EffectiveGrantScope));
        OnPropertyChanged(nameof(IsGrantScopeDaily));
        OnPropertyChanged(nameof(IsGrantScopeWeekly));
        OnPropertyChanged(nameof(IsGrantScopeBoth));
        OnPropertyChanged(nameof(HasGrantScopeFallback));
        OnPropertyChanged(nameof(GrantScopeFallbackText));
    }

    /// <summary>
    /// Availability changes can flip the effective scope without any override being set, so the
    /// same set of dependants is raised as in SetGrantScope.
    /// </summary>
    partial void OnScopeAvailabilityChanged(TimeExtensionScopeAvailability value)
    {
        OnPropertyChanged(nameof(EffectiveGrantScope));
        OnPropertyChanged(nameof(IsGrantScopeDaily));
        OnPropertyChanged(nameof(IsGrantScopeWeekly));
        OnPropertyChanged(nameof(IsGrantScopeBoth));
        OnPropertyChanged(nameof(HasGrantScopeFallback));
        OnPropertyChanged(nameof(GrantScopeFallbackText));
    }

    /// <summary>True when the next approval raises the daily cap.</summary>
    public bool IsGrantScopeDaily => EffectiveGrantScope == "Daily";

    /// <summary>True when the next approval raises the weekly cap.</summary>
    public bool IsGrantScopeWeekly => EffectiveGrantScope == "Weekly";

    /// <summary>True when the next approval raises both caps.</summary>
    public bool IsGrantScopeBoth => EffectiveGrantScope == "Both";

    /// <summary>True when the approval window differs from the child's requested window.</summary>
    public bool HasGrantScopeFallback =>
        EffectiveGrantScope is not null
        && !string.Equals(EffectiveGrantScope, TimeExtensionScope.Normalize(RequestedScope), StringComparison.Ordinal);

    /// <summary>
    /// One-sentence explanation of the scope fallback, or null when there is none.
    /// </summary>
    public string GrantScopeFallbackText =>
        HasGrantScopeFallback
            ? $"Will raise {TimeExtensionScope.SentenceLabel(EffectiveGrantScope)} — {TimeExtensionScope.SentenceLabel(RequestedScope)} is no longer limited."
            : null;

    /// <summary>
    /// The default value is whatever the enum's zero member is, so a new card starts in that state
    /// until SetOutcome or an explicit assignment.
    /// </summary>
    [ObservableProperty]
    private PendingRequestCardState _displayState;

    partial void OnDisplayStateChanged(PendingRequestCardState value)
    {
        OnPropertyChanged(nameof(IsPending));
        OnPropertyChanged(nameof(IsApproved));
        OnPropertyChanged(nameof(IsDenied));
    }

    /// <summary>True while the request is still awaiting a decision.</summary>
    public bool IsPending => DisplayState == PendingRequestCardState.Pending;

    /// <summary>True while this request has been approved and the result is still on show.</summary>
    public bool IsApproved => DisplayState == PendingRequestCardState.Approved;

    /// <summary>True while this request has been denied and the result is still on show.</summary>
    public bool IsDenied => DisplayState == PendingRequestCardState.Denied;

    /// <summary>
    /// Records that the request was resolved. A positive <paramref name="approvedMinutes"/> replaces
    /// the requested amount so the card shows what was actually granted.
    /// </summary>
    public void SetOutcome(PendingRequestCardState outcome, int? approvedMinutes = null)
    {
        // Only a positive approved amount rewrites the amounts; null or zero keeps the requested
        // figures on the card.
        if (approvedMinutes is > 0)
        {
            RequestedMinutes = approvedMinutes.Value;
            RequestedAmountShortText = FormatRequestedAmountShort(approvedMinutes.Value);
            // This uses the "+{n} min" shape, not the short "+ 30m" shape FromDTO builds, so the
            // text format changes after approval.
            RequestedAmountText = $"+{approvedMinutes.Value} min {LimitTypeDisplayText}";
        }

        // When nothing was approved this falls back to the requested minutes, so a denied card
        // still summarises the amount asked for.
        ActionSummaryText = BuildActionSummary(approvedMinutes ?? RequestedMinutes);
        // These text properties are plain auto-properties, so the change notices have to be raised
        // by hand.
        OnPropertyChanged(nameof(ActionSummaryText));
        OnPropertyChanged(nameof(RequestedAmountShortText));
        OnPropertyChanged(nameof(RequestedAmountText));

        // The state is set last so that views reacting to the state change already see the updated
        // texts.
        DisplayState = outcome;
    }

    public string RequestId { get; set; } = string.Empty;

    public string ChildUserId { get; set; } = string.Empty;

    public string ChildName { get; set; } = string.Empty;

    /// <summary>Avatar URL; empty when none.</summary>
    public string ProfilePictureUrl { get; set; } = string.Empty;

    /// <summary>
    /// LimitType passed through from the API response.
    /// </summary>
    public string LimitType { get; set; } = string.Empty;

    /// <summary>
    /// Human-readable limit type: "Screen Time" or "Game Time".
    /// </summary>
    public string LimitTypeDisplayText { get; set; } = string.Empty;

    /// <summary>
    /// Requested amount with its limit type — overwritten by <see cref="SetOutcome"/> with the
    /// approved amount.
    /// </summary>
    public string RequestedAmountText { get; set; } = string.Empty;

    /// <summary>
    /// Short requested amount, e.g. "+ 30m" or "+ 1h".
    /// </summary>
    public string RequestedAmountShortText { get; set; } = string.Empty;

    /// <summary>
    /// Display string for how long ago the request was submitted.
    /// </summary>
    public string ElapsedTimeText { get; set; } = string.Empty;

    /// <summary>
    /// Short action line shown on child cards: the child's name, the duration and the category,
    /// e.g. "- 30m of screen time" after the name.
    /// </summary>
    public string ActionSummaryText { get; set; } = string.Empty;

    private string BuildActionSummary(int minutes) => BuildActionSummary(ChildName, minutes, IsGameTime);

    private static string BuildActionSummary(string childName, int minutes, bool isGameTime)
    {
        var duration = FormatDurationForSummary(minutes);
        var category = isGameTime ? "gaming time" : "screen time";
        return $"{childName} - {duration} of {category}";
    }

    /// <summary>Short request amount for the fixed leading column: "+ 3m", or hours when the ask is ≥1h evenly.</summary>
    internal static string FormatRequestedAmountShort(int minutes)
    {
        // Only whole hours switch unit: 120 gives "+ 2h", 90 stays "+ 90m".
        if (minutes >= 60 && minutes % 60 == 0)
        {
            return $"+ {minutes / 60}h";
        }

        return $"+ {minutes}m";
    }

    private static string FormatDurationForSummary(int minutes)
    {
        if (minutes >= 60 && minutes % 60 == 0)
        {
            return $"{minutes / 60}h";
        }

        return $"{minutes}m";
    }

    /// <summary>
    /// Caption for how long ago <paramref name="createdAt"/> happened, for display.
    /// </summary>
    internal static string FormatElapsedTime(DateTime createdAt)
    {
        // Assumes createdAt is UTC; a local time would shift the result by the UTC offset. A
        // future time gives a negative span and reads as "Just now".
        var elapsed = DateTime.UtcNow - createdAt;
        if (elapsed.TotalMinutes < 1)
        {
            return "Just now";
        }

        if (elapsed.TotalHours < 1)
        {
            // Truncates, so 59.9 minutes shows as "59m ago"; the Max guards the lower edge of this
            // band.
            var minutes = Math.Max(1, (int)elapsed.TotalMinutes);
            return $"{minutes}m ago";
        }

        if (elapsed.TotalHours < 24)
        {
            return $"{(int)elapsed.TotalHours}h ago";
        }

        // Truncated days: 47 hours shows as "1d ago".
        return $"{(int)elapsed.TotalDays}d ago";
    }

    public static PendingRequestCard FromDTO(
        TimeExtensionRequestDTO dto,
        string childName,
        string profilePictureUrl = null)
    {
        // Only the DTO is checked; a null child name flows through into the summary text.
        ArgumentNullException.ThrowIfNull(dto);

        var isGameTime = string.Equals(dto.LimitType, "GameTime", StringComparison.OrdinalIgnoreCase);

        var limitTypeDisplayText = isGameTime ? "Game Time" : "Screen Time";
        var requestedAmountShortText = FormatRequestedAmountShort(dto.RequestedMinutes);
        var requestedAmountText = $"{requestedAmountShortText} {limitTypeDisplayText}";
        // A blank reason becomes null so HasReason is false and no empty quote line is shown.
        var reason = string.IsNullOrWhiteSpace(dto.Reason) ? null : dto.Reason.Trim();
        var elapsedTimeText = FormatElapsedTime(dto.CreatedAt);

        return new PendingRequestCard
        {
            RequestId = dto.RequestId,
            ChildUserId = dto.ChildUserId,
            ChildName = childName,
            ProfilePictureUrl = profilePictureUrl ?? string.Empty,
            LimitType = dto.LimitType ?? string.Empty,
            LimitTypeDisplayText = limitTypeDisplayText,
            RequestedAmountText = requestedAmountText,
            RequestedAmountShortText = requestedAmountShortText,
            Reason = reason,
            ElapsedTimeText = elapsedTimeText,
            RequestedMinutes = dto.RequestedMinutes,
            CreatedAt = dto.CreatedAt,
            RequestedScope = TimeExtensionScope.Normalize(dto.RequestedScope),
            ActionSummaryText = BuildActionSummary(childName, dto.RequestedMinutes, isGameTime)
        };
    }
}
