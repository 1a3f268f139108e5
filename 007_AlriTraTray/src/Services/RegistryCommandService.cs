/*
 * Returns the static PowerShell script and its -Command wrapper through an injectable interface,
 * with no state of its own.
 */
using AlriTra.Tray.Helpers.Keys;
using AlriTra.Tray.Services.Interfaces;

namespace AlriTra.Tray.Services
{
    public class RegistryCommandService : IRegistryCommandService
    {
        public string GetUWPScript()
        {
            return RegistiryCommands.UWPScript;
        }

        public string GetPowerShellCommand()
        {
            return RegistiryCommands.PowerShellCommand;
        }
    }
}
