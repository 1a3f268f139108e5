/*
 * Defines records that hold an Application Insights connection string, and an extension that
 * registers the telemetry service and the logger as singletons. LoggerService gets the one shared
 * ApplicationInsightsService instance through its constructor.
 */
using ApplicationInsights.Core.Services;
using Microsoft.Extensions.DependencyInjection;
using System;
using ApplicationInsights.Core.Interfaces;


namespace ApplicationInsights
{
    public record ApplicationInsights
    {
        private string connectionString;
        public string ConnectionString { get => connectionString; set => connectionString = value; }
    }

    public record AppSettings
    {
        private ApplicationInsights applicationInsights;
        public ApplicationInsights ApplicationInsights { get => applicationInsights; set => applicationInsights = value; }
    }

    public static class DependencyInjection
    {
        public static IServiceCollection AddApplicationInsights(this IServiceCollection services)
        {
            // If registration throws, the exception is swallowed and the collection is returned as
            // it is, so the caller's chain continues.
            try
            {
                services.AddSingleton<IApplicationInsightsService, ApplicationInsightsService>();
                services.AddSingleton<ILoggerService, LoggerService>();

                return services;
            }
            catch (Exception)
            {
                return services;
            }
        }     
    }
}
