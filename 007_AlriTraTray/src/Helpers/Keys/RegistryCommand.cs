/*
 * Holds the Run key path and the value names for the two startup entries, plus the PowerShell
 * query that lists start-menu apps whose AppID contains the configured package name.
 */
using System;
using Configurations;

namespace AlriTra.Tray.Helpers.Keys
{
    public static class RegisitryKeys
    {
        public static readonly string RegistryLocation = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";
        public static readonly string TrayIconAppKey = "TrayIconAppWPF";
        public static readonly string AlriTraKey = "AlriTraUWP";
    }
    public static class RegistiryCommands
    {
        public static readonly string UWPScript = "Get-StartApps | Where-Object { $_.AppID -like '*" + ConfigurationManager.AlriTraApp.PackageName + "*' } | Select-Object -ExpandProperty AppID";
        /// <summary>
        /// Wraps the script in quotes after -Command so PowerShell receives it as one argument.
        /// </summary>
        public static readonly string PowerShellCommand = "-Command \"" + UWPScript + "\"";
    }
}
