using B2C.Contracts.DTOs;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json;

namespace B2C.Helpers
{
    /// <summary>
    /// Provides methods to build HttpRequestMessages for various HTTP operations.
    /// </summary>
    public static class RequestMessageBuilder
    {
        /// <summary>
        /// Creates an HttpRequestMessage with the specified properties.
        /// </summary>
        /// <typeparam name="TRequest">The type of the request content.</typeparam>
        /// <param name="model">Request details containing URL and optional content.</param>
        /// <param name="method">The HTTP method (GET, POST, PUT, PATCH).</param>
        /// <returns>The constructed HttpRequestMessage instance.</returns>
        public static HttpRequestMessage Create<TRequest>(RequestModel<TRequest> model, HttpMethod method) where TRequest : class
        {
            // Create the base request message
            var request = new HttpRequestMessage(method, model.Url);
            // Authorization and custom headers are applied before any content, so only
            // request-level headers can be set here. Headers.Add throws for content headers such
            // as Content-Type.
            request.AddHeaders(model.Headers, model.AuthorizationToken);
            // Serialize and add content for methods that support it
            if (model.Content != null)
            {
                // Uses System.Text.Json, so only [JsonPropertyName] attributes on the model affect
                // the field names. Newtonsoft attributes are not read here.
                var jsonContent = JsonSerializer.Serialize(model.Content);
                // Sets the body with a UTF-8 application/json content type. With null Content, no
                // body is sent whatever the method.
                request.Content = new StringContent(jsonContent, Encoding.UTF8, "application/json");
            }
            return request;
        }

        /// <summary>
        /// Creates an HttpRequestMessage with the specified properties.
        /// </summary>
        /// <param name="model">Request details containing URL </param>
        /// <param name="method">The HTTP method (GET).</param>
        /// <returns>The constructed HttpRequestMessage instance.</returns>
        ///
        public static HttpRequestMessage Create(RequestModel model, HttpMethod method)
        {
            // Body-less overload. It builds the same request as the generic one, minus any
            // content.
            var request = new HttpRequestMessage(method, model.Url);
            request.AddHeaders(model.Headers, model.AuthorizationToken);
            return request;
        }

        /// <summary>
        /// Adds headers to the HttpRequestMessage, including authorization if provided.
        /// </summary>
        private static void AddHeaders(this HttpRequestMessage request, Dictionary<string, string> headers, string authorizationToken = null)
        {
            // Add authorization header if provided
            if (!string.IsNullOrEmpty(authorizationToken))
            {
                // An empty or null token sets no Authorization header at all.
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", authorizationToken);
            }
            // Add custom headers if provided
            foreach (var header in headers)
            {
                // A null headers dictionary throws here, so callers pass an empty one when there
                // are none.
                request.Headers.Add(header.Key, header.Value);
            }
        }
    }
}
