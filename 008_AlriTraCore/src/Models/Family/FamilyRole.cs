using System.Text.Json.Serialization;

namespace AlriTra.Core.Models.Family;

/// <summary>
/// Child is first, so a default FamilyRole is Child; later values keep their numbers as more are
/// added after None.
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

    [System.ComponentModel.Description("Adult")]
    Adult,

    [System.ComponentModel.Description("LimitedParent")]
    LimitedParent,

    [System.ComponentModel.Description("Other")]
    Other,

    [System.ComponentModel.Description("Unknown")]
    Unknown,

    [System.ComponentModel.Description("UnknownRole")]
    UnknownRole,

    [System.ComponentModel.Description("ViewingChild")]
    ViewingChild,
}
