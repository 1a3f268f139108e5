namespace AlriTra.Models;

/// <summary>
/// The family's answer to a child's time request, surfaced to the child live as a
/// one-shot outcome card (replacing the "Pending" state) the instant it is decided.
/// </summary>
public enum ApprovalOutcome
{
    /// <summary>
    /// None means no decision yet, so there is no outcome card to show.
    /// </summary>
    None,
    Approved,
    Denied,
}
