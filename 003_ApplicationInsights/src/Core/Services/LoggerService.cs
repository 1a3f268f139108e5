/*
 * Sits between application code and IApplicationInsightsService. It drops blank input, prefixes
 * names and messages, and forwards only while the service reports IEnabled. Information messages
 * pass through FormatMessage, which turns named placeholders into positional ones before
 * formatting. Exceptions are sent twice: once as an exception and once as a Critical trace of
 * their message.
 */
using ApplicationInsights.Core.Extensions;
using Microsoft.ApplicationInsights.DataContracts;
using System.Text.RegularExpressions;
using ApplicationInsights.Core.Interfaces;

namespace ApplicationInsights.Core.Services;

public class LoggerService : ILoggerService
{
    private readonly IApplicationInsightsService _applicationInsightsService;

    /// <summary>
    /// Matches a brace pair with at least one non-brace character inside, such as {User} or {0}; an
    /// empty {} is not matched.
    /// </summary>
    private static readonly Regex StructuredLogPlaceholderRegex = new Regex(@"\{[^{}]+\}", RegexOptions.Compiled);

    public LoggerService(IApplicationInsightsService applicationInsightsService)
    {
        _applicationInsightsService = applicationInsightsService;
    }

    public void LogInformation(string message, params object[] args)
    {
        // Blank messages stop here, so no formatting or trace happens.
        if (string.IsNullOrWhiteSpace(message))
        {
            return;
        }

        var formattedMessage = FormatMessage(message, args);

        this.LogTrace(formattedMessage);
    }

    public void LogException(Exception e)
    {
        if (e == null)
        {
            // A null argument is reported as an ArgumentNullException; IEnabled is not checked
            // here, but the service's Trace checks it itself.
            this._applicationInsightsService.Trace(new ArgumentNullException(nameof(e), "Exception cannot be null."));
            return;
        }

        if (_applicationInsightsService.IEnabled)
        {
            // For the message "boom", the sent exception reads "AlriTra - Windows Application -
            // GL_WINUI_APPLICATION: boom", because Trace wraps the prefixed copy again.
            _applicationInsightsService.Trace(e.WithPrefix());
            this.LogTrace(e.Message, SeverityLevel.Critical);
        }
    }

    public Exception LogAndReturnException(Exception e)
    {
        if (e == null)
        {
            this._applicationInsightsService.Trace(new ArgumentNullException(nameof(e), "Exception cannot be null."));
            return e;
        }

        if (_applicationInsightsService.IEnabled)
        {
            _applicationInsightsService.Trace(e.WithPrefix());
            this.LogTrace(e.Message, SeverityLevel.Critical);
        }


        return e;
    }

    public void LogEvent(string eventName, Dictionary<string, string>? properties = null)
    {
        if (this._applicationInsightsService.IEnabled)
        {
            this._applicationInsightsService.TrackEvent(eventName.WithPrefix(), properties);
        }
    }

    public void LogMetric(string metricName, double value)
    {
        if (string.IsNullOrWhiteSpace(metricName))
        {
            return;
        }
        
        if (_applicationInsightsService.IEnabled)
        {
            _applicationInsightsService.TrackMetric(metricName.WithPrefix(), value);
        }
    }

    public void Dispose()
    {
        this._applicationInsightsService.Flush();
    }

    private void LogTrace(string message, SeverityLevel severityLevel = SeverityLevel.Information)
    {
        if (string.IsNullOrWhiteSpace(message))
        {
            return;
        }

        if (_applicationInsightsService.IEnabled)
        {
            this._applicationInsightsService.TrackTrace(message.WithPrefix(), severityLevel);
        }
    }

    private static string FormatMessage(string message, object[] args)
    {
        // Without args the message is returned untouched, so literal braces never reach
        // string.Format.
        if (args == null || args.Length == 0)
        {
            return message;
        }

        try
        {
            var placeholderIndex = 0;
            // Each placeholder is replaced in order by a running index, so "User {Name} has
            // {Count}" becomes "User {0} has {1}". Names are ignored and args bind by position.
            var normalizedMessage = StructuredLogPlaceholderRegex.Replace(
                message,
                _ => $"{{{placeholderIndex++}}}");

            return string.Format(normalizedMessage, args);
        }
        catch (FormatException)
        {
            var fallbackMessage = message + " " + string.Join(", ", args);
            return fallbackMessage.TrimEnd();
        }
    }
}
