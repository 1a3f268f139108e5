/*
 * Contract that turns a server limit-check result and the limits into an
 * OvernightEnforcementResult, and merges two results when one is ranked primary and the other
 * secondary.
 */
using AlriTra.Core.Models.Usage.OwningDay;
using AlriTra.Core.Services.DTO.V2.Settings;
using AlriTra.Core.Services.DTO.V2.Usage;

namespace AlriTra.Core.Contracts.Services;

public interface IOwningDayDecisionEngine
{
    OvernightEnforcementResult FromServer(
        UsageLimitCheckResultDTO server,
        UsageLimitsDTO limits);

    OvernightEnforcementResult Merge(
        OvernightEnforcementResult primary,
        OvernightEnforcementResult secondary);
}
