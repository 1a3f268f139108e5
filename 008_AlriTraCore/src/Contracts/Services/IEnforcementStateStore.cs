/*
 * Contract for holding one EnforcementState, with activate and deactivate switches and an IsActive
 * flag.
 */
using AlriTra.Core.Models.Enforcement;

namespace AlriTra.Core.Contracts.Services;

public interface IEnforcementStateStore
{
    bool IsActive { get; }
    EnforcementState GetState();
    void Activate(EnforcementState state);
    void Deactivate();
}
