/*
 * Converts each landing-page runtime model to a snapshot record and back, one method per
 * direction, so the page can be rebuilt from disk before live data arrives. Most pairs copy field
 * for field, so a field added to a model or snapshot has to be added to both methods of its pair,
 * or it is silently lost on the round trip. Restoring a member card is the exception: it rebuilds
 * the nested member, decides again from today's date whether a time-bank pause still holds, and
 * then refreshes the card's compact texts. Roles are saved as text by GetDescription and read back
 * by ParseRole, which knows only "Child", "Parent" and "FamilyAdmin". Any other saved text comes
 * back as None.
 */
using AlriTra.Contracts.Services;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Helpers;
using AlriTra.Core.Models.Family;
using AlriTra.Core.Models.LandingCache;
using AlriTra.Models;

namespace AlriTra.Helpers;

/// <summary>
/// Translates between landing-page runtime models and the disk-serializable snapshots in
/// <c>AlriTra.Core</c>. Pure conversions except <see cref="CreatePartitionMetadata"/>, which reads the
/// storage service for the account/family/role values the cache partition needs.
/// </summary>
internal static class LandingPageSnapshotMapper
{
    /// <summary>
    /// A null account key is stored as an empty string, so the metadata always has a non-null
    /// Account. FamilyId and Role are passed on unchanged.
    /// </summary>
    public static CachePartitionMetadata CreatePartitionMetadata(IUserInfoStorageService storage) => new()
    {
        Account = CachePartition.GetAccountKey(storage) ?? string.Empty,
        FamilyId = CachePartition.GetFamilyId(storage),
        Role = CachePartition.GetRole(storage),
    };

    /// <summary>
    /// Restores a family member from a cached child snapshot. The role string goes through
    /// ParseRole, so an unrecognized or renamed role comes back as FamilyRole.None instead of
    /// throwing.
    /// </summary>
    public static FamilyMember ToFamilyMember(ChildMemberSnapshot snapshot) => new()
    {
        UserId = snapshot.UserId,
        Name = snapshot.Name,
        Email = snapshot.Email,
        Role = ParseRole(snapshot.Role),
        ProfilePictureUrl = snapshot.ProfilePictureUrl,
    };

    /// <inheritdoc cref="ToFamilyMemberCard(FamilyMemberCardSnapshot, DateOnly)"/>
    public static FamilyMemberCard ToFamilyMemberCard(FamilyMemberCardSnapshot snapshot)
        => ToFamilyMemberCard(snapshot, DateOnly.FromDateTime(DateTime.Now));

    /// <summary>
    /// Rebuilds a card from a snapshot, deriving the "still paused today" state rather than trusting the saved
    /// flag: a pause carried past its last covered day would otherwise show as paused forever just because the
    /// snapshot was taken while it was active. <see cref="TimeBankPauseText.IsStillActive"/> decides the boundary;
    /// the remaining fields are restored verbatim.
    /// </summary>
    public static FamilyMemberCard ToFamilyMemberCard(FamilyMemberCardSnapshot snapshot, DateOnly today)
    {
        // The card snapshot has no email, so the rebuilt member's Email is never set here. Its
        // Role is parsed into the enum, while the card itself keeps the raw role string further
        // down.
        var member = new FamilyMember
        {
            UserId = snapshot.UserId,
            Name = snapshot.Name,
            Role = ParseRole(snapshot.Role),
            ProfilePictureUrl = snapshot.ProfilePictureUrl,
        };

        // This single derived value drives two fields below. Say a snapshot holds IsTimeBankPaused
        // true and a through-date that IsStillActive judges to be over for today. The card then
        // shows as not paused and its TimeBankPausedThroughDate is null, so no out-of-date date is
        // displayed.
        var isTimeBankPaused = TimeBankPauseText.IsStillActive(snapshot.IsTimeBankPaused, snapshot.TimeBankPausedThroughDate, today);
        // Role here is the snapshot's text copied as is. An unrecognized role therefore still
        // shows its text on the card, even though Member.Role became None.
        var card = new FamilyMemberCard
        {
            UserId = snapshot.UserId,
            Name = snapshot.Name,
            Role = snapshot.Role,
            Member = member,
            ProfilePictureUrl = snapshot.ProfilePictureUrl,
            ScreenTimeProgress = snapshot.ScreenTimeProgress,
            ScreenTimeText = snapshot.ScreenTimeText,
            // Snapshots without the flags fall back to the text: anything other than "No limit" means a limit is set.
            HasScreenTimeLimit = snapshot.HasScreenTimeLimit
                ?? !string.Equals(snapshot.ScreenTimeText, "No limit", StringComparison.Ordinal),
            ScreenUsageMinutes = snapshot.ScreenUsageMinutes,
            GameTimeProgress = snapshot.GameTimeProgress,
            GameTimeText = snapshot.GameTimeText,
            HasGameTimeLimit = snapshot.HasGameTimeLimit
                ?? !string.Equals(snapshot.GameTimeText, "No limit", StringComparison.Ordinal),
            GameUsageMinutes = snapshot.GameUsageMinutes,
            ScreenLimitMinutes = snapshot.ScreenLimitMinutes,
            GameLimitMinutes = snapshot.GameLimitMinutes,
            UsageDay = snapshot.UsageDay,
            PendingQuestApprovalCount = snapshot.PendingQuestApprovalCount,
            IsTimeBankPaused = isTimeBankPaused,
            TimeBankPausedThroughDate = isTimeBankPaused ? snapshot.TimeBankPausedThroughDate : null,
            IsActiveInOtherFamily = snapshot.IsActiveInOtherFamily,
            ActiveFamilyName = snapshot.ActiveFamilyName,
        };

        // This runs only after the initializer has assigned every field, so it works from the
        // restored values rather than defaults.
        card.RefreshCompactTexts();
        return card;
    }

    /// <summary>
    /// RequestedScope passes through TimeExtensionScope.Normalize only on the way in.
    /// ToPendingRequestSnapshot stores the card's value unchanged.
    /// </summary>
    public static PendingRequestCard ToPendingRequestCard(PendingRequestSnapshot snapshot) => new()
    {
        RequestId = snapshot.RequestId,
        ChildUserId = snapshot.ChildUserId,
        ChildName = snapshot.ChildName,
        ProfilePictureUrl = snapshot.ProfilePictureUrl,
        LimitType = snapshot.LimitType,
        LimitTypeDisplayText = snapshot.LimitTypeDisplayText,
        RequestedAmountText = snapshot.RequestedAmountText,
        RequestedAmountShortText = snapshot.RequestedAmountShortText,
        Reason = snapshot.Reason,
        ElapsedTimeText = snapshot.ElapsedTimeText,
        ActionSummaryText = snapshot.ActionSummaryText,
        RequestedMinutes = snapshot.RequestedMinutes,
        CreatedAt = snapshot.CreatedAt,
        RequestedScope = TimeExtensionScope.Normalize(snapshot.RequestedScope),
    };

    /// <summary>
    /// The constructor is positional, so the order is day label, then screen hours, then game
    /// hours. Swapping the two hour arguments would compile and swap the bars.
    /// </summary>
    public static WeeklyBarPoint ToWeeklyBarPoint(WeeklyBarPointSnapshot snapshot) =>
        new(snapshot.DayLabel, snapshot.ScreenTimeHours, snapshot.GameTimeHours);

    /// <summary>
    /// A null Email or ProfilePictureUrl is saved as an empty string, so a round trip returns ""
    /// where there was null. Role is saved as its description text, which ParseRole must recognize
    /// to restore it.
    /// </summary>
    public static ChildMemberSnapshot ToChildMemberSnapshot(FamilyMember member) => new()
    {
        UserId = member.UserId,
        Name = member.Name,
        Email = member.Email ?? string.Empty,
        Role = member.Role.GetDescription(),
        ProfilePictureUrl = member.ProfilePictureUrl ?? string.Empty,
    };

    /// <summary>
    /// The nested Member is not saved; ToFamilyMemberCard rebuilds it from these fields.
    /// IsTimeBankPaused is saved exactly as it is now and is checked against the date again on
    /// restore.
    /// </summary>
    public static FamilyMemberCardSnapshot ToFamilyMemberCardSnapshot(FamilyMemberCard card) => new()
    {
        UserId = card.UserId,
        Name = card.Name,
        Role = card.Role,
        ProfilePictureUrl = card.ProfilePictureUrl,
        ScreenTimeProgress = card.ScreenTimeProgress,
        ScreenTimeText = card.ScreenTimeText,
        HasScreenTimeLimit = card.HasScreenTimeLimit,
        ScreenUsageMinutes = card.ScreenUsageMinutes,
        GameTimeProgress = card.GameTimeProgress,
        GameTimeText = card.GameTimeText,
        HasGameTimeLimit = card.HasGameTimeLimit,
        GameUsageMinutes = card.GameUsageMinutes,
        ScreenLimitMinutes = card.ScreenLimitMinutes,
        GameLimitMinutes = card.GameLimitMinutes,
        UsageDay = card.UsageDay,
        PendingQuestApprovalCount = card.PendingQuestApprovalCount,
        IsTimeBankPaused = card.IsTimeBankPaused,
        TimeBankPausedThroughDate = card.TimeBankPausedThroughDate,
        IsActiveInOtherFamily = card.IsActiveInOtherFamily,
        ActiveFamilyName = card.ActiveFamilyName,
    };

    /// <summary>
    /// RequestedScope is written raw here. Normalization happens only in ToPendingRequestCard.
    /// </summary>
    public static PendingRequestSnapshot ToPendingRequestSnapshot(PendingRequestCard card) => new()
    {
        RequestId = card.RequestId,
        ChildUserId = card.ChildUserId,
        ChildName = card.ChildName,
        ProfilePictureUrl = card.ProfilePictureUrl,
        LimitType = card.LimitType,
        LimitTypeDisplayText = card.LimitTypeDisplayText,
        RequestedAmountText = card.RequestedAmountText,
        RequestedAmountShortText = card.RequestedAmountShortText,
        Reason = card.Reason,
        ElapsedTimeText = card.ElapsedTimeText,
        ActionSummaryText = card.ActionSummaryText,
        RequestedMinutes = card.RequestedMinutes,
        CreatedAt = card.CreatedAt,
        RequestedScope = card.RequestedScope,
    };

    public static WeeklyBarPointSnapshot ToWeeklyBarPointSnapshot(WeeklyBarPoint point) => new()
    {
        DayLabel = point.DayLabel,
        ScreenTimeHours = point.ScreenTimeHours,
        GameTimeHours = point.GameTimeHours,
    };

    /// <summary>
    /// Durations travel as ticks, so the restored TimeSpan matches the saved one exactly. TimeRange
    /// is never null after restore: a missing schedule start or end becomes an empty string.
    /// </summary>
    public static TimeUsageData ToTimeUsageData(TimeUsageSnapshot snapshot) => new()
    {
        TimeUsed = TimeSpan.FromTicks(snapshot.TimeUsedTicks),
        TimeLimit = TimeSpan.FromTicks(snapshot.TimeLimitTicks),
        TimeProgress = snapshot.TimeProgress,
        TimeProgressText = snapshot.TimeProgressText,
        IsUsingTimeBank = snapshot.IsUsingTimeBank,
        TimeBankStatusText = snapshot.TimeBankStatusText,
        HasLoadedLimits = snapshot.HasLoadedLimits,
        TimeRange = new TimeRange { Start = snapshot.ScheduleStart ?? string.Empty, End = snapshot.ScheduleEnd ?? string.Empty },
    };

    /// <summary>
    /// A null TimeRange saves both schedule bounds as null. ToTimeUsageData then turns them into
    /// empty strings, not a null range.
    /// </summary>
    public static TimeUsageSnapshot ToTimeUsageSnapshot(TimeUsageData data) => new()
    {
        TimeUsedTicks = data.TimeUsed.Ticks,
        TimeLimitTicks = data.TimeLimit.Ticks,
        TimeProgress = data.TimeProgress,
        TimeProgressText = data.TimeProgressText,
        IsUsingTimeBank = data.IsUsingTimeBank,
        TimeBankStatusText = data.TimeBankStatusText,
        HasLoadedLimits = data.HasLoadedLimits,
        ScheduleStart = data.TimeRange?.Start,
        ScheduleEnd = data.TimeRange?.End,
    };

    /// <summary>
    /// The snapshot's IsActive becomes the timer's visibility, and its tick counts become the
    /// remaining and total break TimeSpans.
    /// </summary>
    public static BreakTimerData ToBreakTimerData(BreakTimerSnapshot snapshot) => new()
    {
        RemainingBrakeTime = TimeSpan.FromTicks(snapshot.RemainingTicks),
        BreakDuration = TimeSpan.FromTicks(snapshot.TotalTicks),
        BreakTimeText = snapshot.ProgressText,
        IsBreakTimerVisible = snapshot.IsActive,
    };

    /// <summary>
    /// TotalTicks holds the full break duration and RemainingTicks the time still left.
    /// ProgressValue is written into the snapshot's Progress.
    /// </summary>
    public static BreakTimerSnapshot ToBreakTimerSnapshot(BreakTimerData data) => new()
    {
        RemainingTicks = data.RemainingBrakeTime.Ticks,
        TotalTicks = data.BreakDuration.Ticks,
        Progress = data.ProgressValue,
        ProgressText = data.BreakTimeText,
        IsActive = data.IsBreakTimerVisible,
    };

    /// <summary>
    /// This is a plain field copy that mirrors ToChoreRewardSnapshot. Nullable dates such as
    /// CompletedAt and RewardGrantedAt pass through unchanged.
    /// </summary>
    public static ChoreRewardItem ToChoreRewardItem(ChoreRewardSnapshot snapshot) => new()
    {
        Id = snapshot.Id,
        ChildUserId = snapshot.ChildUserId,
        Title = snapshot.Title,
        RewardLimitType = snapshot.RewardLimitType,
        RewardMinutes = snapshot.RewardMinutes,
        Status = snapshot.Status,
        RejectionReason = snapshot.RejectionReason,
        ApprovalFeedback = snapshot.ApprovalFeedback,
        RewardGrantedAt = snapshot.RewardGrantedAt,
        CreatedAt = snapshot.CreatedAt,
        ChildName = snapshot.ChildName,
        CompletedAt = snapshot.CompletedAt,
    };

    public static ChoreRewardSnapshot ToChoreRewardSnapshot(ChoreRewardItem item) => new()
    {
        Id = item.Id,
        ChildUserId = item.ChildUserId,
        Title = item.Title,
        RewardLimitType = item.RewardLimitType,
        RewardMinutes = item.RewardMinutes,
        Status = item.Status,
        RejectionReason = item.RejectionReason,
        ApprovalFeedback = item.ApprovalFeedback,
        RewardGrantedAt = item.RewardGrantedAt,
        CreatedAt = item.CreatedAt,
        ChildName = item.ChildName,
        CompletedAt = item.CompletedAt,
    };

    /// <summary>
    /// This is a plain field copy that mirrors ToTimeExtensionRequestSnapshot. ApprovedMinutes and
    /// RespondedAt pass through as stored.
    /// </summary>
    public static TimeExtensionRequestItem ToTimeExtensionRequestItem(TimeExtensionRequestSnapshot snapshot) => new()
    {
        RequestId = snapshot.RequestId,
        ChildUserId = snapshot.ChildUserId,
        LimitType = snapshot.LimitType,
        RequestedMinutes = snapshot.RequestedMinutes,
        ApprovedMinutes = snapshot.ApprovedMinutes,
        Reason = snapshot.Reason,
        Status = snapshot.Status,
        CreatedAt = snapshot.CreatedAt,
        RespondedAt = snapshot.RespondedAt,
    };

    public static TimeExtensionRequestSnapshot ToTimeExtensionRequestSnapshot(TimeExtensionRequestItem item) => new()
    {
        RequestId = item.RequestId,
        ChildUserId = item.ChildUserId,
        LimitType = item.LimitType,
        RequestedMinutes = item.RequestedMinutes,
        ApprovedMinutes = item.ApprovedMinutes,
        Reason = item.Reason,
        Status = item.Status,
        CreatedAt = item.CreatedAt,
        RespondedAt = item.RespondedAt,
    };

    /// <summary>
    /// The match is exact and case-sensitive. Any other text, including an empty string, maps to
    /// None.
    /// </summary>
    private static FamilyRole ParseRole(string role) => role switch
    {
        "Child" => FamilyRole.Child,
        "Parent" => FamilyRole.Parent,
        "FamilyAdmin" => FamilyRole.FamilyAdmin,
        _ => FamilyRole.None,
    };
}
