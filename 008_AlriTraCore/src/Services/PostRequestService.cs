using AlriTra.Core.Client.Contracts;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Exceptions;

namespace AlriTra.Core.Services;

/// <summary>
/// Unwraps a response: a success status returns its Content (which may be null or default), and
/// any other status throws a RequestException built from the status and the response body, e.g.
/// "HTTP 404 (Not Found): ...". Exceptions thrown by the request itself, such as
/// OfflineRequestQueuedException, pass through unchanged.
/// </summary>
public class PostRequestService : IPostRequestService
{
    public async Task<T> ProcessAsync<T>(Func<Task<ResponseWrapper<T>>> request)
    {
        ArgumentNullException.ThrowIfNull(request);

        var response = await request();
        var message = response.HttpResponseMessage;
        if (message.IsSuccessStatusCode)
        {
            return response.Content;
        }

        var body = await message.Content.ReadAsStringAsync();
        throw RequestException.FromApiError((int)message.StatusCode, message.ReasonPhrase, body);
    }
}
