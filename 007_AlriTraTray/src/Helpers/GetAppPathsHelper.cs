/*
 * Finds launch paths. For the packaged app it runs a hidden PowerShell query and reads its output
 * as the AppID; otherwise it returns this assembly's file location.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using AlriTra.Tray.Helpers.Keys;

namespace AlriTra.Tray.Helpers
{
    public static class GetAppPathsHelper
    {
        public static string GetUWPAppPath()
        {
            ProcessStartInfo psi = new ProcessStartInfo("powershell", RegistiryCommands.PowerShellCommand)
            {
                RedirectStandardOutput = true,
                UseShellExecute = false,
                CreateNoWindow = true
            };

            using (Process process = Process.Start(psi))
            {
                // Waits for PowerShell to finish, then returns the trimmed output, or null when it
                // printed nothing.
                process?.WaitForExit();
                string result = process?.StandardOutput.ReadToEnd();
                return !string.IsNullOrEmpty(result) ? result.Trim() : null;
            }
        }
        public static string GetWFPAppPath()
        {
            return Assembly.GetExecutingAssembly().Location;
        }
    }
}
