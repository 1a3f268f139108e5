/*
 * Stores values in the app's local settings container, either as raw values (generic, int, bool)
 * or as JSON that is gzip-compressed and then Base64-encoded into a single string. Getters read by
 * key and return a caller-supplied default when the stored value is null or of another type. The
 * JSON getter returns default when nothing is stored. Values written by SetSettingsJSON can only
 * be read back through GetSettingsJSON, because only it reverses the compression and encoding.
 */
using AlriTra.Contracts.Services;
using Newtonsoft.Json;
using Windows.Storage;
using System;
using System.IO;
using System.IO.Compression;

namespace AlriTra.Services;

public class UsageSettingsService : IUsageSettingsService
{
    private readonly ApplicationDataContainer _localSettings = ApplicationData.Current.LocalSettings;
    private readonly StorageFolder _localFolder = ApplicationData.Current.LocalFolder;

    public void SetSettings<T>(string key, T value)
    {
        _localSettings.Values[key] = value;
    }

    public void SetSettingsInt(string key, int value)
    {
        // Non-positive input is stored as 1, so 0 or -5 become 1 and this setter never writes zero
        // or a negative number.
        if (value <= 0)
            value = 1;

        _localSettings.Values[key] = value;
    }
    public void SetSettingsBool(string key, bool value)
    {
        _localSettings.Values[key] = value;
    }

    public void SetSettingsJSON<T>(string key, T value)
    {
        _localSettings.Values[key] = CompressString(JsonConvert.SerializeObject(value));
    }

    public T GetSettings<T>(string key, T defaultValue) where T : class
    {
        // The `as T` cast turns both a null and a value of another type into the default.
        return _localSettings.Values[key] as T ?? defaultValue;
    }
    public int GetSettingsInt(string key, int defaultValue) => _localSettings.Values[key] as int? ?? defaultValue;

    public bool GetSettingsBool(string key, bool defaultValue) => _localSettings.Values[key] as bool? ?? defaultValue;

    public T? GetSettingsJSON<T>(string key) where T : class
    {
        var settingedValue = _localSettings.Values[key] as string;

        if (string.IsNullOrEmpty(settingedValue))
            return default;

        // Reverses SetSettingsJSON: Base64 decode, gunzip, then JSON deserialize.
        return JsonConvert.DeserializeObject<T>(DecompressString(settingedValue));
    }

    private static string CompressString(string text)
    {
        using var memoryStream = new MemoryStream();
        using var gzipStream = new GZipStream(memoryStream, CompressionMode.Compress);
        using var writer = new StreamWriter(gzipStream);

        writer.Write(text);
        // Closing the writer flushes it and the gzip footer into the memory stream before ToArray;
        // reading earlier would return incomplete compressed bytes.
        writer.Close();

        // Base64 turns the compressed bytes into a string so they can be stored as a settings
        // value.
        return Convert.ToBase64String(memoryStream.ToArray());
    }

    private string DecompressString(string compressedText)
    {
        var compressedBytes = Convert.FromBase64String(compressedText);
        using var memoryStream = new MemoryStream(compressedBytes);
        using var gzipStream = new GZipStream(memoryStream, CompressionMode.Decompress);
        using var reader = new StreamReader(gzipStream);

        return reader.ReadToEnd();
    }
}
