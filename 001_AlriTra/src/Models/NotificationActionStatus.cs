namespace AlriTra.Models;

/// <summary>
/// Resolution state of a parent notification card. A request notification can be granted
/// or denied directly from the notification itself on the parents notifications page, and
/// resolving it removes it from every list.
/// </summary>
public enum NotificationActionStatus
{
    /// <summary>
    /// None and Pending differ: Pending marks a request still waiting for a parent's decision.
    /// </summary>
    None,
    Approved,
    Denied,
    Modified,
    /// <summary>
    /// Expired covers a request that can no longer be granted or denied.
    /// </summary>
    Expired,
    Pending,
}
