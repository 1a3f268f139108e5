/*
 * Builds the body for adding a family member by copying a FamilyMember's name and email and the
 * GetDescription text of its role, with an optional password. The JSON names match the property
 * names exactly.
 */
using AlriTra.Core.Models.Family;
using System.Text.Json.Serialization;

namespace AlriTra.Core.Services.DTO.Family
{
    public class AddMemberRequestDTO
    {
        [JsonPropertyName("MemberName")]
        public string MemberName { get; set; }
        [JsonPropertyName("MemberEmail")]
        public string MemberEmail { get; set; }
        [JsonPropertyName("Role")]
        public string Role { get; set; }
        [JsonPropertyName("Password")]
        public string? Password { get; set; }

        /// <summary>
        /// Password stays null in this overload.
        /// </summary>
        public static AddMemberRequestDTO FromFamilyMember(FamilyMember member)
        {
            return new AddMemberRequestDTO
            {
                MemberName = member.Name,
                MemberEmail = member.Email,
                Role = member.Role.GetDescription()
            };
        }

        /// <summary>
        /// Same mapping as the overload above, with the given password added.
        /// </summary>
        public static AddMemberRequestDTO FromFamilyMember(FamilyMember member, string password)
        {
            return new AddMemberRequestDTO
            {
                MemberName = member.Name,
                MemberEmail = member.Email,
                Role = member.Role.GetDescription(),
                Password = password
            };
        }
    }
}
