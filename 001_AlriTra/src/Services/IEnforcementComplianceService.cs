using AlriTra.Core.Models.Family;

namespace AlriTra.Services;

/// <summary>
/// Coordinates time-based enforcement for <see cref="Contracts.Services.IWarningsService"/> with outcome
/// reporting so the server can score compliance (began counting but stepped back when
/// informed) without scoring schedule-blocked idle time as cheating.
/// <para>
/// UI-only blocks ("Close now", session expiry, login redirect) must not use this service.
/// </para>
/// </summary>
public interface IEnforcementComplianceService
{
    /// <summary>
    /// The overload with time and range derives the blocked state; the bool overload sets it
    /// directly.
    /// </summary>
    void UpdateGameCompliance(TimeSpan timeUsed, TimeSpan timeLimit, TimeRange timeRange);
    void UpdateGameCompliance(bool isBlocked);
    void UpdateScreenCompliance(TimeSpan timeUsed, TimeSpan timeLimit, TimeRange timeRange);
    void UpdateScreenCompliance(bool isBlocked);
}
