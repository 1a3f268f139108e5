/*
 * Pairs a family role with an icon and a display name derived from the enum name.
 */
using System.Text.RegularExpressions;
using AlriTra.Core.Models.Family;

namespace AlriTra.Models;

public class SelectableRole
{
    public SelectableRole(FamilyRole role, string icon)
    {
        Role = role;
        Icon = icon;

        // Inserts a space before each capital except the first, so FamilyAdmin becomes "Family
        // Admin".
        NormalizedForm = Regex.Replace(Role.ToString(), "(?<!^)([A-Z])", " $1");
    }

    public FamilyRole Role { get; set; }

    public string NormalizedForm { get; private set; }

    public string Icon { get; set; }
}
