namespace AlriTra.Events;

/// <summary>
/// Central registry of application event names to avoid string literals throughout the codebase.
/// </summary>
public static class EventNames
{
    /// <summary>
    /// Each value equals its own member name through nameof, so a rename changes the published
    /// event string too.
    /// </summary>
    public const string ScreenTimeLimitUpdated = nameof(ScreenTimeLimitUpdated);
    public const string GameTimeLimitUpdated = nameof(GameTimeLimitUpdated);
}
