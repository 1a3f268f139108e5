/*
 * Pairs a family id with the member whose profile is edited.
 */
using AlriTra.Core.Models.Family;

namespace AlriTra.Models;

public record EditMemberProfileArgs(string FamilyId, FamilyMember Member);
