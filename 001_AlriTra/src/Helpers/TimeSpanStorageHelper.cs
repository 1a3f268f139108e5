using System;
using Windows.Storage;
using AlriTra.Core.Contracts.Services;

namespace AlriTra.Helpers;

public class TimeSpanStorageHelper
{
    /// <summary>
    /// Saves a TimeSpan value under the current user's scoped storage.
    /// </summary>
    public static void SaveTimeSpan(string timeSpanKey, TimeSpan timeSpan)
    {       
        var userId = GetUserId();
        // Without a user ID nothing is stored, because a key with no user prefix would be shared
        // by all users.
        if (string.IsNullOrEmpty(userId)) return;

        // The key is the user ID concatenated with the name, with no separator.
        string key = userId + timeSpanKey;
        ApplicationData.Current.LocalSettings.Values[key] = timeSpan.ToString();
    }

    /// <summary>
    /// Loads a TimeSpan value from the current user's scoped storage.
    /// Returns TimeSpan.Zero if not found.
    /// </summary>
    public static TimeSpan LoadTimeSpan(string timeSpanKey)
    {       
        var userId = GetUserId();
        if (string.IsNullOrEmpty(userId)) return TimeSpan.Zero;

        var values = ApplicationData.Current.LocalSettings;
        string key = userId + timeSpanKey;

        // A value that is missing or cannot be parsed reads as zero.
        if (values.Values.ContainsKey(key) && TimeSpan.TryParse((string)values.Values[key], out var parsedTimeSpan))
        {
            return parsedTimeSpan;
        }

        return TimeSpan.Zero;
    }

    /// <summary>
    /// Clears a TimeSpan value from the current user's scoped storage.
    /// </summary>
    public static void ClearTimeSpan(string timeSpanKey)
    {       
        var userId = GetUserId();
        if (string.IsNullOrEmpty(userId)) return;

        var values = ApplicationData.Current.LocalSettings;
        string key = userId + timeSpanKey;

        if (values.Values.ContainsKey(key))
        {
            values.Values.Remove(key);
        }
    }

    private static string? GetUserId()
    {
        var userService = App.GetService<ICurrentUserService>();
        var userInfoStorageService = App.GetService<IUserInfoStorageService>();
        
        // The current-user service is preferred, and stored user info is used only when it has no
        // ID.
        return string.IsNullOrEmpty(userService.GetUserId()) ? userInfoStorageService.GetUserId() : userService.GetUserId();
    }
}
