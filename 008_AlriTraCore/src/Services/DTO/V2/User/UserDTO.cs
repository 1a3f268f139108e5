namespace AlriTra.Core.Services.DTO.V2.User
{
    /// <summary>
    /// FamilyDetails and ProfilePictureUrl default to null when the user has neither.
    /// </summary>
    public record UserDTO(string Id, string Email, string UserName, string Role, UserFamilyDTO? FamilyDetails = null, string? ProfilePictureUrl = null);

    /// <summary>
    /// Narrow family-membership view embedded within
    /// <see cref="UserDTO.FamilyDetails"/>.
    /// </summary>
    public record UserFamilyDTO(string FamilyUserID, string FamilyId);
}
