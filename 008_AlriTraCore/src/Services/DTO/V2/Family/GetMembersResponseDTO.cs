/*
 * Lists a family's members; Members has no initializer, and TotalMembers is not derived from it.
 */
using System.Collections.Generic;

namespace AlriTra.Core.Services.DTO.V2.Family
{
    public class GetMembersResponseDTO
    {
        public string FamilyId { get; set; }
        public string FamilyName { get; set; }
        public List<MemberDetailsDTO> Members { get; set; }
        public int TotalMembers { get; set; }
    }
}
