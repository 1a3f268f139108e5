/*
 * Defines the JSON shape of a dashboard response that varies by role. A top-level envelope carries
 * the current user, active family, role and generation time, plus nullable Parent and Child
 * sections. Each section splits its data into properties typed OverviewModuleDTO<T>, one per
 * dashboard area, whose payloads are the card, usage, request, chore and activity types declared
 * here. Every property has an explicit camelCase JSON name, so renaming a C# property leaves the
 * wire format unchanged while editing an attribute changes it. Non-nullable reference properties
 * start as empty strings, new objects or empty lists, so a freshly built response has no nulls
 * there.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
using AlriTra.Core.Services.DTO.Usage.UsageV2;

namespace AlriTra.Core.Services.DTO.V2.Overview
{
    /// <summary>
    /// Parent and Child have no initializer and stay null until assigned, unlike the other members.
    /// A response can therefore carry one section, both or neither; nothing here ties the choice to
    /// Role.
    /// </summary>
    public sealed class OverviewResponseDTO
    {
        [JsonPropertyName("currentUser")]
        public OverviewUserDTO CurrentUser { get; set; } = new OverviewUserDTO();
        [JsonPropertyName("activeFamily")]
        public OverviewFamilyDTO ActiveFamily { get; set; } = new OverviewFamilyDTO();
        /// <summary>
        /// Role is a free string with no enum or validation here, so its accepted values are
        /// defined wherever it is filled.
        /// </summary>
        [JsonPropertyName("role")]
        public string Role { get; set; } = string.Empty;
        /// <summary>
        /// If never assigned, this is DateTime.MinValue. The type does not force Kind to UTC; the
        /// name is only a convention.
        /// </summary>
        [JsonPropertyName("generatedAtUtc")]
        public System.DateTime GeneratedAtUtc { get; set; }
        [JsonPropertyName("selectedChildUserId")]
        public string? SelectedChildUserId { get; set; }
        [JsonPropertyName("parent")]
        public ParentOverviewDTO? Parent { get; set; }
        [JsonPropertyName("child")]
        public ChildOverviewDTO? Child { get; set; }
    }

    /// <summary>
    /// Each entry pairs a child id with a family id, a family name and a flag. The flag is stored,
    /// not computed, so it can disagree with the ids if the producer sets it carelessly.
    /// </summary>
    public sealed class OverviewFamilyIndicatorDTO
    {
        [JsonPropertyName("childUserId")]
        public string ChildUserId { get; set; } = string.Empty;
        [JsonPropertyName("activeFamilyId")]
        public string ActiveFamilyId { get; set; } = string.Empty;
        [JsonPropertyName("activeFamilyName")]
        public string ActiveFamilyName { get; set; } = string.Empty;
        [JsonPropertyName("isActiveInCurrentFamily")]
        public bool IsActiveInCurrentFamily { get; set; }
    }

    /// <summary>
    /// Minutes are whole ints, so any seconds are dropped or rounded by whoever fills this.
    /// </summary>
    public sealed class OverviewUsageTotalsDTO
    {
        [JsonPropertyName("screenTimeMinutes")]
        public int ScreenTimeMinutes { get; set; }
        [JsonPropertyName("gameTimeMinutes")]
        public int GameTimeMinutes { get; set; }
    }

    /// <summary>
    /// Date is a plain string, not a DateOnly as PausedThroughDate is, so its format is fixed only
    /// by the producer. Usage, allowance and time-bank figures for each limit type are independent
    /// ints; nothing here derives one from another.
    /// </summary>
    public sealed class OverviewDailyUsageDTO
    {
        [JsonPropertyName("date")]
        public string Date { get; set; } = string.Empty;
        [JsonPropertyName("totalScreenTimeMinutes")]
        public int TotalScreenTimeMinutes { get; set; }
        [JsonPropertyName("totalGameTimeMinutes")]
        public int TotalGameTimeMinutes { get; set; }
        [JsonPropertyName("allowanceScreenTimeMinutes")]
        public int AllowanceScreenTimeMinutes { get; set; }
        [JsonPropertyName("allowanceGameTimeMinutes")]
        public int AllowanceGameTimeMinutes { get; set; }
        [JsonPropertyName("timeBankScreenTimeMinutes")]
        public int TimeBankScreenTimeMinutes { get; set; }
        [JsonPropertyName("timeBankGameTimeMinutes")]
        public int TimeBankGameTimeMinutes { get; set; }
    }

    /// <summary>
    /// ConfiguredMinutes, ApprovedExtensionMinutes and ResolvedMinutes are independent settable
    /// values. This class does not compute ResolvedMinutes from the other two, so any relation
    /// between them is up to the code that fills it.
    /// </summary>
    public sealed class OverviewDailyLimitDTO
    {
        [JsonPropertyName("isEnabled")]
        public bool IsEnabled { get; set; }
        [JsonPropertyName("configuredMinutes")]
        public int ConfiguredMinutes { get; set; }
        [JsonPropertyName("approvedExtensionMinutes")]
        public int ApprovedExtensionMinutes { get; set; }
        [JsonPropertyName("resolvedMinutes")]
        public int ResolvedMinutes { get; set; }
    }

    /// <summary>
    /// Days has no fixed length or ordering enforced here. A new instance has an empty list, not
    /// null.
    /// </summary>
    public sealed class OverviewWeeklyUsageDTO
    {
        [JsonPropertyName("childUserId")]
        public string ChildUserId { get; set; } = string.Empty;
        [JsonPropertyName("days")]
        public List<OverviewDailyUsageDTO> Days { get; set; } = new List<OverviewDailyUsageDTO>();
    }

    /// <summary>
    /// One card per child on the parent view, holding today's totals and a separate limit block for
    /// screen time and for game time.
    /// </summary>
    public sealed class OverviewChildCardDTO
    {
        [JsonPropertyName("child")]
        public OverviewUserDTO Child { get; set; } = new OverviewUserDTO();
        [JsonPropertyName("todayUsage")]
        public OverviewUsageTotalsDTO TodayUsage { get; set; } = new OverviewUsageTotalsDTO();
        [JsonPropertyName("screenTimeLimit")]
        public OverviewDailyLimitDTO ScreenTimeLimit { get; set; } = new OverviewDailyLimitDTO();
        [JsonPropertyName("gameTimeLimit")]
        public OverviewDailyLimitDTO GameTimeLimit { get; set; } = new OverviewDailyLimitDTO();
    }

    /// <summary>
    /// LimitType, RequestedScope, ApprovedScope and Status are free strings. The approval fields
    /// and RespondedAtUtc are nullable, so a request that has no response yet can carry null for
    /// all three while RequestedMinutes is always present as an int.
    /// </summary>
    public sealed class OverviewTimeExtensionRequestDTO
    {
        [JsonPropertyName("requestId")]
        public string RequestId { get; set; } = string.Empty;
        [JsonPropertyName("childUserId")]
        public string ChildUserId { get; set; } = string.Empty;
        [JsonPropertyName("familyId")]
        public string FamilyId { get; set; } = string.Empty;
        [JsonPropertyName("limitType")]
        public string LimitType { get; set; } = string.Empty;
        [JsonPropertyName("requestedScope")]
        public string RequestedScope { get; set; } = string.Empty;
        [JsonPropertyName("requestedMinutes")]
        public int RequestedMinutes { get; set; }
        [JsonPropertyName("reason")]
        public string Reason { get; set; } = string.Empty;
        [JsonPropertyName("status")]
        public string Status { get; set; } = string.Empty;
        [JsonPropertyName("approvedMinutes")]
        public int? ApprovedMinutes { get; set; }
        [JsonPropertyName("approvedScope")]
        public string? ApprovedScope { get; set; }
        [JsonPropertyName("createdAtUtc")]
        public System.DateTime CreatedAtUtc { get; set; }
        [JsonPropertyName("respondedAtUtc")]
        public System.DateTime? RespondedAtUtc { get; set; }
    }

    /// <summary>
    /// A count only, not the pending items themselves; zero and a missing entry for a child are
    /// different shapes to a client.
    /// </summary>
    public sealed class OverviewQuestApprovalCountDTO
    {
        [JsonPropertyName("childUserId")]
        public string ChildUserId { get; set; } = string.Empty;
        [JsonPropertyName("pendingCount")]
        public int PendingCount { get; set; }
    }

    /// <summary>
    /// PausedThroughDate is a date without time or zone and is nullable independently of IsPaused;
    /// the two are not kept in step here.
    /// </summary>
    public sealed class OverviewTimeBankPauseDTO
    {
        [JsonPropertyName("childUserId")]
        public string ChildUserId { get; set; } = string.Empty;
        [JsonPropertyName("isPaused")]
        public bool IsPaused { get; set; }
        [JsonPropertyName("pausedThroughDate")]
        public System.DateOnly? PausedThroughDate { get; set; }
    }

    /// <summary>
    /// Status and RewardLimitType are free strings. CompletedAtUtc is null until set, separate from
    /// Status.
    /// </summary>
    public sealed class OverviewChoreDTO
    {
        [JsonPropertyName("choreId")]
        public string ChoreId { get; set; } = string.Empty;
        [JsonPropertyName("childUserId")]
        public string ChildUserId { get; set; } = string.Empty;
        [JsonPropertyName("familyId")]
        public string FamilyId { get; set; } = string.Empty;
        [JsonPropertyName("title")]
        public string Title { get; set; } = string.Empty;
        [JsonPropertyName("rewardMinutes")]
        public int RewardMinutes { get; set; }
        [JsonPropertyName("rewardLimitType")]
        public string RewardLimitType { get; set; } = string.Empty;
        [JsonPropertyName("status")]
        public string Status { get; set; } = string.Empty;
        [JsonPropertyName("createdAtUtc")]
        public System.DateTime CreatedAtUtc { get; set; }
        [JsonPropertyName("completedAtUtc")]
        public System.DateTime? CompletedAtUtc { get; set; }
    }

    /// <summary>
    /// Every dashboard area sits in its own OverviewModuleDTO wrapper, so each area can be filled
    /// or left at its default independently of the others. SelectedChildWeeklyUsage holds a single
    /// object, while the other areas hold a list with one entry per child or item.
    /// </summary>
    public sealed class ParentOverviewDTO
    {
        [JsonPropertyName("children")]
        public OverviewModuleDTO<List<OverviewChildCardDTO>> Children { get; set; } = new OverviewModuleDTO<List<OverviewChildCardDTO>>();
        [JsonPropertyName("pendingTimeExtensionRequests")]
        public OverviewModuleDTO<List<OverviewTimeExtensionRequestDTO>> PendingTimeExtensionRequests { get; set; } = new OverviewModuleDTO<List<OverviewTimeExtensionRequestDTO>>();
        [JsonPropertyName("pendingQuestApprovals")]
        public OverviewModuleDTO<List<OverviewQuestApprovalCountDTO>> PendingQuestApprovals { get; set; } = new OverviewModuleDTO<List<OverviewQuestApprovalCountDTO>>();
        [JsonPropertyName("timeBankPauses")]
        public OverviewModuleDTO<List<OverviewTimeBankPauseDTO>> TimeBankPauses { get; set; } = new OverviewModuleDTO<List<OverviewTimeBankPauseDTO>>();
        [JsonPropertyName("familyIndicators")]
        public OverviewModuleDTO<List<OverviewFamilyIndicatorDTO>> FamilyIndicators { get; set; } = new OverviewModuleDTO<List<OverviewFamilyIndicatorDTO>>();
        [JsonPropertyName("selectedChildWeeklyUsage")]
        public OverviewModuleDTO<OverviewWeeklyUsageDTO> SelectedChildWeeklyUsage { get; set; } = new OverviewModuleDTO<OverviewWeeklyUsageDTO>();
        [JsonPropertyName("currentActivity")]
        public OverviewModuleDTO<List<OverviewChildActivityDTO>> CurrentActivity { get; set; } = new OverviewModuleDTO<List<OverviewChildActivityDTO>>();
        [JsonPropertyName("weeklySummaries")]
        public OverviewModuleDTO<List<OverviewWeeklySummaryDTO>> WeeklySummaries { get; set; } = new OverviewModuleDTO<List<OverviewWeeklySummaryDTO>>();
    }

    /// <summary>
    /// Current and previous week totals are stored side by side. The change percentages are plain
    /// nullable ints; this class does not compute them from ThisWeek and PreviousWeek. TopApps
    /// reuses TopAppTodayDTO from the UsageV2 namespace, which is the only reason for that using
    /// directive, and defaults to null rather than an empty list.
    /// </summary>
    public sealed class OverviewWeeklySummaryDTO
    {
        [JsonPropertyName("childUserId")]
        public string ChildUserId { get; set; } = string.Empty;
        [JsonPropertyName("days")]
        public List<OverviewDailyUsageDTO> Days { get; set; } = new List<OverviewDailyUsageDTO>();
        [JsonPropertyName("thisWeek")]
        public OverviewUsageTotalsDTO ThisWeek { get; set; } = new OverviewUsageTotalsDTO();
        [JsonPropertyName("previousWeek")]
        public OverviewUsageTotalsDTO PreviousWeek { get; set; } = new OverviewUsageTotalsDTO();
        [JsonPropertyName("screenTimeChangePercent")]
        public int? ScreenTimeChangePercent { get; set; }
        [JsonPropertyName("gameTimeChangePercent")]
        public int? GameTimeChangePercent { get; set; }
        [JsonPropertyName("topApps")]
        public List<TopAppTodayDTO>? TopApps { get; set; }
    }

    /// <summary>
    /// State and Restriction are free strings. The break fields are independent of IsOnBreak, so
    /// BreakTitle, BreakEndsAtUtc and BreakGamesOnly can hold values while IsOnBreak is false
    /// unless the producer clears them.
    /// </summary>
    public sealed class OverviewChildActivityDTO
    {
        [JsonPropertyName("childUserId")]
        public string ChildUserId { get; set; } = string.Empty;
        [JsonPropertyName("state")]
        public string State { get; set; } = string.Empty;
        [JsonPropertyName("appName")]
        public string? AppName { get; set; }
        [JsonPropertyName("isGame")]
        public bool IsGame { get; set; }
        [JsonPropertyName("sinceUtc")]
        public System.DateTime? SinceUtc { get; set; }
        [JsonPropertyName("lastSeenUtc")]
        public System.DateTime? LastSeenUtc { get; set; }
        [JsonPropertyName("isOnBreak")]
        public bool IsOnBreak { get; set; }
        [JsonPropertyName("breakTitle")]
        public string? BreakTitle { get; set; }
        [JsonPropertyName("breakEndsAtUtc")]
        public System.DateTime? BreakEndsAtUtc { get; set; }
        [JsonPropertyName("breakGamesOnly")]
        public bool BreakGamesOnly { get; set; }
        [JsonPropertyName("restriction")]
        public string? Restriction { get; set; }
    }

    /// <summary>
    /// The child's own view reuses the same weekly usage and time extension request shapes as the
    /// parent view. WeeklySummary here is a single object, not the per-child list the parent view
    /// holds.
    /// </summary>
    public sealed class ChildOverviewDTO
    {
        [JsonPropertyName("todayUsage")]
        public OverviewModuleDTO<OverviewUsageTotalsDTO> TodayUsage { get; set; } = new OverviewModuleDTO<OverviewUsageTotalsDTO>();
        [JsonPropertyName("weeklyUsage")]
        public OverviewModuleDTO<OverviewWeeklyUsageDTO> WeeklyUsage { get; set; } = new OverviewModuleDTO<OverviewWeeklyUsageDTO>();
        [JsonPropertyName("chores")]
        public OverviewModuleDTO<List<OverviewChoreDTO>> Chores { get; set; } = new OverviewModuleDTO<List<OverviewChoreDTO>>();
        [JsonPropertyName("timeExtensionRequests")]
        public OverviewModuleDTO<List<OverviewTimeExtensionRequestDTO>> TimeExtensionRequests { get; set; } = new OverviewModuleDTO<List<OverviewTimeExtensionRequestDTO>>();
        [JsonPropertyName("weeklySummary")]
        public OverviewModuleDTO<OverviewWeeklySummaryDTO> WeeklySummary { get; set; } = new OverviewModuleDTO<OverviewWeeklySummaryDTO>();
    }
}
