/*
 * Orders family members by role rank: Parent (0) before Adult (1) before Child (2).
 */
using System;
using System.Collections.Generic;
using AlriTra.Core.Models.Family;
namespace AlriTra.ViewModels;
public class RoleComparer : IComparer<FamilyMember>
{
    private static readonly Dictionary<FamilyRole, int> RoleOrder = new Dictionary<FamilyRole, int>
    {
        { FamilyRole.Child, 2 },
        { FamilyRole.Adult, 1 },
        { FamilyRole.Parent, 0 }
    };

    public int Compare(FamilyMember x, FamilyMember y)
    {
        // Either argument being null throws instead of placing nulls first or last.
        if (x == null || y == null)
        {
            throw new ArgumentException("Cannot compare null values");
        }

        // Roles missing from RoleOrder rank int.MaxValue, so they sort after Child, and two such
        // roles compare equal.
        int xOrder = RoleOrder.TryGetValue(x.Role, out var orderX) ? orderX : int.MaxValue;
        int yOrder = RoleOrder.TryGetValue(y.Role, out var orderY) ? orderY : int.MaxValue;

        return xOrder.CompareTo(yOrder);
    }
}
