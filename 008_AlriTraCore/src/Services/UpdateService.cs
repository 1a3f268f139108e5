/*
 * Asks a remote JSON manifest whether a release newer than the installed one exists, and answers
 * with an UpdateCheckResult. CheckForUpdateAsync first requires connectivity and a configured URL.
 * It then downloads the manifest with a per-call client and timeout, checks its version and
 * download URL, and compares that version with the one from GetInstalledVersion. Every failure
 * path logs and returns no update, so nothing is thrown to the caller.
 */
using System;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using ApplicationInsights.Core.Interfaces;
using Configurations;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Models;
using Microsoft.Extensions.Configuration;

namespace AlriTra.Core.Services;

public class UpdateService : IUpdateService
{
    /// <summary>
    /// Camel-case naming lets the deserializer match JSON keys such as "version" and "downloadUrl"
    /// to the manifest's properties. The options never change, so one static instance is shared.
    /// </summary>
    private static readonly JsonSerializerOptions _jsonOptions = new JsonSerializerOptions
    {
        PropertyNamingPolicy = JsonNamingPolicy.CamelCase
    };

    private readonly IHttpClientFactory _httpClientFactory;
    private readonly string _manifestUrl;
    private readonly int _timeoutSeconds;
    private readonly IConnectivityMonitor _connectivityMonitor;
    private readonly IInstalledVersionProvider _installedVersionProvider;
    private readonly ILoggerService _logger;

    public UpdateService(IHttpClientFactory httpClientFactory, IConnectivityMonitor connectivityMonitor, IInstalledVersionProvider installedVersionProvider, IConfiguration configuration, ILoggerService logger)
    {
        _httpClientFactory = httpClientFactory ?? throw new ArgumentNullException(nameof(httpClientFactory));
        _connectivityMonitor = connectivityMonitor ?? throw new ArgumentNullException(nameof(connectivityMonitor));
        _installedVersionProvider = installedVersionProvider ?? throw new ArgumentNullException(nameof(installedVersionProvider));
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        ArgumentNullException.ThrowIfNull(configuration);
        // A missing setting becomes an empty string, which CheckForUpdateAsync treats as not
        // configured and skips the request.
        _manifestUrl = configuration["UpdateSettings:ManifestUrl"] ?? string.Empty;
        // Missing or non-numeric values fall back to 10 seconds: "abc" gives 10 and "30" gives 30.
        _timeoutSeconds = int.TryParse(configuration["UpdateSettings:TimeoutSeconds"], out var timeoutSeconds) ? timeoutSeconds : 10;
    }
    
    public async Task<UpdateCheckResult> CheckForUpdateAsync()
    {
        try
        {
            // Being offline returns without logging, unlike the other early exits.
            if (!_connectivityMonitor.IsOnline)
            {
                return UpdateCheckResult.NoUpdate();
            }
            
            if (string.IsNullOrWhiteSpace(_manifestUrl))
            {
                _logger.LogInformation("Update check skipped: ManifestUrl is not configured");
                return UpdateCheckResult.NoUpdate();
            }

            using var client = _httpClientFactory.CreateClient();
            // HttpClient rejects a zero or negative timeout, so such a setting throws here and
            // ends in the general catch as no update.
            client.Timeout = TimeSpan.FromSeconds(_timeoutSeconds);

            // When the timeout elapses, HttpClient raises TaskCanceledException, which the first
            // catch below handles.
            var response = await client.GetAsync(_manifestUrl);
            
            if (!response.IsSuccessStatusCode)
            {
                _logger.LogInformation("Update check failed with HTTP status {0}", (int)response.StatusCode);
                return UpdateCheckResult.NoUpdate();
            }
            
            var jsonContent = await response.Content.ReadAsStringAsync();
            var manifest = JsonSerializer.Deserialize<VersionManifest>(jsonContent, _jsonOptions);
            
            if (manifest is null)
            {
                _logger.LogInformation("Update check failed: manifest deserialized to null");
                return UpdateCheckResult.NoUpdate();
            }
            
            if (string.IsNullOrWhiteSpace(manifest.Version))
            {
                _logger.LogInformation("Manifest missing version");
                return UpdateCheckResult.NoUpdate();
            }

            if (string.IsNullOrWhiteSpace(manifest.DownloadUrl))
            {
                _logger.LogInformation("Manifest missing download URL");
                return UpdateCheckResult.NoUpdate();
            }

            // Version.TryParse needs two to four numeric parts, so "1.4.2" parses but "v1.4" or
            // "1.4-beta" does not.
            if (!Version.TryParse(manifest.Version, out var manifestVersion))
            {
                _logger.LogInformation("Invalid version format in manifest: {0}", manifest.Version);
                return UpdateCheckResult.NoUpdate();
            }

            // An empty string from GetInstalledVersion fails the parse below, so an unknown
            // installed version never reports an update.
            var installedVersion = GetInstalledVersion();
            if (!Version.TryParse(installedVersion, out var installedVersionObj))
            {
                _logger.LogInformation("Invalid installed version format: {0}", installedVersion);
                return UpdateCheckResult.NoUpdate();
            }
            
            // Components compare numerically, so 1.2.10 is newer than 1.2.9. A missing component
            // ranks below zero, so manifest "1.2.0" is newer than installed "1.2". Equal or older
            // versions fall through to no update.
            if (manifestVersion > installedVersionObj)
            {
                return new UpdateCheckResult
                {
                    IsUpdateAvailable = true,
                    LatestVersion = manifest.Version,
                    DownloadUrl = manifest.DownloadUrl
                };
            }

            return UpdateCheckResult.NoUpdate();
        }
        catch (TaskCanceledException)
        {
            _logger.LogInformation("Update check timed out");
            return UpdateCheckResult.NoUpdate();
        }
        catch (HttpRequestException ex)
        {
            _logger.LogException(ex);
            return UpdateCheckResult.NoUpdate();
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
            return UpdateCheckResult.NoUpdate();
        }
    }
    
    /// <summary>
    /// Virtual so a subclass can supply the version. A null from the provider or any thrown
    /// exception becomes an empty string instead of failing the check.
    /// </summary>
    protected virtual string GetInstalledVersion()
    {
        try
        {
            return _installedVersionProvider.GetInstalledVersion() ?? string.Empty;
        }
        catch (Exception ex)
        {
            _logger.LogInformation("Could not retrieve installed package version: {0}", ex.Message);
            return string.Empty;
        }
    }
}
