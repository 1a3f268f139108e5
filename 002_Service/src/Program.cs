/*
 * Hosts WatchdogWorker as a Windows service under the same name its sc.exe recovery command
 * targets. The enforcement state store, app activator and path resolver are registered as single
 * shared instances, and logs go to the Application event log.
 */
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Services;
using AlriTra.Service;
using AlriTra.Service.Services;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

var builder = Host.CreateApplicationBuilder(args);
builder.Services.AddWindowsService(options =>
{
    options.ServiceName = WatchdogWorker.ServiceName;
});
builder.Services.AddSingleton<IEnforcementStateStore, EnforcementStateStore>();
builder.Services.AddSingleton<PackagedAppActivator>();
builder.Services.AddSingleton<MsixInstallPathResolver>();
builder.Services.AddHostedService<WatchdogWorker>();
builder.Logging.AddEventLog(settings =>
{
    settings.SourceName = "AlriTra.Service";
    settings.LogName = "Application";
});

var host = builder.Build();
host.Run();
