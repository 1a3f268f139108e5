/*
 * Adds a fixed application prefix to log text and to exceptions before they reach telemetry.
 */
using ApplicationInsights.Core;

namespace ApplicationInsights.Core.Extensions;

public static class LoggerExtension
{
    const string _prefix = "GL_WINUI_APPLICATION";
    internal static string WithPrefix(this string message)
    {
       return $"{_prefix}: {message}";
    }

    /// <summary>
    /// Only the inner exception is carried over; the new exception loses e's type and stack trace.
    /// </summary>
    internal static Exception WithPrefix(this Exception e) 
    {
        return new WinUIException($"{_prefix}: {e.Message}", e.InnerException);
    }
}
