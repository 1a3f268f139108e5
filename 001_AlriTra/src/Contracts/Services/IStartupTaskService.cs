/*
 * Async contract to query, enable and disable launching at startup.
 */
namespace AlriTra.Contracts.Services;

public interface IStartupTaskService
{
    Task<bool> IsStartupEnabledAsync();
    Task<bool> EnableStartupAsync();
    Task DisableStartupAsync();
}
