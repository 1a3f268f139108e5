using System;
using System.Net;

using AlriTra.Core.Client.Helpers;
using AlriTra.Core.Services.DTO.V2.Subscription;

namespace AlriTra.Core.Exceptions;

public class RequestException : Exception
{
    public HttpStatusCode? HttpStatusCode { get; }

    public string ErrorCode { get; }

    public string FeatureKey { get; }

    public int? Limit { get; }

    public int? CurrentValue { get; }

    /// <summary>
    /// True when the backend rejected the action with a paid-plan entitlement error
    /// (<c>entitlement_conflict</c> or <c>entitlement_missing</c>). Refresh the user's
    /// entitlements at the call site and surface the upgrade prompt; non-entitlement
    /// failures should not trigger a plan refresh.
    /// </summary>
    public bool IsEntitlementError =>
        string.Equals(ErrorCode, "entitlement_conflict", StringComparison.OrdinalIgnoreCase) ||
        string.Equals(ErrorCode, "entitlement_missing", StringComparison.OrdinalIgnoreCase);

    public RequestException(string message) : base(message) { }

    public RequestException(string message, HttpStatusCode httpStatusCode) : base(message)
    {
        HttpStatusCode = httpStatusCode;
    }

    public RequestException(string message, Exception innerException) : base(message, innerException) { }

    public RequestException(
        string message,
        HttpStatusCode httpStatusCode,
        string errorCode,
        string featureKey,
        int? limit,
        int? currentValue)
        : base(message)
    {
        HttpStatusCode = httpStatusCode;
        ErrorCode = errorCode;
        FeatureKey = featureKey;
        Limit = limit;
        CurrentValue = currentValue;
    }

    /// <summary>
    /// Builds a <see cref="RequestException"/> from a non-success API response, attempting to
    /// enrich it with the structured <see cref="EntitlementErrorResponse"/> payload when the body
    /// matches that shape. Falls through to a plain status-coded exception if the body is not
    /// parseable — keeps the safety net for textual / non-JSON error pages.
    /// </summary>
    public static RequestException FromApiError(int statusCode, string reasonPhrase, string body)
    {
        // The raw body is always part of the message, including when it parses as JSON.
        var message = $"HTTP {statusCode} ({reasonPhrase ?? string.Empty}): {body}";

        EntitlementErrorResponse parsed = null;
        if (!string.IsNullOrWhiteSpace(body))
        {
            try
            {
                // Any parse failure leaves parsed as null; a body that parses but has no Error
                // field also falls back to the plain form.
                parsed = JsonHandler.Deserialize<EntitlementErrorResponse>(body);
            }
            catch
            {
                // Body isn't the structured shape; ignore and fall through to a generic exception.
            }
        }

        // Only a payload with a non-blank Error fills the entitlement fields; otherwise ErrorCode
        // stays null and IsEntitlementError is false.
        if (parsed is not null && !string.IsNullOrWhiteSpace(parsed.Error))
        {
            return new RequestException(
                message,
                (HttpStatusCode)statusCode,
                parsed.Error,
                parsed.FeatureKey,
                parsed.Limit,
                parsed.CurrentValue);
        }

        // The cast does not check the status, so a code outside the enum is kept as its raw
        // number.
        return new RequestException(message, (HttpStatusCode)statusCode);
    }
}
