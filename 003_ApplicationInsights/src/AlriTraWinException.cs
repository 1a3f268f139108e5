/*
 * Wraps an exception for telemetry, putting a fixed label in front of its message and keeping the
 * given inner exception.
 */
using ApplicationInsights.Core;

namespace ApplicationInsights
{
    internal class AlriTraWinException : Exception
    {
        const string _prefix = "AlriTra - Windows Application";
        public AlriTraWinException(string message, Exception innerException) : base($"{_prefix} - {message}", innerException) { }
    }
}
