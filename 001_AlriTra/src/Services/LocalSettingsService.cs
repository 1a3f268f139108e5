/*
 * Stores and reads per-key settings, each value kept as a JSON string. In a packaged (MSIX) app
 * the values go to the platform's ApplicationData local settings. Otherwise they live in an
 * in-memory dictionary that is loaded once from a JSON file under the local application data
 * folder and written back whole on every save. The first read or save loads that file, so callers
 * never call a separate setup method.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

using AlriTra.Contracts.Services;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Helpers;
using AlriTra.Helpers;
using AlriTra.Models;

using Microsoft.Extensions.Options;

using Windows.Storage;

using WinUIEx;

namespace AlriTra.Services;

public class LocalSettingsService : ILocalSettingsService
{
    private const string _defaultApplicationDataFolder = "AlriTra/ApplicationData";
    private const string _defaultLocalSettingsFile = "LocalSettings.json";

    private readonly IFileService _fileService;
    private readonly LocalSettingsOptions _options;

    private readonly string _localApplicationData = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
    private readonly string _applicationDataFolder;
    private readonly string _localsettingsFile;

    private IDictionary<string, object> _settings;

    private bool _isInitialized;

    public LocalSettingsService(IFileService fileService, IOptions<LocalSettingsOptions> options)
    {
        _fileService = fileService;
        _options = options.Value;

        // A null folder option falls back to the default relative folder, which is then placed
        // under the user's local application data path.
        _applicationDataFolder = System.IO.Path.Combine(_localApplicationData, _options.ApplicationDataFolder ?? _defaultApplicationDataFolder);
        _localsettingsFile = _options.LocalSettingsFile ?? _defaultLocalSettingsFile;

        // The empty dictionary keeps the field non-null until InitializeAsync replaces it with the
        // file's contents.
        _settings = new Dictionary<string, object>();
    }

    private async Task InitializeAsync()
    {
        if (!_isInitialized)
        {
            // If the file service returns null, an empty dictionary is used, so the later
            // TryGetValue and indexer calls still work.
            _settings = await Task.Run(() => _fileService.Read<IDictionary<string, object>>(_applicationDataFolder, _localsettingsFile)) ?? new Dictionary<string, object>();

            _isInitialized = true;
        }
    }

    public async Task<T?> ReadSettingAsync<T>(string key)
    {
        if (RuntimeHelper.IsMSIX)
        {
            if (Windows.Storage.ApplicationData.Current.LocalSettings.Values.TryGetValue(key, out object? obj))
            {
                // SaveSettingAsync stores every value as a JSON string, which is why the stored
                // object is cast to string before it is deserialized into T.
                return await Json.ToObjectAsync<T>((string)obj);
            }
        }
        else
        {
            await InitializeAsync();

            if (_settings is not null && _settings.TryGetValue(key, out object? obj))
            {
                return await Json.ToObjectAsync<T>((string)obj);
            }
        }

        // A missing key gives default(T): null for reference types, or zero/false for value types.
        return default;
    }

    public async Task SaveSettingAsync<T>(string key, T value)
    {
        if (RuntimeHelper.IsMSIX)
        {
            ApplicationData.Current.LocalSettings.Values[key] = await Json.StringifyAsync(value);
        }
        else
        {
            await InitializeAsync();

            // The value is kept as its JSON string, not as T, so the file holds strings that reads
            // can cast back.
            _settings[key] = await Json.StringifyAsync(value);

            // The whole dictionary is rewritten on each save, not only the changed key.
            await Task.Run(() => _fileService.Save(_applicationDataFolder, _localsettingsFile, _settings));
        }
    }
}
