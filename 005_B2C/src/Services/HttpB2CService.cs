/*
 * Sends B2C HTTP requests through one HttpClient whose base address and timeout come from
 * configuration. The typed verb methods build an HttpRequestMessage with RequestMessageBuilder and
 * route it through SendInternalAsync. That method reads the body as text, deserializes JSON into
 * the response type when there is a body, and returns the status flag, content and raw response
 * together. The form-post overload skips the builder and posts directly. Exceptions raised while
 * sending or deserializing are turned into B2CRequestException naming the HTTP method.
 */
using B2C.Contracts.DTOs;
using B2C.Contracts.Http;
using B2C.Contracts.Services;
using Configurations;
using B2C.Helpers;
using B2C.Exceptions;
using System.Text.Json;
using System.Net.Http.Headers;

namespace B2C.Services;

public class HttpB2CService : IHttpB2CService
{
    readonly HttpClient _httpClient;

    public HttpB2CService(
    IHttpClientFactory clientFactory)
    {
        _httpClient = clientFactory.CreateClient();
        // Instance and Endpoint are joined as plain strings, and relative request URLs resolve
        // against the result.
        _httpClient.BaseAddress = new Uri(ConfigurationManager.B2C.Instance + ConfigurationManager.B2C.Endpoint);
        // The configured value is in seconds; a request that runs past it throws and is then
        // wrapped in B2CRequestException.
        _httpClient.Timeout = TimeSpan.FromSeconds(ConfigurationManager.B2C.Timeout);
    }

    public async Task<Response<TResponse>> GetAsync<TResponse>(RequestModel model)
    {
        var requestMessage =
            RequestMessageBuilder.Create(model, HttpMethod.Get);

        return await SendAsync<HttpRequestMessage, TResponse>(requestMessage);
    }

    public async Task<Response<TResponse>> PostAsync<TRequest, TResponse>(RequestModel<TRequest> model)
        where TRequest : class
    {
        var requestMessage =
            RequestMessageBuilder.Create(model, HttpMethod.Post);

        return await SendAsync<HttpRequestMessage, TResponse>(requestMessage);
    }

    public async Task<Response<TResponse>> PutAsync<TRequest, TResponse>(RequestModel<TRequest> model)
        where TRequest : class
    {
        var requestMessage =
            RequestMessageBuilder.Create(model, HttpMethod.Put);

        return await SendAsync<HttpRequestMessage, TResponse>(requestMessage);
    }

    public async Task<Response<TResponse>> PatchAsync<TRequest, TResponse>(RequestModel<TRequest> model)
        where TRequest : class
    {
        var requestMessage =
            RequestMessageBuilder.Create(model, HttpMethod.Patch);

        return await SendAsync<HttpRequestMessage, TResponse>(requestMessage);
    }

    /// <summary>
    /// This overload deserializes the body whatever the status, so a reply body that is empty or
    /// not JSON makes it throw B2CRequestException instead of returning the failure.
    /// </summary>
    public async Task<Response<TResponse>> PostAsync<TResponse>(string url, FormUrlEncodedContent formUrlEncodedContent)
        where TResponse : class
    {
        try
        {
            var response =
                await _httpClient.PostAsync(url, formUrlEncodedContent);

            var responseContent = await response.Content.ReadAsStringAsync();

            return new Response<TResponse>
            {
                IsSuccessStatusCode = response.IsSuccessStatusCode,
                Content = JsonSerializer.Deserialize<TResponse>(responseContent),
                ResponseMessage = response
            };
        }
        catch
        {
            throw new B2CRequestException(HttpMethod.Post);
        }
    }

    /// <summary>
    /// The delete is sent with bool as the response type, but only the status flag, error message
    /// and raw response are copied; any parsed body is dropped.
    /// </summary>
    public async Task<Response> DeleteAsync<TResponse>(RequestModel<TResponse> model)
        where TResponse : class
    {
        var requestMessage =
            RequestMessageBuilder.Create(model, HttpMethod.Delete);

        var response =
            await SendAsync<HttpRequestMessage, bool>(requestMessage);

        return new Response
        {
            ErrorMessage = response.ErrorMessage,
            IsSuccessStatusCode = response.IsSuccessStatusCode,
            ResponseMessage = response.ResponseMessage
        };
    }

    private async Task<Response<TResponse>> SendAsync<TRequest, TResponse>(HttpRequestMessage requestMessage)
    {
        return 
            await SendInternalAsync<TRequest ,TResponse>(requestMessage);
    }

    private async Task<Response<TResponse>> SendInternalAsync<TRequest, TResponse>(HttpRequestMessage requestMessage)
    {
        try
        {
            var response =
                await _httpClient.SendAsync(requestMessage);

            if (response != null)
            {
                var responseContent = await response?.Content.ReadAsStringAsync();

                // An empty body leaves Content at its default, because deserializing an empty
                // string would throw.
                if (string.IsNullOrEmpty(responseContent))
                {
                    return new Response<TResponse>
                    {
                        IsSuccessStatusCode = response.IsSuccessStatusCode,
                        ResponseMessage = response
                    };
                }

                return new Response<TResponse>
                {
                    IsSuccessStatusCode = response.IsSuccessStatusCode,
                    Content = JsonSerializer.Deserialize<TResponse>(responseContent!),
                    ResponseMessage = response
                };
            }

            // This branch is taken when the client hands back no response; it returns ErrorMessage
            // "Response is null" and a false status.
            return new Response<TResponse>
            {
                ErrorMessage = "Response is null",
                IsSuccessStatusCode = false,
                ResponseMessage = response
            };
        }
        catch
        {
            // The method of the failed request is kept in the exception, so callers can tell which
            // verb failed.
            throw new B2CRequestException(requestMessage.Method);
        }
    }
}
