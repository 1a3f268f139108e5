/*
 * Contract for sending events, metrics, traces and exceptions to telemetry; IEnabled lets callers
 * check whether the implementation is active.
 */
using Microsoft.ApplicationInsights.DataContracts;


namespace ApplicationInsights.Core.Interfaces;

public interface IApplicationInsightsService
{
    bool IEnabled { get; }
    void TrackEvent(string eventName, Dictionary<string, string> properties = null);

    void TrackMetric(string metricName, double value);

    void Trace(Exception exception);

    void TrackTrace(string message, SeverityLevel severityLevel = SeverityLevel.Information);

    void Flush(); 
}
