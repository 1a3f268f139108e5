/*
 * Contract for holding one SupervisionState, with activate and deactivate switches and an IsActive
 * flag.
 */
using AlriTra.Core.Models.Enforcement;

namespace AlriTra.Core.Contracts.Services;

public interface ISupervisionStateStore
{
    bool IsActive { get; }
    SupervisionState GetState();
    void Activate(SupervisionState state);
    void Deactivate();
}
