namespace AlriTra.Models;

/// <summary>
/// Client presence state for the dashboard's "Current activity" row.
/// </summary>
public enum CurrentActivityState
{
    /// <summary>
    /// Unknown is kept apart from Offline for when the presence state cannot be determined.
    /// </summary>
    Offline,
    Idle,
    Active,
    Unknown,
}
