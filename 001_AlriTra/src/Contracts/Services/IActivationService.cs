/*
 * Contract for activating and deactivating the app and reactivating after logout.
 */
namespace AlriTra.Contracts.Services;

public interface IActivationService
{
    Task ActivateAsync(object activationArgs);
    Task DeactivateAsync();
    Task InitializeMyInformation();
    void ReactivateAfterLogout();
}
