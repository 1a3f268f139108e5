/*
 * Builds one configuration from three required JSON files in the application's base directory and
 * binds eight named sections into static contract objects. The environment is fixed to
 * "Production", so only the Production files are read. The static constructor runs before any
 * member is first used, so every property is already filled when it is read. GetValue reads raw
 * keys from the same configuration.
 */
using Configurations.B2C;
using Configurations.Core;
using Microsoft.Extensions.Configuration;
using System;

namespace Configurations
{
    public static class ConfigurationManager
    {
        private static readonly IConfigurationRoot _configuration;

        public static B2C_Contract B2C { get; private set; }

        public static HttpClientSettings_Contract HttpClientSettings { get; set; }

        public static SessionSettings_Contract SessionSettings { get; set; }

        public static Core.AlriTraApp_Contract AlriTraApp { get; set; }

        public static FullTrustProcesses_Contract FullTrustProcesses { get; set; }

        public static ApplicationInsights.ApplicationInsights_Contract ApplicationInsights { get; set; }

        public static LocalFilePaths_Contract LocalFilePaths { get; set; }

        public static StartupSettings_Contract StartupSettings { get; set; }

        /// <summary>
        /// A missing file throws here, and the error shows up as a TypeInitializationException on
        /// first use of the class.
        /// </summary>
        static ConfigurationManager()
        {
            string environment = string.Empty;
            environment = "Production";

            // Where the files share a key, the later file's value overrides the earlier one.
            _configuration = new ConfigurationBuilder()
                .SetBasePath(AppDomain.CurrentDomain.BaseDirectory)
                .AddJsonFile($"appsettings.{environment}.json", optional: false, reloadOnChange: true)
                .AddJsonFile($"B2C.{environment}.json", optional: false, reloadOnChange: true)
                .AddJsonFile($"applicationInsight.{environment}.json", optional: false, reloadOnChange: true)
                .Build();

            // Each section name comes from the property name through nameof, so renaming a
            // property changes which JSON section is read.
            B2C = GetSection<B2C_Contract>(nameof(B2C));
            HttpClientSettings = GetSection<HttpClientSettings_Contract>(nameof(HttpClientSettings));
            SessionSettings = GetSection<SessionSettings_Contract>(nameof(SessionSettings));
            AlriTraApp = GetSection<Core.AlriTraApp_Contract>(nameof(AlriTraApp));
            FullTrustProcesses = GetSection<FullTrustProcesses_Contract>(nameof(FullTrustProcesses));
            ApplicationInsights = GetSection<ApplicationInsights.ApplicationInsights_Contract>(nameof(ApplicationInsights));
            LocalFilePaths = GetSection<LocalFilePaths_Contract>(nameof(LocalFilePaths));
            StartupSettings = GetSection<StartupSettings_Contract>(nameof(StartupSettings));
        }

        /// <summary>
        /// A missing section still returns a new T with default property values, not null.
        /// </summary>
        public static T GetSection<T>(string sectionName) where T : new()
        {
            var section = new T();
            _configuration.GetSection(sectionName).Bind(section);
            return section;
        }

        /// <summary>
        /// Reads the live configuration, so a reloaded file shows up here while the bound
        /// properties keep their first values. Nested keys use colons, for example "B2C:ClientId".
        /// </summary>
        public static string GetValue(string key)
        {
            return _configuration[key];
        }
    }
}
