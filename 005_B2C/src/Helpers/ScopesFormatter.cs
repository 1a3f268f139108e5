using System.Text;
using B2C.Definitions;

namespace B2C.Helpers
{
    /// <summary>
    /// Provides functionality for managing authentication scopes in the B2C authentication flow.
    /// This class handles the formatting and combination of different scope types used in OAuth 2.0 requests.
    /// </summary>
    /// <remarks>
    /// <para>
    /// Scopes define the permissions and access levels that the application requests from the user.
    /// This class combines standard OpenID Connect scopes with custom application-specific scopes.
    /// </para>
    /// <para>
    /// Standard scopes include:
    /// - openid: Enables OpenID Connect authentication
    /// - offline_access: Allows the application to access the user's data when they're not actively using the application
    /// </para>
    /// </remarks>
    public class ScopesFormatter
    {
        /// <summary>
        /// Combines all scopes into a single space-separated string according to OAuth 2.0 specification.
        /// </summary>
        /// <returns>
        /// A string containing all scopes separated by spaces, with each scope including its rights if specified.
        /// Format: [scope1].[right1] [scope2].[right2] [scope3]
        /// </returns>
        /// <remarks>
        /// The method:
        /// 1. Iterates through the scope dictionary
        /// 2. Appends each scope with its associated rights (if any)
        /// 3. Returns a trimmed string of all combined scopes
        /// </remarks>
        public static string GetScope()
        {
            // StringBuilder provides efficient string concatenation
            var sb = new StringBuilder();
            // Each entry becomes one space-terminated token. For example, Parent→ReadWrite,
            // openid→null and offline_access→null give "Parent.ReadWrite openid offline_access".
            foreach (var scope in Scopes.Dictionary)
            {
                // Add rights to scope if they exist (e.g., "User.Read")
                if (scope.Value != null)
                {
                    // The scope and right are joined with a dot, so a right is only appended when
                    // the value is non-null.
                    sb.Append($"{scope.Key}.{scope.Value} ");
                }
                else
                {
                    sb.Append($"{scope.Key} ");
                }
            }
            // Removes the trailing space left by the last token. An empty dictionary yields an
            // empty string.
            return sb.ToString().TrimEnd();
        }
    }
}
