/*
 * Converts a family response from the API into the FamilyData and FamilyMember models.
 * ToFamilyData parses the family ID and converts every member through ToFamilyMember, which
 * resolves a member GUID and maps the role text to FamilyRole. A malformed family ID, or any
 * member whose GUID cannot be resolved, ends the whole conversion with an exception.
 */
using AlriTra.Core.Models.Family;

namespace AlriTra.Core.Services.DTO.V2.Family
{
    public class GetFamilyDTO
    {
        public string Id { get; set; }
        public string FamilyName { get; set; }
        public List<MemberDetailsDTO> Members { get; set; } = new List<MemberDetailsDTO>();
        public string CreatedBy { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime UpdatedAt { get; set; }

        /// <summary>
        /// Converts the API response to the canonical FamilyData model
        /// </summary>
        public FamilyData ToFamilyData()
        {
            // Guid.Parse throws on a null or malformed Id, and a null Members list makes Select
            // throw, so no partial FamilyData is returned.
            return new FamilyData
            {
                Id = Guid.Parse(Id),
                FamilyName = FamilyName,
                Members = Members.Select(m => m.ToFamilyMember()).ToList(),
                CreatedBy = CreatedBy,
                CreatedAt = CreatedAt,
                UpdatedAt = UpdatedAt
            };
        }
    }

    // Supporting class for member details from the new API
    public class MemberDetailsDTO
    {
        public string Id { get; set; }
        public string UserId { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string Role { get; set; }
        public string ProfilePictureUrl { get; set; }

        /// <summary>
        /// Converts API member details to canonical FamilyMember model.
        /// </summary>
        public FamilyMember ToFamilyMember()
        {
            // Id may be a plain GUID, text ending in a colon and a GUID, or unusable, in which
            // case UserId is tried.
            var memberId = ResolveMemberGuid(Id, UserId);

            return new FamilyMember
            {
                Id = memberId,
                UserId = UserId,
                Email = Email,
                Role = ParseRole(Role),
                Name = Name,
                ProfilePictureUrl = ProfilePictureUrl ?? string.Empty
            };
        }

        /// <summary>
        /// The match is exact and case-sensitive; any other text, including null or "child", maps
        /// to Child.
        /// </summary>
        private FamilyRole ParseRole(string role)
        {
            return role switch  {
                "Child" => FamilyRole.Child,
                "Parent" => FamilyRole.Parent,
                "FamilyAdmin" => FamilyRole.FamilyAdmin,
                _ => FamilyRole.Child
            };
        }

        /// <summary>
        /// Tries three sources in order: memberId as a GUID, then the part after its last colon,
        /// then userId.
        /// </summary>
        private static Guid ResolveMemberGuid(string memberId, string userId)
        {
            if (Guid.TryParse(memberId, out var parsedMemberId))
            {
                return parsedMemberId;
            }

            if (!string.IsNullOrWhiteSpace(memberId))
            {
                var separatorIndex = memberId.LastIndexOf(':');
                // Requires a non-empty suffix: for "member:" the colon is the last character, so
                // this step is skipped.
                if (separatorIndex >= 0 && separatorIndex < memberId.Length - 1)
                {
                    var suffix = memberId[(separatorIndex + 1)..];
                    if (Guid.TryParse(suffix, out var parsedSuffix))
                    {
                        return parsedSuffix;
                    }
                }
            }

            if (Guid.TryParse(userId, out var parsedUserId))
            {
                return parsedUserId;
            }

            // Reached only when all three attempts fail, which aborts the caller's conversion.
            throw new FormatException("Unable to resolve a valid member GUID from family member payload.");
        }
    }
}
