/*
 * Contract that runs a deferred request returning a ResponseWrapper and yields its unwrapped T.
 */
using AlriTra.Core.Client.Contracts;

namespace AlriTra.Core.Contracts.Services;

public interface IPostRequestService
{
    Task<T> ProcessAsync<T>(Func<Task<ResponseWrapper<T>>> request);
}
