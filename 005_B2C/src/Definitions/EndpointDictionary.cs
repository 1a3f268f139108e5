using B2C.Definitions.Types;

namespace B2C.Definitions
{
    /// <summary>
    /// Holds URL templates keyed by AzUrl. The {n} placeholders are filled positionally by
    /// EndpointFormatter.GetEndpoint.
    /// </summary>
    public record EndpointDictionary
    {
        /// <summary>
        /// Defines the root URL endpoints for all Azure AD service interactions.
        /// 
        /// This centralized configuration provides standardized endpoints for:
        /// <list type="bullet">
        ///   <item>Microsoft Graph API (base B2C:GraphInstance, e.g. https://graph.microsoft.com/)</item>
        ///   <item>Azure AD authentication (base B2C:AzureAdInstance, e.g. https://login.microsoftonline.com/)</item>
        /// </list>
        /// 
        /// Usage of these endpoints should always be combined with the appropriate 
        /// API paths or operations to form complete request URLs. For example:
        /// <code>
        /// string tokenEndpoint = AzUrl[ClientCredentials];
        /// string userDetailsEndpoint = AzUrl[Graph] + "/users/{user-id}";
        /// </code>
        /// 
        /// Note: These endpoints serve as foundational URLs. The complete request URLs 
        /// should include additional path segments, query parameters, and authentication 
        /// tokens as required by the specific API operation being performed.
        /// </summary>
        public static Dictionary<AzUrl, string> Dictionary = new Dictionary<AzUrl, string>
        {
            // Graph API endpoints
            { AzUrl.Graph, "{0}{1}" },
            { AzUrl.GraphDefault, "{0}.default" },
            { AzUrl.GraphUser, "{0}v1.0/users/{1}" },
            { AzUrl.GraphParams, "{0}v1.0/users?$filter={1}" },
            // Azure AD authentication endpoints
            { AzUrl.ClientCredentials, "{0}{1}/oauth2/v2.0/token" },
            { AzUrl.Authenticate, "{0}/{1}/oauth2/v2.0/token" },
            { AzUrl.Scope, "https://{0}/{1}/{2}" },
            // Password reset endpoint
            { AzUrl.PasswordReset, "{0}/{1}/oauth2/v2.0/authorize" }
        }; 
    }
}
