namespace AlriTra.Core.Models.Family;

/// <summary>
/// A family with its members, as the app holds it.
/// </summary>
public class FamilyData
{
    public Guid Id { get; set; }
    public string FamilyName { get; set; }
    public string LastName { get; set; }
    public List<FamilyMember> Members { get; set; } = new();
    public DateTime CreatedAt { get; set; }
    public string CreatedBy { get; set; }
    public string? CreatedById { get; set; }
    public DateTime UpdatedAt { get; set; }
    public FamilyRole CurrentUserRole { get; set; }
}

public class FamilyMember
{
    public Guid Id { get; set; }
    public string UserId { get; set; }
    public string Name { get; set; }
    public string Email { get; set; }
    public FamilyRole Role { get; set; }
    public string ProfilePictureUrl { get; set; } = string.Empty;
    /// <summary>
    /// Set by the app on the signed-in user's own row; never sent by the API.
    /// </summary>
    public bool IsMe { get; set; }
}

/// <summary>
/// The signed-in user's own membership, from the legacy FamilyUser/me endpoint.
/// </summary>
public class FamilyUserData
{
    public Guid Id { get; set; }
    public string UserId { get; set; }
    public string Name { get; set; }
    public string Email { get; set; }
    public FamilyRole Role { get; set; }
    public string FamilyId { get; set; }
    public string FamilyName { get; set; }
}

/// <summary>
/// Outcome of a parent-password check; StatusCode tells a wrong password from other failures.
/// </summary>
public class VerifyParent
{
    public bool IsPasswordVerified { get; set; }
    public System.Net.HttpStatusCode StatusCode { get; set; }
}
