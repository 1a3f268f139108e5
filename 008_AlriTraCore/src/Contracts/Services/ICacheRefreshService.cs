/*
 * Single asynchronous cache refresh with no arguments and no result value.
 */
namespace AlriTra.Core.Contracts.Services;

public interface ICacheRefreshService
{
    Task RefreshAsync();
}
