using B2C.Definitions;
using B2C.Definitions.Types;
using System.Text.Json.Serialization;

namespace B2C.Helpers
{
    /// <summary>
    /// Handles errors returned from Azure AD B2C authentication and account management endpoints.
    /// Maps common authentication failures to streamlined user-facing messages.
    /// </summary>
    public class B2CErrorHandler
    {
        /// <summary>
        /// Returns a user-facing error message for a given error type.
        /// </summary>
        /// <param name="errorCode">The categorized authentication error.</param>
        /// <returns>A human-readable error message suitable for display to end users.</returns>
        private static string GetErrorMessage(ErrorType errorCode)
        {
            // An ErrorType with no entry in the dictionary falls back to the generic message
            // instead of throwing KeyNotFoundException.
            if (!ErrorMessages.B2CErrorDictionary.ContainsKey(errorCode))
            { return "An unknown error occurred. Please try again."; }
            else
            { return ErrorMessages.B2CErrorDictionary[errorCode]; }
        }

        /// <summary>
        /// Reads the whole response body and maps it to a user-facing message by ordinal,
        /// case-sensitive substring matches.
        /// </summary>
        public static async Task<string> HandleRequestMessageError(HttpResponseMessage requestMessage)
        {
            string result = await requestMessage.Content.ReadAsStringAsync();
            // A null or empty body skips matching and goes straight to the generic message.
            if (!string.IsNullOrEmpty(result))
            {
                // The first match wins, so order matters. A body containing both "already exists"
                // and "Password" reports UserAlreadyExists.
                if (result.Contains("request are invalid"))
                    return GetErrorMessage(ErrorType.LoginInvalid);
                if (result.Contains("already exists"))
                    return GetErrorMessage(ErrorType.UserAlreadyExists);
                if (result.Contains("Password"))
                    return GetErrorMessage(ErrorType.PasswordTooWeak);
                if (result.Contains("Email"))
                    return GetErrorMessage(ErrorType.InvalidEmailFormat);
                if (result.Contains("Permission"))
                    return GetErrorMessage(ErrorType.Permissions);
            }
            // This generic message is the same text as the GetErrorMessage fallback.
            return "An unknown error occurred. Please try again.";
        }

    }
    /// <summary>
    /// Shape of a Graph error body, {"error":{"code","message","details":[...]}}, bound by
    /// System.Text.Json attributes.
    /// </summary>
    public class GraphErrorResponse
    {
        [JsonPropertyName("error")]
        public GraphError Error { get; set; }
    }

    public class GraphError
    {
        [JsonPropertyName("code")]
        public string Code { get; set; }

        [JsonPropertyName("message")]
        public string Message { get; set; }

        [JsonPropertyName("details")]
        public GraphErrorDetail[] Details { get; set; }
    }
    /// <summary>
    /// One entry of the optional "details" array. Details is null when the array is absent.
    /// </summary>
    public class GraphErrorDetail
    {
        [JsonPropertyName("code")]
        public string Code { get; set; }

        [JsonPropertyName("message")]
        public string Message { get; set; }
    }
}
