using System.Reflection;
using AlriTra.Contracts.Services;
using AlriTra.Core.Contracts.Services;
using AlriTra.Tests.Jobs;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using Newtonsoft.Json;
using Xunit;

namespace AlriTra.AppTests.ViewModels;

[CollectionDefinition("Backend")]
public sealed class BackendCollection : ICollectionFixture<BackendFixture>
{
}

/// <summary>
/// The app's services that need Windows (the navigation frame, LocalSettings, the UI thread), kept
/// in memory so view models can be built with their real constructors; every other collaborator
/// is the real one. Settings go through JSON as the app's LocalSettingsService stores them.
/// </summary>
internal sealed class WindowsParts : INavigationService, ILocalSettingsService, IUsageSettingsService, IUiDispatcher
{
    private readonly Dictionary<string, object?> _settings = [];

    /// <summary>Page keys navigated to, "back" for a step back.</summary>
    public List<string> Visited { get; } = [];

    public event NavigatedEventHandler Navigated { add { } remove { } }
    public bool CanGoBack => true;
    public Frame Frame { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }
    public bool NavigateTo(string pageKey, object? parameter = null, bool clearNavigation = false) { Visited.Add(pageKey); return true; }
    public bool GoBack() { Visited.Add("back"); return true; }
    public void SetListDataItemForNextConnectedAnimation(object item) { }

    public Task<T?> ReadSettingAsync<T>(string key) => Task.FromResult(_settings.TryGetValue(key, out var json) ? JsonConvert.DeserializeObject<T>((string)json!) : default);
    public Task SaveSettingAsync<T>(string key, T value) { _settings[key] = JsonConvert.SerializeObject(value); return Task.CompletedTask; }

    public void SetSettings<T>(string key, T value) => _settings[key] = value;
    public void SetSettingsInt(string key, int value) => _settings[key] = value;
    public void SetSettingsBool(string key, bool value) => _settings[key] = value;
    public void SetSettingsJSON<T>(string key, T value) => _settings[key] = JsonConvert.SerializeObject(value);
    public T GetSettings<T>(string key, T defaultValue) where T : class => _settings.GetValueOrDefault(key) as T ?? defaultValue;
    public int GetSettingsInt(string key, int defaultValue) => _settings.GetValueOrDefault(key) as int? ?? defaultValue;
    public bool GetSettingsBool(string key, bool defaultValue) => _settings.GetValueOrDefault(key) as bool? ?? defaultValue;
    public T GetSettingsJSON<T>(string key) where T : class => _settings.GetValueOrDefault(key) is string json ? JsonConvert.DeserializeObject<T>(json)! : null!;

    public void Run(Action action) => action();

    /// <summary>An app service the job never reaches; any call fails the test.</summary>
    public static T Unused<T>() where T : class => DispatchProxy.Create<T, UnusedProxy>();

    public class UnusedProxy : DispatchProxy
    {
        protected override object? Invoke(MethodInfo? targetMethod, object?[]? args) => throw new NotSupportedException(targetMethod?.Name);
    }

    /// <summary>An app service whose calls are only recorded ("Name: arg, arg") and answer with defaults.</summary>
    public static T Recorded<T>(List<string> calls) where T : class
    {
        var proxy = DispatchProxy.Create<T, RecordingProxy>();
        ((RecordingProxy)(object)proxy).Calls = calls;
        return proxy;
    }

    public class RecordingProxy : DispatchProxy
    {
        public List<string> Calls = [];

        protected override object? Invoke(MethodInfo? targetMethod, object?[]? args)
        {
            lock (Calls)
            {
                Calls.Add($"{targetMethod!.Name}: {string.Join(", ", args ?? [])}");
            }

            var type = targetMethod.ReturnType;
            return type == typeof(Task) ? Task.CompletedTask : type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
        }
    }

    /// <summary>Waits for a view model's fire-and-forget load to settle.</summary>
    public static async Task UntilAsync(Func<bool> done)
    {
        for (var i = 0; i < 200 && !done(); i++)
        {
            await Task.Delay(25);
        }

        Assert.True(done(), "The view model did not finish loading.");
    }
}

internal static class Seed
{
    /// <summary>
    /// Signs in as a member of a family of a parent ("parent") and these children, its plan paid
    /// when asked, with the app's current user set to that member.
    /// </summary>
    public static async Task<ServiceProvider> SignInAsMemberAsync(this BackendFixture backend, string userId, string familyId, string[] children, bool paid = false)
    {
        var user = await backend.SignInAsync(userId + "@example.com");
        user.GetRequiredService<IUserInfoStorageService>().SaveUserId(userId);
        await backend.FamilyAsync(user, familyId, children);
        if (paid)
        {
            await backend.StorePaidPlanAsync(user, familyId);
        }

        await user.GetRequiredService<ICurrentUserService>().SetCurrentUser();
        return user;
    }

    /// <summary>Puts a family with a parent and these children (named after their ids, "ann-1" is Ann) at the stand-in's family path.</summary>
    public static Task FamilyAsync(this BackendFixture backend, ServiceProvider provider, string familyId, params string[] children)
    {
        var members = children.Prepend("parent").Select(id => new
        {
            id = Guid.NewGuid().ToString(),
            userId = id,
            name = id == "parent" ? "Pat" : char.ToUpperInvariant(id[0]) + id[1..].Split('-')[0],
            role = id == "parent" ? "FamilyAdmin" : "Child",
        });
        return backend.StoreAsync(provider, "v2/family",
            System.Text.Json.JsonSerializer.Serialize(new { id = familyId, familyName = "Smith", members }));
    }
}
