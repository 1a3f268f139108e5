/*
 * Contract for the logger that application code uses. LogAndReturnException returns its argument,
 * so a caller can log and throw in one expression.
 */
namespace ApplicationInsights.Core.Interfaces;

using System;
using System.Collections.Generic;

public interface ILoggerService
{
    void LogInformation(string message, params object[] args);

    void LogException(Exception e);

    Exception LogAndReturnException(Exception e);

    void LogEvent(string eventName, Dictionary<string, string>? properties = null);

    void LogMetric(string metricName, double value);

    void Dispose();
}
