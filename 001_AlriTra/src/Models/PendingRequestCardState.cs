namespace AlriTra.Models;

/// <summary>
/// The single state a same-spot pending-requests card shows: still waiting on the
/// family, showing a one-shot outcome for a moment, or handed to the extra-time path.
/// These are mutually exclusive — denial hands off to extra time instead of stacking
/// onto an already-revealing grant, and every state yields to a resolution rather than
/// layering a redundant "Pending" above it.
/// </summary>
public enum PendingRequestCardState
{
    /// <summary>
    /// A card shows exactly one of these states; it never stacks Pending above an outcome.
    /// </summary>
    Pending,
    Approved,
    Denied,
}
