namespace AlriTra.Core.Models.Family;

/// <summary>
/// A family's rules in display form, one short text per rule, as shown on family cards and in the
/// switch confirmation. A rule that is not set reads as an em dash (—), so a new instance shows
/// every rule as absent.
/// </summary>
public class RuleSummary
{
    public string ScreenTime { get; set; } = "—";
    public string GameTime { get; set; } = "—";
    public string BreakCadence { get; set; } = "—";
}
