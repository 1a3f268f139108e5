using AlriTra.Core.Services.DTO.V2.Overview;

namespace AlriTra.Core.Models.LandingCache;

/// <summary>
/// The parent overview as last rendered, shown at once on the next visit. A module list is null
/// when that module had not loaded, so an empty list always means real, empty data.
/// </summary>
public sealed class ParentOverviewSnapshot
{
    public CachePartitionMetadata Partition { get; set; } = new();

    /// <summary>Blank or "none" when the user has no family.</summary>
    public string FamilyId { get; set; } = string.Empty;

    public string FamilyName { get; set; } = string.Empty;

    /// <summary>The family name as the family data holds it; may be empty.</summary>
    public string CoreFamilyName { get; set; } = string.Empty;

    /// <summary>The FamilyRole description text, or empty when the role was unknown.</summary>
    public string CurrentUserRole { get; set; } = string.Empty;

    public List<ChildMemberSnapshot> Children { get; set; } = [];

    public List<FamilyMemberCardSnapshot>? FamilyMemberCards { get; set; }

    public List<PendingRequestSnapshot>? PendingRequests { get; set; }

    public List<WeeklyBarPointSnapshot>? WeeklyBarPoints { get; set; }

    public List<OverviewWeeklySummaryDTO>? WeeklySummaries { get; set; }

    public string? SelectedChildUserId { get; set; }

    public bool HasFamilyMembersModule => FamilyMemberCards is not null;

    public bool HasPendingRequestsModule => PendingRequests is not null;

    public bool HasWeeklyUsageModule => WeeklyBarPoints is not null;

    public bool HasAnyModule => HasFamilyMembersModule || HasPendingRequestsModule || HasWeeklyUsageModule;
}
