using AlriTra.Core.Services.DTO.V2.Subscription;

namespace AlriTra.Core.Contracts.Services;

public interface ISubscriptionStatusService
{
    /// <summary>
    /// Returns subscription details for the given family.
    /// Result is cached per family for ~60 seconds to avoid hammering the
    /// backend on every settings save or view activation.
    /// Returns null if the family has no subscription, if there's no
    /// authenticated user, or on any error.
    ///
    /// familyId resolution (must happen before cache check):
    ///   1. Explicit familyId if non-null and non-empty
    ///   2. CurrentUserService.GetFamilyId() as fallback
    ///   3. If still null/empty, API call is made without the query param
    ///      and cached under familyContextKey="NO_FAMILY"
    /// </summary>
    Task<SubscriptionStatusDto?> GetSubscriptionStatusAsync(string? familyId);

    /// <summary>
    /// Clears the cached response for ALL families. The next call
    /// to GetSubscriptionStatusAsync will make a fresh API call for
    /// that family. Use after a purchase or plan change is confirmed.
    /// </summary>
    void InvalidateCache();
}
