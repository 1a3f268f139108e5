/*
 * Holds the two process entries bound from the FullTrustProcesses section.
 */
namespace Configurations.Core;
public class FullTrustProcesses_Contract
{
    public string Tray { get; set; }
    public string AlriTra { get; set; }
}
