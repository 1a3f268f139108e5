using AlriTra.Core.Models;
using AlriTra.Core.Models.Family;
using AlriTra.Core.Services.DTO.V2.Family;
using AlriTra.Core.Services.DTO.V2.User;

namespace AlriTra.Core.Contracts.Services.V2
{
    /// <summary>
    /// Members without a user id act on the current user. The child methods act on a linked child's
    /// families instead.
    /// </summary>
    public interface IUserServiceV2
    {
        /// <summary>
        /// Gets the user's profile information.
        /// </summary>
        /// <returns>UserDTO containing the user's profile details.</returns>
        Task<UserDTO> GetProfileAsync();

        /// <summary>
        /// Updates the user's profile information.
        /// </summary>
        /// <param name="details">The updated user details.</param>
        /// <returns>The updated UserDTO.</returns>
        Task<UserDTO> UpdateProfileAsync(UpdateDetailsDTO details);

        /// <summary>
        /// Deletes the user's account.
        /// </summary>
        /// <returns>A task representing the asynchronous operation.</returns>
        Task DeleteAccountAsync();

        /// <summary>
        /// Uploads a profile picture for the user.
        /// </summary>
        /// <param name="imageBytes">The image data as bytes.</param>
        /// <param name="fileName">The file name of the image.</param>
        /// <returns>The result of the upload.</returns>
        Task<UploadPictureResult> UploadProfilePictureAsync(byte[] imageBytes, string fileName);

        /// <summary>
        /// Removes the user's profile picture.
        /// </summary>
        /// <returns>A task representing the asynchronous operation.</returns>
        Task RemovePictureAsync();

        /// <summary>
        /// Gets the user's role in their family.
        /// </summary>
        /// <returns>The user's role.</returns>
        Task<UserRoleDTO> GetRoleAsync();

        /// <summary>
        /// The role on the currently active family.
        /// </summary>
        Task<UserRoleDTO> GetRoleInActiveFamilyAsync();

        /// <summary>
        /// The role on a specific family.
        /// </summary>
        Task<UserRoleDTO> GetRoleInFamilyAsync(string familyId);

        /// <summary>
        /// Returns all families the user belongs to.
        /// </summary>
        Task<List<FamilyInfoDTO>> GetMyFamiliesAsync();

        /// <summary>
        /// Returns all families that a specific child belongs to.
        /// </summary>
        Task<List<FamilyInfoDTO>> GetChildFamiliesAsync(string childUserId);

        /// <summary>
        /// Changes which family the parameterless role call resolves against for the current user.
        /// </summary>
        Task SetActiveFamilyAsync(string familyId);

        /// <summary>Switches the active family of a linked child.</summary>
        Task SetChildActiveFamilyAsync(string childUserId, string familyId);

        /// <summary>
        /// Gets the user's preferences.
        /// </summary>
        /// <returns>UserPreferencesDTO containing user preferences.</returns>
        Task<UserPreferencesDTO> GetPreferencesAsync();

        /// <summary>
        /// Updates the user's preferences.
        /// </summary>
        /// <param name="preferences">The updated preferences.</param>
        /// <returns>The updated UserPreferencesDTO.</returns>
        Task<UserPreferencesDTO> UpdatePreferencesAsync(UpdateUserPreferencesDTO preferences);

        /// <summary>
        /// Verifies the parent before an exit.
        /// </summary>
        Task<VerifyParent> VerifyParentExitAsync(VerifyParentExitDTO body);

        /// <summary>
        /// Verifies the parent's password.
        /// </summary>
        Task<VerifyParent> VerifyParentPasswordAsync(VerifyParentPasswordDTO body);
    }
}
