/*
 * BaseRequestModel carries a token, URL and header map, all set non-null by its constructor; the
 * generic subtype adds a typed body.
 */
namespace B2C.Contracts.DTOs;

public record BaseRequestModel
{
    public string AuthorizationToken { get; set; }
    public string Url { get; set; }
    public Dictionary<string, string> Headers { get; set; }

    public BaseRequestModel()
    {
        AuthorizationToken = string.Empty;
        Url = string.Empty;
        Headers = new Dictionary<string, string>();
    }
}

public record RequestModel<TRequest> : BaseRequestModel
{
    /// <summary>
    /// The null-forgiving default leaves Content unset until a caller assigns it.
    /// </summary>
    public TRequest Content { get; set; } = default!;
}

public record RequestModel : BaseRequestModel
{
}
