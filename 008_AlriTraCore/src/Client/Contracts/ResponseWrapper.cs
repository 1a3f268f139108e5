using System.Net.Http;

namespace AlriTra.Core.Client.Contracts;

/// <summary>
/// Pairs deserialized content with the raw HTTP response so callers can inspect status codes.
/// </summary>
public class ResponseWrapper<T>
{
    public T Content { get; set; }

    public HttpResponseMessage HttpResponseMessage { get; set; }

    /// <summary>
    /// When true, the request could not reach the backend and the app fell back to local-only behavior
    /// (for example Free plan defaults). Not a user session expiry — do not treat as sign-out.
    /// </summary>
    public bool IsLocalAuthFallback { get; init; }
}
