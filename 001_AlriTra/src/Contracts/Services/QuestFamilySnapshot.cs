/*
 * Carries a family's quest data as one immutable object set at construction: family id, mode
 * flags, policy day, and child cards and groups.
 */
using AlriTra.Core.Helpers.Time;
using AlriTra.Models;

namespace AlriTra.Contracts.Services;

public sealed class QuestFamilySnapshot
{
    public required string FamilyId { get; init; }

    public required bool IsChildMode { get; init; }

    public required bool ShowUpgrade { get; init; }

    public required FamilyPolicyDay PolicyDay { get; init; }

    /// <summary>
    /// Computed from PolicyDay on every read, not stored.
    /// </summary>
    public FamilyPolicyWeek Week => FamilyPolicyWeek.For(PolicyDay);

    public required IReadOnlyList<FamilyMemberCard> ChildCards { get; init; }

    public required IReadOnlyList<ChoreRewardChildGroup> Children { get; init; }
}
