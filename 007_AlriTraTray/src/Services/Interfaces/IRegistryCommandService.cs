/*
 * Contract for handing out the startup PowerShell script and command.
 */
namespace AlriTra.Tray.Services.Interfaces
{
    public interface IRegistryCommandService
    {
        string GetUWPScript();
        string GetPowerShellCommand();
    }
}
