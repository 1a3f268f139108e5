namespace AlriTra.Core.Models.Family;

/// <summary>
/// Unknown is kept apart from NotMember so that a failed or missing lookup is not treated as a
/// confirmed non-member.
/// </summary>
public enum FamilyMembershipStatus
{
    Member,
    NotMember,
    Unknown,

    /// <summary>
    /// The last known status, read from the cache while the network is unavailable.
    /// </summary>
    CacheDegraded
}
