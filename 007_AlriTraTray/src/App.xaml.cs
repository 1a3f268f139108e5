/*
 * Builds the generic host once in the constructor, registering the tray services as singletons
 * alongside the core and Application Insights services, and exposes them through the static
 * GetService lookup on the running App. Unhandled exceptions in the app domain are traced through
 * Application Insights. At startup the session file is set to True and the Run entries are
 * written.
 */
using ApplicationInsights;
using ApplicationInsights.Core.Interfaces;
using Configurations;
using AlriTra.Core;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Services;
using AlriTra.Tray.Handlers.Interfaces;
using AlriTra.Tray.Services;
using AlriTra.Tray.Services.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Application = System.Windows.Application;

namespace AlriTra.Tray
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public IHost Host { get; }
        public App()
        {
            // The handler resolves the tracing service from Host, so it only works once Host has
            // been assigned below.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomainUnhandledException;
            Host = CreateHostBuilder().Build();
        }
        public static T GetService<T>()
            where T : class
        {
            // Resolves from the host of Application.Current; a missing registration and a service
            // of the wrong type both end in the exception below.
            if ((Current as App)!.Host.Services.GetService(typeof(T)) is not T service)
            {
                throw new ArgumentException($"{typeof(T)} needs to be registered in ConfigureServices within App.xaml.cs.");
            }

            return service;
        }

        public IHostBuilder CreateHostBuilder()
        {
            try
            {
                // The ConfigureServices callback runs later, inside Build(), so only builder
                // creation is covered by this try block; any failure here is replaced by a plain
                // Exception with a fixed message.
                return Microsoft.Extensions.Hosting.Host.CreateDefaultBuilder()
                           .UseContentRoot(AppContext.BaseDirectory)
                           .ConfigureServices(
                           (context, services) =>
                           {
                               services.AddSingleton<ITrayIconService, TrayIconService>();
                               services.AddSingleton<ISessionHandlerService, SessionHandlerService>();
                               services.AddSingleton<IUserSessionFileService, UserSessionFileService>();
                               services.AddSingleton<IStartUpService, StartUpService>();
                               services.AddCoreServices();
                               services.AddApplicationInsights();
                           });
            }
            catch
            {
                throw new Exception("Error while Creating Host Builder");
            }
        }


        private void CurrentDomainUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            if (e.ExceptionObject is Exception ex)
            {
                GetService<IApplicationInsightsService>().Trace(ex);
            }
        }

        protected override void OnStartup(System.Windows.StartupEventArgs e)
        {
            base.OnStartup(e);
            // Resolving IStartUpService constructs it. The constructor exits the process at once
            // if a Tray process is already found, and otherwise starts its 2-second relaunch
            // timer.
            var fileService = GetService<IUserSessionFileService>();
            var startup = GetService<IStartUpService>();

            // Writes the string True, marking the session active at launch.
            fileService.WriteFile(true.ToString(), ConfigurationManager.SessionSettings.FileName);
            // Adds the tray and the app to the current user's Run key, at every start.
            startup.SetStartup();
        }
    }

}
