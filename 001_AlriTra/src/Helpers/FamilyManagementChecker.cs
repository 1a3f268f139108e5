using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Models.Family;

namespace AlriTra.Helpers;

/// <summary>
/// Holds a family-membership lookup started by the family page and says whether its answer is a
/// confirmed "no family". A lookup that has not finished, failed, or came back Unknown never counts
/// as no family.
/// </summary>
public sealed class FamilyManagementChecker
{
    private readonly Task<FamilyMembershipStatus> _membership;

    public FamilyManagementChecker(Task<FamilyMembershipStatus> membership)
    {
        _membership = membership;
    }

    /// <summary>True only when the lookup has finished and found the user in no family.</summary>
    public bool IsDefinitelyNoFamily() =>
        _membership.IsCompletedSuccessfully && _membership.Result == FamilyMembershipStatus.NotMember;

    /// <summary>
    /// After a family has loaded, its content is dropped for the no-family state only when the
    /// lookup said no family and the user's latest resolved status still says so.
    /// </summary>
    public bool CanTrustNoFamilyAfterLife(ICurrentUserService currentUserService) =>
        IsDefinitelyNoFamily()
        && currentUserService.GetResolvedFamilyMembershipStatus() == FamilyMembershipStatus.NotMember;
}
