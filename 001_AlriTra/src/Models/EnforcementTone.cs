namespace AlriTra.Models;

/// <summary>
/// Semantic tone the settings UI maps to a theme <c>InfoBarSeverity</c>.
/// </summary>
public enum EnforcementTone
{
    /// <summary>
    /// Off shows nothing; Warn and Blocking map to increasingly severe info bars.
    /// </summary>
    Off,
    Warn,
    Blocking,
}
