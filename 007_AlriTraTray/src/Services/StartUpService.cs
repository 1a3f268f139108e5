/*
 * Keeps one tray instance alive, relaunches the main AlriTra executable whenever it stops running,
 * and adds or removes the current user's Run entries for the tray and the packaged app.
 * Construction does two things in order: it exits the process if a Tray process already exists,
 * then starts a timer that checks for the AlriTra process every 2 seconds. Run values are only
 * written when absent and only deleted when present. IsStartupEnabled reports the configured
 * setting, not the registry.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using ApplicationInsights.Core.Interfaces;
using Configurations;
using AlriTra.Core.Contracts.Services;
using AlriTra.Tray.Helpers;
using AlriTra.Tray.Helpers.Keys;
using AlriTra.Tray.Services.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Win32;

namespace AlriTra.Tray.Services
{
    /// <summary>
    /// Keeps the main AlriTra process running and reports the autostart setting.
    /// </summary>
    public class StartUpService : IStartUpService
    {
        private readonly IProcessService _processService;
        private readonly ILoggerService _loggerService;

        private System.Threading.Timer AlriTraTimer { get; set; }

        public StartUpService(IProcessService processHelperService, ILoggerService loggerService)
        {
            _loggerService = loggerService;
            _processService = processHelperService;
            IsAlreadyRunning();
            SetTimer();
        }
        private void SetTimer()
        {
            // Both the first delay and the period are 2000 ms, so the first check comes 2 seconds
            // after construction.
            int intervalMs = (int)TimeSpan.FromSeconds(2).TotalMilliseconds;
            int durationMs = (int)TimeSpan.FromSeconds(2).TotalMilliseconds;
            // The null check keeps a second call from replacing a running timer.
            if (AlriTraTimer == null)
                AlriTraTimer = new System.Threading.Timer(RunAlriTraCallback, null, intervalMs, durationMs);
        }
        public void SetStartup()
        {
            AddTrayAppToStartup();
            AddUWPAppToStartup();
        }


        public bool IsStartupEnabled()
        {
            return ConfigurationManager.StartupSettings.EnableAutostart;
        }
        public void RemoveStartup()
        {
            RemoveTrayAppFromStartup();
            RemoveUWPAppFromStartup();
        }

        private void IsAlreadyRunning()
        {
            // Exits with code 0, so a second copy ends before its timer starts or any registry
            // change is made.
            if (_processService.GetExistingProcess(ConfigurationManager.FullTrustProcesses.Tray) != null)
                Environment.Exit(0);
        }

        private void RunAlriTraCallback(object state)
        {
            // Runs on a thread-pool thread; exceptions are logged rather than thrown, because an
            // exception escaping a timer callback would end the process.
            try
            {
                if (_processService.GetExistingProcess(ConfigurationManager.FullTrustProcesses.AlriTra) == null)
                {
                    string gamePath = GetFullTrustPath(ConfigurationManager.FullTrustProcesses.AlriTra);
                    _processService.Start(gamePath, true);
                }
            }
            catch (Exception ex)
            {
                _loggerService.LogException(ex);
            }
        }

        [System.Runtime.Versioning.SupportedOSPlatform("windows")]
        static void AddTrayAppToStartup()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RegisitryKeys.RegistryLocation, true))
            {
                // An existing value is never overwritten; the quotes keep a path with spaces in
                // one piece on the Run command line.
                if (key?.GetValue(RegisitryKeys.TrayIconAppKey) == null)
                {
                    key?.SetValue(RegisitryKeys.TrayIconAppKey, "\"" + Environment.ProcessPath + "\"");
                }
            }
        }



        [System.Runtime.Versioning.SupportedOSPlatform("windows")]
        static void AddUWPAppToStartup()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RegisitryKeys.RegistryLocation, true))
            {
                if (key?.GetValue(RegisitryKeys.AlriTraKey) == null)
                {
                    // The PowerShell query only runs when the value is missing, and empty output
                    // means no value is written.
                    string uwpAppPath = GetUWPAppPath();

                    if (!string.IsNullOrEmpty(uwpAppPath))
                    {
                        // For an AppID A, the stored command is explorer.exe shell:appsFolder\A,
                        // which launches the packaged app through the shell.
                        key?.SetValue(RegisitryKeys.AlriTraKey, "explorer.exe shell:appsFolder\\" + uwpAppPath);
                    }
                }
            }
        }


        [System.Runtime.Versioning.SupportedOSPlatform("windows")]
        static string GetUWPAppPath()
        {
            ProcessStartInfo psi = new ProcessStartInfo("powershell", RegistiryCommands.PowerShellCommand)
            {
                RedirectStandardOutput = true,
                UseShellExecute = false,
                CreateNoWindow = true
            };

            using (Process process = Process.Start(psi))
            {
                // Same steps as GetAppPathsHelper.GetUWPAppPath: wait for exit, then return the
                // trimmed output or null.
                process?.WaitForExit();
                string result = process?.StandardOutput.ReadToEnd();
                return !string.IsNullOrEmpty(result) ? result.Trim() : null;
            }
        }

        private static string GetFullTrustPath(string dir)
        {
            string exeFilePath = dir + ".exe";
            // For a name N and base directory D, this yields D\..\N\N.exe, an executable in a
            // sibling folder that has the same name.
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"..\" + dir + @"\" + exeFilePath);
        }


        [System.Runtime.Versioning.SupportedOSPlatform("windows")]
        static void RemoveTrayAppFromStartup()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RegisitryKeys.RegistryLocation, true))
            {
                if (key?.GetValue(RegisitryKeys.TrayIconAppKey) != null)
                {
                    // The false argument stops DeleteValue from throwing if the value vanished
                    // after the check.
                    key.DeleteValue(RegisitryKeys.TrayIconAppKey, false);
                }
            }
        }

        [System.Runtime.Versioning.SupportedOSPlatform("windows")]
        static void RemoveUWPAppFromStartup()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(RegisitryKeys.RegistryLocation, true))
            {
                if (key?.GetValue(RegisitryKeys.AlriTraKey) != null)
                {
                    key.DeleteValue(RegisitryKeys.AlriTraKey, false);
                }
            }
        }
    }
}
