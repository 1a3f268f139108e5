/*
 * Environment stays empty if unset, and EnableAutostart defaults to false.
 */
namespace Configurations.Core;
public class StartupSettings_Contract
{
    public string Environment { get; set; } = string.Empty;
    public bool EnableAutostart { get; set; }
}
