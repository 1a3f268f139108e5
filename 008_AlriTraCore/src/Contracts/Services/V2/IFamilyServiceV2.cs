using AlriTra.Core.Services.DTO.V2.Family;
using AlriTra.Core.Services.DTO.V2.User;

namespace AlriTra.Core.Contracts.Services.V2;

/// <summary>
/// Family, membership, invitation and member-profile calls against the v2 family endpoints.
/// </summary>
public interface IFamilyServiceV2
{
    /// <summary>
    /// Results are cached; call InvalidateGetFamilyCache after a mutation so the next read is not
    /// stale.
    /// </summary>
    Task<GetFamilyDTO?> GetFamilyAsync();
    /// <summary>
    /// Returns an untyped object, so callers must know the response shape.
    /// </summary>
    Task<object?> CreateFamilyAsync(CreateFamilyDTO family);
    Task UpdateFamilyAsync(UpdateFamilyDTO family);
    Task DeleteFamilyAsync(string familyId);
    Task<GetMembersResponseDTO?> GetMembersAsync(string familyId);
    /// <summary>
    /// Returns an untyped object, so callers must know the response shape.
    /// </summary>
    Task<object?> InviteFamilyAsync(InviteFamilyDTO invite);
    Task AcceptInvitationAsync(AcceptInvitationDTO accept);
    Task CancelInvitationAsync(string familyId, string invitationId);
    Task<GetPendingInvitationsResponseDTO?> GetPendingInvitationsAsync(string familyId);
    Task RemoveMemberAsync(string familyId, string userId);
    /// <summary>
    /// Returns the member's updated role.
    /// </summary>
    Task<UserRoleDTO> UpdateMemberRoleAsync(string familyId, string userId, UpdateMemberRoleDTO role);

    /// <summary>
    /// PATCH /v2/families/{familyId}/members/{userId}/name
    /// Renames a non-ApplicationUser family member. Empty/whitespace
    /// is normalized to null so the member's Name reverts to inheriting
    /// ManagedUser.Name (updated by the wizard S1 rename).
    /// Throws HttpRequestException on non-success status codes.
    /// </summary>
    Task UpdateMemberNameAsync(string familyId, string userId, UpdateMemberNameDTO name);

    /// <summary>
    /// PATCH /v2/families/{familyId}/members/{userId}/profile
    /// Unified profile update — accepts any combination of name, birthday,
    /// and classification. Backend uses intersection of legacy pictureId<->picture
    /// sync plus HasValue semantics so partial updates leave fields untouched.
    /// Use this for both create (new member) and edit (existing member) flows.
    /// Birthday is serialized as YYYY-MM-DD (DateOnlyJsonConverter → "O" format).
    /// Classification is serialized as lowercase ("yearly" | "periodic") to match
    /// backend [EnumMember(Value="yearly"|"periodic")]. JSON default would emit
    /// the C# PascalCase name and the backend would return 400 invalid enum.
    /// </summary>
    Task UpdateMemberProfileAsync(string familyId, string userId, UpdateMemberProfileDTO profile);

    /// <summary>
    /// POST /v2/family-pictures with multipart field name "file".
    /// Backend accepts jpg/png/gif only, validates actual image content,
    /// enforces 10MB max. Returns PictureId (Guid) for assignment.
    /// </summary>
    Task<UploadPictureResult?> UploadMemberPictureAsync(string familyId, string userId, byte[] imageBytes, string fileName);
    /// <summary>
    /// Removes the member's picture by family and user id.
    /// </summary>
    Task RemoveMemberPictureAsync(string familyId, string userId);
    /// <summary>
    /// Hands the family admin role to another member, as described by the transfer payload.
    /// </summary>
    Task TransferAdminAsync(string familyId, TransferAdminDTO transfer);
    /// <summary>
    /// The current user leaves the given family.
    /// </summary>
    Task LeaveFamilyAsync(string familyId);
    /// <summary>
    /// Returns null when the family list could not be read.
    /// </summary>
    Task<List<FamilyInfoDTO>?> GetUserFamiliesAsync();
    /// <summary>
    /// Clears the cached GetFamilyAsync result so the next call fetches fresh data.
    /// </summary>
    void InvalidateGetFamilyCache();
}
