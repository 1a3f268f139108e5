/*
 * Tracks whether the API seems down and gates probes through acquire and release calls.
 */
namespace AlriTra.Core.Contracts.Services;

public interface IApiHealthState
{
    bool IsLikelyDown { get; }
    bool TryAcquireProbe();
    void ReleaseProbe();
    void MarkUnreachable();
    void MarkReachable();
}
