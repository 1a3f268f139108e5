/*
 * Reads and changes whether the packaged app launches at sign-in through the Windows StartupTask
 * API. Each method does nothing and reports false when the app is not running as MSIX or autostart
 * is off in configuration. Exceptions are logged and turned into false or a silent return.
 */
using System;
using System.Threading.Tasks;
using ApplicationInsights.Core.Interfaces;
using Configurations;
using AlriTra.Contracts.Services;
using AlriTra.Helpers;
using Windows.ApplicationModel;

namespace AlriTra.Services;

/// <summary>
/// Service for managing application startup behavior
/// </summary>
public class StartupTaskService : IStartupTaskService
{
    /// <summary>
    /// Must match the startup task id declared in the package manifest, or GetAsync fails.
    /// </summary>
    private const string StartupTaskId = "AlriTraStartupTask";
    private readonly ILoggerService _loggerService;

    /// <summary>
    /// Initializes a new instance of StartupTaskService
    /// </summary>
    /// <param name="loggerService">Logger service for error reporting</param>
    public StartupTaskService(ILoggerService loggerService)
    {
        _loggerService = loggerService;
    }

    /// <summary>
    /// Checks if startup is currently enabled for the application
    /// </summary>
    /// <returns>True if startup is enabled</returns>
    public async Task<bool> IsStartupEnabledAsync()
    {
        try
        {
            // Outside MSIX or with autostart configured off, the startup task is treated as
            // disabled.
            if (!RuntimeHelper.IsMSIX || !IsAutostartEnabled())
            {
                return false;
            }

            var startupTask = await StartupTask.GetAsync(StartupTaskId);
            return startupTask.State == StartupTaskState.Enabled;
        }
        catch (Exception ex)
        {
            _loggerService.LogException(ex);
            return false;
        }
    }

    /// <summary>
    /// Enables startup for the application
    /// </summary>
    /// <returns>True if startup was successfully enabled</returns>
    public async Task<bool> EnableStartupAsync()
    {
        try
        {
            if (!RuntimeHelper.IsMSIX || !IsAutostartEnabled())
            {
                return false;
            }

            var startupTask = await StartupTask.GetAsync(StartupTaskId);

            switch (startupTask.State)
            {
                case StartupTaskState.Disabled:
                    // Returns the state after the request; the user may still refuse, which yields
                    // false.
                    var newState = await startupTask.RequestEnableAsync();
                    return newState == StartupTaskState.Enabled;

                // A task the user disabled cannot be re-enabled by the app, only by the user in
                // system settings.
                case StartupTaskState.DisabledByUser:
                    return false;

                case StartupTaskState.DisabledByPolicy:
                    return false;

                case StartupTaskState.Enabled:
                    return true;

                default:
                    return false;
            }
        }
        catch (Exception ex)
        {
            _loggerService.LogException(ex);
            return false;
        }
    }

    /// <summary>
    /// Disables startup for the application
    /// </summary>
    public async Task DisableStartupAsync()
    {
        try
        {
            if (!RuntimeHelper.IsMSIX || !IsAutostartEnabled())
            {
                return;
            }

            var startupTask = await StartupTask.GetAsync(StartupTaskId);

            // Only an enabled task is disabled; other states are left as they are.
            if (startupTask.State == StartupTaskState.Enabled)
            {
                startupTask.Disable();
            }
        }
        catch (Exception ex)
        {
            _loggerService.LogException(ex);
        }
    }

    private static bool IsAutostartEnabled()
    {
        // Configuration switch that gates all three public methods.
        return ConfigurationManager.StartupSettings.EnableAutostart;
    }
}
