namespace AlriTra.Core.Helpers;

public static class FamilyDisplayNames
{
    public const string OverviewPageTitle = "Overview";

    /// <summary>
    /// Formats the standard <c>The {Name} Family</c> title used across parent shell titles
    /// and child copy so every surface stays consistent. Returns the overview page title
    /// when the name is missing or blank.
    /// </summary>
    public static string FormatFamilyTitle(string? familyName)
        => string.IsNullOrWhiteSpace(familyName)
            ? OverviewPageTitle
            : $"The {familyName.Trim()} Family";
}
