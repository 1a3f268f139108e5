/*
 * Contract for generic HTTP verbs that take a RequestModel and return a Response typed by
 * TResponse.
 */
using B2C.Contracts.DTOs;
using B2C.Contracts.Http;
using System.Net.Http;
using System.Threading.Tasks;

namespace B2C.Contracts.Services;

public interface IHttpB2CService
{
    Task<Response<TResponse>> GetAsync<TResponse>(RequestModel model);
    Task<Response<TResponse>> PostAsync<TRequest, TResponse>(RequestModel<TRequest> model) where TRequest : class;
    /// <summary>
    /// This overload posts form-encoded content to a raw URL instead of a RequestModel.
    /// </summary>
    Task<Response<TResponse>> PostAsync<TResponse>(string url, FormUrlEncodedContent formUrlEncodedContent) where TResponse : class;
    Task<Response<TResponse>> PutAsync<TRequest, TResponse>(RequestModel<TRequest> model) where TRequest : class;
    Task<Response<TResponse>> PatchAsync<TRequest, TResponse>(RequestModel<TRequest> model) where TRequest : class;
    /// <summary>
    /// Delete returns the non-generic Response, with no typed payload.
    /// </summary>
    Task<Response> DeleteAsync<TRequest>(RequestModel<TRequest> model) where TRequest : class;
}
