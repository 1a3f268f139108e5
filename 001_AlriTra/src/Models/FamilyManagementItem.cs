/*
 * Pairs a family member with a parent flag, false by default.
 */
using AlriTra.Core.Models.Family;

namespace AlriTra.Models
{
    public class FamilyManagementItem
    {
        public FamilyMember FamilyMember { get; set; }
        public bool IsParent { get; set; } = false;
    }
}
