/*
 * Holds the Application Insights connection string, bound once by ConfigurationManager.
 */
namespace Configurations.ApplicationInsights;

public class ApplicationInsights_Contract
{
    public string ConnectionString { get; set; }
}
