/*
 * Contract for usage settings by key, with generic, int, bool and JSON setters and getters; every
 * getter except the JSON one takes a default value.
 */
namespace AlriTra.Contracts.Services;

public interface IUsageSettingsService
{
    void SetSettings<T>(string key, T value);
    void SetSettingsInt(string key, int value);
    void SetSettingsBool(string key, bool value);
    void SetSettingsJSON<T>(string key, T value);

    T GetSettings<T>(string key, T defaultValue)
        where T : class;

    int GetSettingsInt(string key, int defaultValue);
    bool GetSettingsBool(string key, bool defaultValue);
    T GetSettingsJSON<T>(string key)
        where T : class;
}
