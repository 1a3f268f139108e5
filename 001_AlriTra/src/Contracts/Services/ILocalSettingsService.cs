/*
 * Async contract to read and save typed settings by string key.
 */
namespace AlriTra.Contracts.Services;

public interface ILocalSettingsService
{
    Task<T?> ReadSettingAsync<T>(string key);

    Task SaveSettingAsync<T>(string key, T value);
}
