/*
 * Holds the base address and timeout in seconds from HttpClientSettings.
 */
namespace Configurations.Core;
public class HttpClientSettings_Contract
{
    public string BaseAddress { get; set; }
    public int TimeoutSeconds { get; set; }
}
