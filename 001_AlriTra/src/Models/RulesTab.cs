namespace AlriTra.Models;

/// <summary>
/// Which sub-tab of the <b>Rules</b> window is shown. Kept in the model layer (rather than
/// as a view-only detail) because the Rules window can be asked to open on a specific tab
/// — a "No Play" card opens <see cref="Breaks"/> — and that request travels as data.
/// </summary>
public enum RulesTab
{
    /// <summary>Screen time and game time limits.</summary>
    Limits,

    /// <summary>When the computer may be used at all.</summary>
    AllowedHours,

    /// <summary>Scheduled breaks and no-play days.</summary>
    Breaks,
}
