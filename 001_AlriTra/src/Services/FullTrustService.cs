using ApplicationInsights.Core.Interfaces;
using AlriTra.Contracts.Services;
using AlriTra.Core.Contracts.Services;
using Configurations;

namespace AlriTra.Services;

/// <summary>
/// Starts and closes the full-trust helpers that run beside the app (the tray). Each helper lives
/// in a sibling folder of the app named after its process: ..\Name\Name.exe.
/// </summary>
public class FullTrustService : IFullTrustService
{
    private readonly IProcessService _processService;
    private readonly ILoggerService _logger;

    public FullTrustService(IProcessService processService, ILoggerService logger)
    {
        _processService = processService;
        _logger = logger;
    }

    /// <summary>
    /// A helper that is already running is left alone.
    /// </summary>
    public void RunFullTrustComponents(string? componentName = null)
    {
        foreach (var component in GetComponents(componentName))
        {
            try
            {
                if (!_processService.HasExistingProcess(component))
                {
                    _processService.Start(GetFullTrustPath(component));
                }
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
            }
        }
    }

    public void CloseFullTrustComponents()
    {
        foreach (var component in GetComponents(null))
        {
            try
            {
                _processService.Kill(component);
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
            }
        }
    }

    /// <summary>
    /// No name means every helper.
    /// </summary>
    private static string[] GetComponents(string? componentName)
        => componentName is null
            ? [ConfigurationManager.FullTrustProcesses.Tray]
            : [componentName];

    private static string GetFullTrustPath(string dir)
    {
        string exeFilePath = dir + ".exe";
        return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"..\" + dir + @"\" + exeFilePath);
    }
}
