using AlriTra.Core.Services.DTO.V2.Subscription;

namespace AlriTra.Core.Contracts.Services;

/// <summary>
/// Subscription feature flags for a family.
/// </summary>
public interface IFamilyFeaturesService
{
    /// Returns the full features response for the given family.
    Task<FamilyFeaturesResponse> GetFamilyFeaturesAsync(string familyId);

    /// Convenience shorthand for call sites that only need the premium flag.
    Task<bool> GetTimeBankEnabledAsync(string familyId);

    /// Convenience shorthand for call sites that only need the premium flag.
    Task<bool> GetChoreRewardsEnabledAsync(string familyId);

    /// Convenience shorthand for call sites that need to know whether the
    /// allowed-hours-windows-per-day limit applies or the bypass is active.
    Task<int> GetAllowedHoursWindowsPerDayMaxAsync(string familyId);
}
