/*
 * Contract for a synchronous yes-or-no check of internet availability.
 */
namespace AlriTra.Core.Contracts.Services;

public interface INetworkInformationService
{
    bool IsInternetAvailable();
}
