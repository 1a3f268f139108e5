/*
 * Holds the session values, including a password, bound once from the SessionSettings section.
 */
namespace Configurations.Core;
public class SessionSettings_Contract
{
    public string Password { get; set; }
    public string PackageName { get; set; }
    public string FileName { get; set; }
    public string TargetFolder { get; set; }
    public string BaseDirectory { get; set; }
}
