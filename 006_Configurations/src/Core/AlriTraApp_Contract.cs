namespace Configurations.Core;
/// <summary>
/// Bound from the "AlriTraApp" section; PackageName stays null if absent.
/// </summary>
public class AlriTraApp_Contract
{
    public string PackageName { get; set; }
}
