/*
 * Stores window-persistence values in a file named WindowPersistence.json inside the given folder
 * and exposes them as a string-keyed dictionary. The file is read once at construction. Every
 * change that alters the contents rewrites the whole file as indented JSON. Read and write
 * failures are swallowed: a bad or unreadable file starts an empty store, and a failed save leaves
 * only the in-memory copy changed.
 */
using System.Collections;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace AlriTra.Helpers;

public class WindowPersistenceStorage : IDictionary<string, object>
{
    private readonly string _filePath;
    private Dictionary<string, object> _storage;

    public WindowPersistenceStorage(string folderPath)
    {
        // The folder must already exist; otherwise writes fail silently in Save.
        _filePath = Path.Combine(folderPath, "WindowPersistence.json");
        Load();
    }

    private void Load()
    {
        try
        {
            if (File.Exists(_filePath))
            {
                var json = File.ReadAllText(_filePath);
                var settings = new JsonSerializerSettings
                {
                    TypeNameHandling = TypeNameHandling.None,
                    NullValueHandling = NullValueHandling.Ignore
                };
                // Json.NET turns nested objects into JObject and arrays into JArray. Integers come
                // back as long, so a value stored as int is read back as long after a restart.
                _storage = JsonConvert.DeserializeObject<Dictionary<string, object>>(json, settings)
                           ?? new Dictionary<string, object>();
            }
            else
            {
                _storage = new Dictionary<string, object>();
            }
        }
        catch (Exception)
        {
            // Handle deserialization errors
            _storage = new Dictionary<string, object>();
        }
    }

    private void Save()
    {
        try
        {
            var settings = new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.None,
                Formatting = Formatting.Indented,
                NullValueHandling = NullValueHandling.Ignore
            };
            var json = JsonConvert.SerializeObject(_storage, settings);
            // Writes synchronously on the calling thread for each mutation.
            File.WriteAllText(_filePath, json);
        }
        catch (Exception)
        {
        }
    }

    public object this[string key]
    {
        get
        {
            // Throws KeyNotFoundException for a missing key; TryGetValue is the non-throwing
            // alternative.
            if (!_storage.ContainsKey(key))
                throw new KeyNotFoundException($"The key '{key}' was not found.");
            // JObject values are returned unchanged, so callers receive the raw Json.NET object.
            return ConvertJTokenToObject(_storage[key]);
        }
        set
        {
            // Overwrites an existing key, unlike Add, and saves immediately.
            _storage[key] = value;
            Save();
        }
    }

    private object ConvertJTokenToObject(object value)
    {
        if (value is JObject jObject)
        {
            return jObject;
        }
        return value;
    }

    public ICollection<string> Keys => _storage.Keys;
    public ICollection<object> Values => _storage.Values;
    public int Count => _storage.Count;
    public bool IsReadOnly => false;

    public void Add(string key, object value)
    {
        // Add throws on a duplicate key before anything is written to the file.
        _storage.Add(key, value);
        Save();
    }

    public void Add(KeyValuePair<string, object> item)
    {
        _storage.Add(item.Key, item.Value);
        Save();
    }

    public void Clear()
    {
        _storage.Clear();
        Save();
    }

    public bool Contains(KeyValuePair<string, object> item)
        =>  _storage.ContainsKey(item.Key) && _storage[item.Key].Equals(item.Value);

    public bool ContainsKey(string key) => _storage.ContainsKey(key);

    public void CopyTo(KeyValuePair<string, object>[] array, int arrayIndex)
    {
        int index = arrayIndex;
        // array must have room for Count entries starting at arrayIndex, otherwise the write
        // throws partway through.
        foreach (var item in _storage)
        {
            array[index++] = new KeyValuePair<string, object>(item.Key, item.Value);
        }
    }

    public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        => _storage.GetEnumerator();

    public bool Remove(string key)
    {
        var result = _storage.Remove(key);
        // Saves only when a key was actually removed, so removing a missing key never touches the
        // file.
        if (result) Save();
        return result;
    }

    public bool Remove(KeyValuePair<string, object> item)
    {
        // Removes only when both the key and an equal value are present.
        if (Contains(item))
        {
            _storage.Remove(item.Key);
            Save();
            return true;
        }
        return false;
    }

    public bool TryGetValue(string key, out object value)
    {
        if (_storage.TryGetValue(key, out var rawValue))
        {
            value = ConvertJTokenToObject(rawValue);
            return true;
        }
        value = null;
        return false;
    }

    IEnumerator IEnumerable.GetEnumerator()
        => _storage.GetEnumerator();
}
