namespace AlriTra.Services;

/// <summary>
/// Availability the client reports to the server monitor. Operator identity is on the bearer token.
/// </summary>
public enum ClientActivityState
{
    /// <summary>
    /// Narrower than CurrentActivityState: the client never reports Unknown.
    /// </summary>
    Offline,
    Idle,
    Active,
}
