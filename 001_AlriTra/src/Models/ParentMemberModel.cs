using System;

namespace AlriTra.Models;

/// <summary>
/// Represents a family parent member for display.
/// </summary>
public sealed class ParentMemberModel
{
    /// <summary>
    /// Builds a display model for a family member.
    /// </summary>
    /// <param name="name">The member's display name.</param>
    /// <param name="role">The member's family role; a null role yields an empty role label.</param>
    /// <returns>The display model with initials derived from the name.</returns>
    public static ParentMemberModel From(string name, string? role) => new()
    {
        Name = name,
        Role = role switch
        {
            "FamilyAdmin" => "Family admin",
            "Parent" => "Parent",
            _ => role ?? string.Empty
        },
        Initials = InitialsFor(name)
    };

    /// <summary>
    /// Derives up to two initials from a display name.
    /// </summary>
    /// <param name="name">The member's display name.</param>
    /// <returns>"?" for a blank name; the first words' initials otherwise.</returns>
    public static string InitialsFor(string name)
    {
        // Only spaces split words, so "Ann-Marie" counts as one word; tabs stay inside a part, and
        // TrimEntries drops them at its ends. RemoveEmptyEntries drops runs of spaces, so
        // parts[0][0] never indexes an empty string. A null name throws here.
        var parts = name.Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        // Only the first two words count, upper-cased: "mary jane smith" gives "MJ", "ann" gives
        // "A", and "" or "   " gives "?".
        return parts.Length switch
        {
            0 => "?",
            1 => $"{char.ToUpperInvariant(parts[0][0])}",
            _ => $"{char.ToUpperInvariant(parts[0][0])}{char.ToUpperInvariant(parts[1][0])}"
        };
    }

    /// <summary>
    /// Gets the member's display name.
    /// </summary>
    public string Name { get; init; } = string.Empty;

    /// <summary>
    /// Gets the member's role label.
    /// </summary>
    public string Role { get; init; } = string.Empty;

    /// <summary>
    /// Gets up to two initials derived from the member's name.
    /// </summary>
    public string Initials { get; init; } = string.Empty;
}
