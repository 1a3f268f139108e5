/*
 * Plain exception type that LoggerExtension uses for prefixed copies of exceptions.
 */
namespace ApplicationInsights.Core;

public class WinUIException : Exception
{
    public WinUIException(string message, Exception innerException) : base(message, innerException) { }
}
