/*
 * Wraps one TelemetryClient that is built in the constructor from the configured connection
 * string. IEnabled is false when that string is empty, lacks the Hint text, or client setup
 * throws. In those cases the client field stays null, and every tracking method checks IEnabled
 * first, so none of them touches it. Exceptions are rebuilt as AlriTraWinException before they are
 * sent, and Dispose only flushes.
 */
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;
using Configurations;
using ApplicationInsights.Core.Interfaces;

namespace ApplicationInsights.Core.Services;

public class ApplicationInsightsService : IApplicationInsightsService, IDisposable
{
    public static string Hint => "YOUR_CONNECTION_STRING_MARKER";

    private readonly TelemetryClient _telemetryClient;

    public bool IEnabled { get; private set; }

    public ApplicationInsightsService()
    {
        try
        {          
            var connectionString = ConfigurationManager.ApplicationInsights.ConnectionString;


            if (string.IsNullOrEmpty(connectionString) || !connectionString.Contains(Hint))
            {
                this.IEnabled = false;
                return;
            }

            var telemetryConfiguration = TelemetryConfiguration.CreateDefault();
            telemetryConfiguration.ConnectionString = connectionString;

            _telemetryClient = new TelemetryClient(telemetryConfiguration);

            this.IEnabled = true;
        }
        catch (Exception)
        {
            this.IEnabled = false;
        }
    }

    public void TrackEvent(string eventName, Dictionary<string, string>? properties = null)
    {
        if (IEnabled)
        {
            _telemetryClient.TrackEvent(eventName, properties);
        }
    }

    public void TrackMetric(string metricName, double value)
    {      
        if (IEnabled)
        {         
            // GetMetric aggregates values locally per metric name, so each call adds to an
            // aggregate instead of sending a separate item.
            _telemetryClient.GetMetric(metricName).TrackValue(value);
        }
    }

    public void TrackTrace(string message, SeverityLevel severityLevel = SeverityLevel.Information)
    {
        if (IEnabled)
        {
            _telemetryClient.TrackTrace(message, severityLevel);
        }
    }

    public void Flush()
    {
        if (IEnabled)
        {
            _telemetryClient.Flush();

            // Blocks the calling thread for 500 ms after flushing, which gives the channel time to
            // transmit before shutdown.
            Task.Delay(500).Wait();
        }
    }

    public void Trace(Exception e)
    {
         if (IEnabled)
         {
             this.TrackException(e);
         }
    }

    private void TrackException(Exception e)
    {
         if (IEnabled)
         {
             // A new exception is sent that keeps only the message and inner exception, so the
             // trace of e's own stack is not included.
             _telemetryClient.TrackException(new AlriTraWinException(e.Message, e.InnerException));
         }
    }

    public void Dispose()
    {
        this.Flush();
    }
}
