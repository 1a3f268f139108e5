/*
 * Wraps Newtonsoft.Json serialization; the async variants only move the same synchronous call onto
 * the thread pool with Task.Run, and Stringify runs it inline.
 */
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

namespace AlriTra.Core.Helpers;

public static class Json
{
    public static async Task<T?> ToObjectAsync<T>(string value)
    {
        return await Task.Run(() => JsonConvert.DeserializeObject<T>(value));
    }
    public static async Task<string> StringifyAsync(object value)
    {
        return await Task.Run(() => JsonConvert.SerializeObject(value));
    }
    public static string Stringify(object value)
    {
        return JsonConvert.SerializeObject(value);
    }
}
