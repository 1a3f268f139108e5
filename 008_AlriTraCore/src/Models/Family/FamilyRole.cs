using System.Text.Json.Serialization;

namespace AlriTra.Core.Models.Family;

/// <summary>
/// None is last, so it is not the default value; a default FamilyRole is Child.
/// </summary>
public enum FamilyRole
{
    [System.ComponentModel.Description("Child")]
    Child,

    [System.ComponentModel.Description("Parent")]
    Parent,

    [System.ComponentModel.Description("FamilyAdmin")]
    FamilyAdmin,

    [System.ComponentModel.Description("None")]
    None,
}
