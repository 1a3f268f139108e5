/*
 * A bindable card model for one family member that turns a day's raw usage minutes and optional
 * caps into display state: progress percentages, remaining-time texts, compact chips, a day-load
 * rail, summary text and badges. Create copies identity fields from a FamilyMember and then calls
 * UpdateUsage. UpdateUsage stores the raw minutes and limits, computes the full limit state, then
 * calls RefreshCompactTexts, which in turn recomputes the rail and summary in RefreshTableRow.
 * Limits follow one convention throughout: null means unavailable, zero or less means no limit,
 * and a positive value is a cap in minutes. Computed properties are re-announced through
 * NotifyPropertyChangedFor on the fields they read, while the compact and rail values are
 * recomputed from the stored raw values whenever IsActiveInOtherFamily changes.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using AlriTra.Core.Models.Family;
using AlriTra.Helpers;

namespace AlriTra.Models;

public partial class FamilyMemberCard : ObservableObject
{
    /// <summary>
    /// Used wherever a limit is zero or negative, both as the progress text and as the compact
    /// short text.
    /// </summary>
    internal const string NoLimitText = "No limit";
    /// <summary>
    /// Progress text for a null limit; CalculateCompactTexts passes it through as the short text,
    /// because it receives ScreenTimeText or GameTimeText as its fallback.
    /// </summary>
    internal const string UnknownLimitText = "Unavailable";

    [ObservableProperty]
    private WeeklySummaryView _week;

    public FamilyMember? Member { get; set; }

    public string UserId { get; set; } = string.Empty;

    /// <summary>
    /// Display name of the family member.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Initials))]
    [NotifyPropertyChangedFor(nameof(ActiveElsewhereTooltip))]
    private string _name = string.Empty;

    /// <summary>
    /// Role label of the family member.
    /// </summary>
    [ObservableProperty]
    private string _role = string.Empty;

    [ObservableProperty]
    private string _profilePictureUrl = string.Empty;

    [ObservableProperty]
    private double _screenTimeProgress;

    [ObservableProperty]
    private string _screenTimeText = string.Empty;

    [ObservableProperty]
    private bool _hasScreenTimeLimit;

    [ObservableProperty]
    private string _screenTimeShortText = string.Empty;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasScreenTimeAllowedText))]
    private string _screenTimeAllowedText = string.Empty;

    /// <summary>
    /// Depends only on the allowed text, which stays empty unless the screen limit is positive.
    /// </summary>
    public bool HasScreenTimeAllowedText => !string.IsNullOrEmpty(ScreenTimeAllowedText);

    [ObservableProperty]
    private double _gameTimeProgress;

    [ObservableProperty]
    private string _gameTimeText = string.Empty;

    [ObservableProperty]
    private bool _hasGameTimeLimit;

    [ObservableProperty]
    private string _gameTimeShortText = string.Empty;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasGameTimeAllowedText))]
    private string _gameTimeAllowedText = string.Empty;

    public bool HasGameTimeAllowedText => !string.IsNullOrEmpty(GameTimeAllowedText);

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsNotSelected))]
    private bool _isSelected;

    /// <summary>
    /// Inverse of IsSelected, kept in step by the NotifyPropertyChangedFor on _isSelected.
    /// </summary>
    public bool IsNotSelected => !IsSelected;

    // ---- Parent overview aggregates --------------------------------------------------

    /// <summary>Number of unresolved time-extension requests for this child.</summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasPendingTimeRequests))]
    [NotifyPropertyChangedFor(nameof(PendingTimeRequestText))]
    private int _pendingTimeRequestCount;

    public bool HasPendingTimeRequests => PendingTimeRequestCount > 0;

    /// <summary>
    /// Singular only for exactly one; a count of 0 reads "0 requests", though
    /// HasPendingTimeRequests is false then.
    /// </summary>
    public string PendingTimeRequestText => PendingTimeRequestCount == 1
        ? "1 request"
        : $"{PendingTimeRequestCount} requests";

    /// <summary>Number of quest completions waiting for parent approval.</summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasPendingQuestApprovals))]
    [NotifyPropertyChangedFor(nameof(PendingQuestApprovalText))]
    private int _pendingQuestApprovalCount;

    public bool HasPendingQuestApprovals => PendingQuestApprovalCount > 0;

    /// <summary>
    /// Same pluralisation rule as PendingTimeRequestText: only a count of exactly 1 gets the
    /// singular form.
    /// </summary>
    public string PendingQuestApprovalText => PendingQuestApprovalCount == 1
        ? "1 quest to review"
        : $"{PendingQuestApprovalCount} quests to review";

    /// <summary>The time bank is paused.</summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShowTimeBankPausedBadge))]
    [NotifyPropertyChangedFor(nameof(TimeBankPausedBadgeText))]
    private bool _isTimeBankPaused;

    /// <summary>Last day of the pause; null when paused with no end date.</summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(TimeBankPausedBadgeText))]
    private DateOnly? _timeBankPausedThroughDate;

    /// <summary>
    /// Visibility follows the paused flag alone, whether or not an end date is set.
    /// </summary>
    public bool ShowTimeBankPausedBadge => IsTimeBankPaused;

    /// <summary>
    /// Rebuilt on every read from both pause fields, which is why each of those fields re-notifies
    /// it.
    /// </summary>
    public string TimeBankPausedBadgeText => TimeBankPauseText.BadgeText(
        IsTimeBankPaused,
        TimeBankPausedThroughDate,
        TimeBankPauseText.ResourceLookup,
        TimeBankPauseText.ResolvedCulture(TimeBankPauseText.ResourceLookup));

    /// <summary>
    /// Applies the pause flags: the associated date is set (or cleared) before the flag changes.
    /// </summary>
    internal void ApplyTimeBankPause(bool paused, DateOnly? pausedThroughDate)
    {
        // The date is assigned before the flag so that when IsTimeBankPaused raises its
        // notification, the badge text already reads the final date; when not paused the date is
        // cleared whatever was passed.
        TimeBankPausedThroughDate = paused ? pausedThroughDate : null;
        IsTimeBankPaused = paused;
    }

    /// <summary>
    /// Another family currently enforces this member's device rules, so this family's
    /// limits are paused until they switch back.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ActiveElsewhereText))]
    [NotifyPropertyChangedFor(nameof(ActiveElsewhereTooltip))]
    private bool _isActiveInOtherFamily;

    /// <summary>Displayable name of the other owning family, when known.</summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ActiveElsewhereText))]
    [NotifyPropertyChangedFor(nameof(ActiveElsewhereTooltip))]
    private string _activeFamilyName = string.Empty;

    /// <summary>Chip text: "Active in &lt;FamilyName&gt;". Falls back to a
    /// generic phrase when the other family's name is not known.</summary>
    public string ActiveElsewhereText => string.IsNullOrWhiteSpace(ActiveFamilyName)
        ? "Active in another family"
        : "Active in " + ActiveFamilyName;

    /// <summary>
    /// Reads Name as well as the family fields, so _name also re-notifies this property.
    /// </summary>
    public string ActiveElsewhereTooltip
    {
        get
        {
            var otherFamily = string.IsNullOrWhiteSpace(ActiveFamilyName)
                ? "another family"
                : ActiveFamilyName;
            return Name + "'s device rules are currently enforced by " + otherFamily +
                   ". This family's limits are paused until they switch back.";
        }
    }

    /// <summary>
    /// Generated change hook; the compact texts, rail values, summary and nearly-out flag all read
    /// IsActiveInOtherFamily but are stored values, so they must be recomputed here rather than
    /// re-notified.
    /// </summary>
    partial void OnIsActiveInOtherFamilyChanged(bool value)
    {
        RefreshCompactTexts();
    }

    // ---- Day-load rail (child overview) ----------------------------------------------

    [ObservableProperty]
    private double _railGamingMinutes;

    [ObservableProperty]
    private double _railOtherMinutes;

    [ObservableProperty]
    private double _railLeftMinutes;

    /// <summary>
    /// NaN stands for no gaming cap fraction; RefreshTableRow maps a null fraction from the
    /// formatter to NaN.
    /// </summary>
    [ObservableProperty]
    private double _railGamingCapFraction = double.NaN;

    [ObservableProperty]
    private string _usedSummaryText = string.Empty;

    [ObservableProperty]
    private bool _isGamingNearlyOut;

    /// <summary>
    /// Gaming counts as nearly out when less than this share of the game limit remains; for a
    /// 60-minute limit the threshold is 9 minutes.
    /// </summary>
    private const double GamingNearlyOutShare = 0.15;

    public string Initials
    {
        get
        {
            if (!string.IsNullOrWhiteSpace(Name))
            {
                // Takes the first character after trimming, so "  anna" gives "A"; a null or blank
                // name falls through to "?".
                var first = Name.Trim()[0].ToString();
                return first.ToUpperInvariant();
            }

            return "?";
        }
    }

    /// <summary>Screen-time minutes used on <see cref="UsageDay"/>.</summary>
    internal double ScreenUsageMinutes { get; set; }

    /// <summary>Gaming minutes used on <see cref="UsageDay"/>.</summary>
    internal double GameUsageMinutes { get; set; }

    /// <summary>Local day the usage values belong to.</summary>
    internal DateTime UsageDay { get; set; }

    /// <summary>
    /// Screen-time daily cap in minutes; <see langword="null"/> when the limit is unavailable,
    /// zero or less when no limit is configured. Set via <see cref="UpdateUsage"/>.
    /// </summary>
    internal double? ScreenLimitMinutes { get; set; }

    /// <summary>
    /// Same null / zero-or-less / positive convention as ScreenLimitMinutes, set by UpdateUsage.
    /// </summary>
    internal double? GameLimitMinutes { get; set; }

    public static FamilyMemberCard Create(
        FamilyMember member,
        double screenUsage,
        double? screenLimit,
        double gameUsage,
        double? gameLimit,
        DateOnly? usageDay = null)
    {
        ArgumentNullException.ThrowIfNull(member);

        var card = new FamilyMemberCard
        {
            UserId = member.UserId,
            Name = member.Name,
            Role = member.Role.GetDescription(),
            Member = member,
            ProfilePictureUrl = member.ProfilePictureUrl ?? string.Empty
        };
        // Stored usage values and every derived text are filled here, so a card returned by Create
        // is never left without usage state.
        card.UpdateUsage(screenUsage, screenLimit, gameUsage, gameLimit, usageDay);
        return card;
    }

    internal void UpdateUsage(
        double screenUsage,
        double? screenLimit,
        double gameUsage,
        double? gameLimit,
        DateOnly? usageDay = null)
    {
        // The stored minutes are floored at zero, while the limit-state calculation below receives
        // the original arguments; there, negative usage still ends at 0% progress.
        ScreenUsageMinutes = Math.Max(0, screenUsage);
        GameUsageMinutes = Math.Max(0, gameUsage);
        // Without an explicit day, the usage is attributed to the current local date at midnight.
        UsageDay = usageDay?.ToDateTime(TimeOnly.MinValue) ?? DateTime.Now.Date;
        ScreenLimitMinutes = screenLimit;
        GameLimitMinutes = gameLimit;

        (HasScreenTimeLimit, ScreenTimeProgress, ScreenTimeText) = CalculateLimitState(screenUsage, screenLimit);
        (HasGameTimeLimit, GameTimeProgress, GameTimeText) = CalculateLimitState(gameUsage, gameLimit);
        // Must run after the full texts are set, because the compact calculation falls back to
        // ScreenTimeText and GameTimeText when a limit is null.
        RefreshCompactTexts();
    }

    /// <summary>
    /// Recomputes everything downstream of the stored raw values without taking new usage, so it
    /// can be called on its own after a state flag changes.
    /// </summary>
    internal void RefreshCompactTexts()
    {
        (ScreenTimeShortText, ScreenTimeAllowedText) = CalculateCompactTexts(
            ScreenUsageMinutes,
            ScreenLimitMinutes,
            ScreenTimeText);
        (GameTimeShortText, GameTimeAllowedText) = CalculateCompactTexts(
            GameUsageMinutes,
            GameLimitMinutes,
            GameTimeText);
        RefreshTableRow();
    }

    private void RefreshTableRow()
    {
        // For the rail an unavailable limit counts as zero, the same as no limit.
        var screenLimit = ScreenLimitMinutes ?? 0d;
        var gameLimit = GameLimitMinutes ?? 0d;
        var rail = ChildOverviewHeroFormatter.RailValues(
            TimeSpan.FromMinutes(screenLimit),
            TimeSpan.FromMinutes(ScreenUsageMinutes),
            TimeSpan.FromMinutes(gameLimit),
            TimeSpan.FromMinutes(GameUsageMinutes));

        RailGamingMinutes = rail.GamingUsedMinutes;
        RailOtherMinutes = rail.OtherUsedMinutes;
        RailLeftMinutes = rail.LeftMinutes;
        RailGamingCapFraction = rail.GamingCapFraction ?? double.NaN;
        UsedSummaryText = BuildUsedSummary();

        // Only a positive game cap enforced by this family can flag gaming as nearly out.
        if (gameLimit > 0 && !IsActiveInOtherFamily)
        {
            var gamingLeft = Math.Max(0, gameLimit - GameUsageMinutes);
            if (screenLimit > 0)
            {
                // Gaming can't outlast the overall screen budget: with a game limit of 60 and 20
                // used (40 left) but a screen limit of 120 and 115 used (5 left), gamingLeft is 5,
                // below 9, so the flag is set.
                gamingLeft = Math.Min(gamingLeft, Math.Max(0, screenLimit - ScreenUsageMinutes));
            }

            IsGamingNearlyOut = gamingLeft < gameLimit * GamingNearlyOutShare;
        }
        else
        {
            IsGamingNearlyOut = false;
        }
    }

    private string BuildUsedSummary()
    {
        if (IsActiveInOtherFamily)
        {
            return "Active in another family today";
        }

        string screenPart;
        // An unknown screen limit yields an empty summary, even when gaming figures are known.
        if (ScreenLimitMinutes is null)
        {
            return string.Empty;
        }

        if (ScreenLimitMinutes.Value <= 0)
        {
            // For example, 95 minutes gives "1h 35m used · no limit".
            screenPart = $"{FormatCompactDuration(ScreenUsageMinutes)} used · no limit";
        }
        else
        {
            screenPart = $"{FormatCompactDuration(ScreenUsageMinutes)} of " +
                         $"{FormatCompactDuration(ScreenLimitMinutes.Value)} used";
        }

        // The property pattern is false for null as well as for zero or negative caps.
        if (GameLimitMinutes is > 0)
        {
            return $"{screenPart} · gaming "
                   + $"{FormatCompactDuration(GameUsageMinutes)} of "
                   + FormatCompactDuration(GameLimitMinutes.Value);
        }

        // Uncapped gaming is appended only from one minute up, since anything less would format as
        // "0m".
        if (GameUsageMinutes >= 1)
        {
            return $"{screenPart} · gaming " +
                   FormatCompactDuration(GameUsageMinutes);
        }

        return screenPart;
    }

    private static (string ShortText, string AllowedText) CalculateCompactTexts(
        double usageMinutes,
        double? limitMinutes,
        string fallbackText)
    {
        if (limitMinutes is null)
        {
            return (fallbackText, string.Empty);
        }

        if (limitMinutes.Value <= 0)
        {
            return (NoLimitText, string.Empty);
        }

        // For example, limit 120 and usage 45 give "1h 15m left" and "Allowed today · 2h"; usage
        // over the limit gives "0m left".
        var shortText = $"{FormatCompactDuration(Math.Max(0, limitMinutes.Value - usageMinutes))} left";
        var allowedText = $"Allowed today · {FormatCompactDuration(limitMinutes.Value)}";
        return (shortText, allowedText);
    }

    internal static string FormatCompactDuration(double minutes)
    {
        // The cast truncates, so 59.9 minutes shows as "59m", and negative input shows as "0m".
        var rounded = (int)Math.Max(0, minutes);
        var hours = rounded / 60;
        var remainingMinutes = rounded % 60;

        return hours switch
        {
            > 0 when remainingMinutes > 0 => $"{hours}h {remainingMinutes}m",
            > 0 => $"{hours}h",
            _ => $"{remainingMinutes}m"
        };
    }

    private static (bool HasLimit, double Progress, string ProgressText) CalculateLimitState(double usageMinutes, double? limitMinutes)
    {
        if (limitMinutes is null)
        {
            return (false, 0, UnknownLimitText);
        }

        if (limitMinutes.Value <= 0)
        {
            return (false, 0, NoLimitText);
        }

        // Usage as a percentage of the cap, clamped to 0–100: 90 used of a 60-minute cap gives
        // 100.
        var normalizedProgress = Math.Clamp(usageMinutes * 100d / limitMinutes.Value, 0d, 100d);
        // Remaining minutes are floored at zero before formatting, so overuse never produces a
        // negative remaining time.
        var remainingText = RemainingTimeFormatter.FormatFromMinutes(Math.Max(0d, limitMinutes.Value - usageMinutes));
        return (true, normalizedProgress, remainingText);
    }
}
