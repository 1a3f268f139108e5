using ApplicationInsights.Core.Interfaces;
using ApplicationInsights.Core.Services;
using Microsoft.ApplicationInsights.DataContracts;
using Xunit;

namespace AlriTra.Tests.Libraries;

public class LoggerTests
{
    /// <summary>
    /// Records each telemetry call as a string so a test can assert the exact order. IEnabled is
    /// fixed when the instance is made.
    /// </summary>
    private sealed class RecordingTelemetry(bool enabled) : IApplicationInsightsService
    {
        public List<string> Calls { get; } = new();
        public bool IEnabled => enabled;
        public void TrackEvent(string eventName, Dictionary<string, string> properties = null) => Calls.Add("event " + eventName);
        public void TrackMetric(string metricName, double value) => Calls.Add($"metric {metricName}={value}");
        public void Trace(Exception exception) => Calls.Add($"exception {exception.GetType().Name} {exception.Message}");
        public void TrackTrace(string message, SeverityLevel severityLevel = SeverityLevel.Information) => Calls.Add($"trace {severityLevel} {message}");
        public void Flush() => Calls.Add("flush");
    }

    [Fact]
    public void EnabledLoggerFormatsPlaceholdersAndPrefixesEveryItem()
    {
        var telemetry = new RecordingTelemetry(true);
        var logger = new LoggerService(telemetry);

        logger.LogInformation("User {UserId} opened {Page}", 7, "Overview");
        // An unmatched placeholder passes through as text. The blank message and the empty metric
        // name produce no call at all.
        logger.LogInformation("Bad {Format}");
        logger.LogInformation("   ");
        logger.LogEvent("SignedIn");
        logger.LogMetric("", 1);
        // One exception yields two calls: an exception wrapped in WinUIException and a Critical
        // trace.
        logger.LogException(new InvalidOperationException("boom"));

        Assert.Equal(new[]
        {
            "trace Information GL_WINUI_APPLICATION: User 7 opened Overview",
            "trace Information GL_WINUI_APPLICATION: Bad {Format}",
            "event GL_WINUI_APPLICATION: SignedIn",
            "exception WinUIException GL_WINUI_APPLICATION: boom",
            "trace Critical GL_WINUI_APPLICATION: boom",
        }, telemetry.Calls);
    }

    [Fact]
    public void FormatMismatchFallsBackToMessageAndArguments()
    {
        var telemetry = new RecordingTelemetry(true);

        // Two placeholders but only one argument, so formatting fails and the template and
        // argument are joined with a space.
        new LoggerService(telemetry).LogInformation("{A} {B}", 1);

        Assert.Equal("trace Information GL_WINUI_APPLICATION: {A} {B} 1", Assert.Single(telemetry.Calls));
    }

    [Fact]
    public void DisabledTelemetrySendsNothingButStillReportsNullException()
    {
        var telemetry = new RecordingTelemetry(false);
        var logger = new LoggerService(telemetry);

        logger.LogInformation("hello {Name}", "x");
        logger.LogEvent("e");
        logger.LogException(new Exception("x"));
        // Telemetry is disabled, yet the null exception still reaches it as an
        // ArgumentNullException.
        logger.LogException(null);

        Assert.Equal("exception ArgumentNullException Exception cannot be null. (Parameter 'e')", Assert.Single(telemetry.Calls));
    }

    [Fact]
    public void TelemetryServiceStaysSilentWithoutMarkedConnectionString()
    {
        // The test configuration has no marked connection string, so the service starts disabled
        // and tracking calls must not throw.
        using var service = new ApplicationInsightsService();

        Assert.False(service.IEnabled);
        service.TrackEvent("ignored");
        service.Trace(new Exception("ignored"));
    }
}
