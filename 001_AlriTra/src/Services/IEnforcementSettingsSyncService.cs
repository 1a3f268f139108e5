using AlriTra.Core.Models.Usage;

namespace AlriTra.Services;

/// <summary>
/// Keeps the server's authoritative copy of a child's enforcement settings in step
/// with <see cref="UsageWarnings"/>. AlriTra only tells the server about a change
/// when the user confirms a save through the Rules flow — ordinary reads (loading
/// settings, PIN-unlocking the parent controls, initial account setup) never write.
/// This service is that single write path, and the one place that decides whether a
/// save actually represents a change.
/// <para>
/// Implementations must not throw: a failed sync is logged and swallowed, because
/// accepting a silent sync failure is preferable to the save failing outright and
/// losing the settings the user just entered and confirmed.
/// </para>
/// </summary>
public interface IEnforcementSettingsSyncService
{
    /// <param name="warnings">
    /// The live settings, captured after the caller has applied and committed them to
    /// <see cref="UsageWarnings"/>. Implementations compare these against a record of
    /// what they last synced: when they match, the PUT is skipped — the settings
    /// coordinator re-applies restored or unchanged values on every sign-in and the
    /// Rules window reopens per parent visit, either of which would otherwise clobber
    /// concurrent changes made on the parent's other computer.
    /// </param>
    void SyncFromUsageWarnings(UsageWarnings warnings);
}
