using B2C.Definitions;
using B2C.Definitions.Types;
using B2C.Exceptions;

namespace B2C.Helpers
{
    /// <summary>
    /// Turns an AzUrl key into a full URL by filling the {n} placeholders of its template in
    /// EndpointDictionary.
    /// </summary>
    public class EndpointFormatter
    {
        /// <summary>
        /// Formats the endpoint URL with the provided arguments using <see cref="string.Format"/>.
        /// </summary>
        /// <param name="endpoint">The endpoint whose URL format string (e.g., "https://example.com/{0}/{1}") is looked up</param>
        /// <param name="values">Values to replace the placeholders</param>
        /// <returns>The formatted endpoint URL string</returns>
        public static string GetEndpoint(AzUrl endpoint, params string[] values)
        {
            // A key with no template gives null here, and string.Format then throws
            // ArgumentNullException. Extra values are ignored, and too few throw FormatException.
            var uri = EndpointDictionary.Dictionary.GetValueOrDefault(endpoint);
            return string.Format(uri, values);
        }
    }
}
