namespace B2C.Contracts.Http;

/// <summary>
/// Standard response record for HTTP operations with typed content deserialization.
/// </summary>
public record Response<TResponse>
{
    /// <summary>
    /// Carries the message produced by the caller. Nothing here ties it to IsSuccessStatusCode.
    /// </summary>
    public string ErrorMessage { get; set; }
    public bool IsSuccessStatusCode { get; set; }
    public TResponse Content { get; set; }
    /// <summary>
    /// Keeps the raw HttpResponseMessage so callers can inspect status and headers after
    /// deserialization.
    /// </summary>
    public HttpResponseMessage ResponseMessage { get; set; }
}

/// <summary>
/// Standard response record for fire and forget scenarios.
/// </summary>
public record Response
{
    /// <summary>
    /// Same as Response&lt;TResponse&gt; but without typed content, for calls whose body is not
    /// read.
    /// </summary>
    public string ErrorMessage { get; set; }
    public bool IsSuccessStatusCode { get; set; }
    public HttpResponseMessage ResponseMessage { get; set; }
}
