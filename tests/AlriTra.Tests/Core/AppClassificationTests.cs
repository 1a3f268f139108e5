using System.Reflection;
using AlriTra.Core.Contracts.Catalog;
using AlriTra.Core.Contracts.Classification;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Contracts.Services.AppData;
using AlriTra.Core.Contracts.Services.Game_Lunchers;
using AlriTra.Core.Services;
using Xunit;

namespace AlriTra.Tests.Core;

public class AppClassificationTests
{
    // In-memory stand-in for the app's file-backed title lists: trimmed, case-insensitive.
    private sealed class TitleList(params string[] titles) : IGamesService, ICustomGameService, IUntrackedGameService, IExcludedAppsService
    {
        private readonly HashSet<string> _titles = new(titles, StringComparer.OrdinalIgnoreCase);
        public bool Contains(string title) => _titles.Contains(title.Trim());
        public void Add(string title) => _titles.Add(title.Trim());
        public void Remove(string title) => _titles.Remove(title.Trim());
        public void AddRange(IEnumerable<string> titles) => _titles.UnionWith(titles.Select(t => t.Trim()));
        public void RemoveRange(IEnumerable<string> titles) => _titles.ExceptWith(titles.Select(t => t.Trim()));
        public IEnumerable<string> Get() => _titles.ToList();
    }

    public class Stub : DispatchProxy
    {
        private Func<string, object?[], object?> _answer = (_, _) => null;

        public static T Of<T>(Func<string, object?[], object?> answer) where T : class
        {
            var proxy = Create<T, Stub>();
            ((Stub)(object)proxy)._answer = answer;
            return proxy;
        }

        protected override object? Invoke(MethodInfo? method, object?[]? args)
        {
            var type = method!.ReturnType;
            return _answer(method.Name, args ?? []) ??
                   (type.IsValueType || (type != typeof(string) && type.GetConstructor(Type.EmptyTypes) != null) ? Activator.CreateInstance(type) : null);
        }
    }

    private readonly TitleList _games = new("Hollow Knight", "Chess", "YouTube", "Minecraft", "Discord");
    private readonly TitleList _custom = new("My Homebrew");
    private readonly List<CatalogAppReportRequest> _reports = new();
    private string _trackingUser = "child-1";

    private AppClassificationService Create() => new(
        _custom,
        new TitleList("Discord"),
        _games,
        new TitleList("Minecraft"),
        Stub.Of<IGameLauncherService>((name, args) => name == "ContainsTitle" ? (string)args[0]! == "Chess" : null),
        Stub.Of<ICurrentUserService>((name, _) => name == "GetTrackingUserId" ? _trackingUser : null),
        Stub.Of<ICatalogStore>((name, args) => name switch
        {
            "IsExecutableKnownGame" => (string)args[0]! == "CELESTE",
            "IsKnownGameTitle" => (string)args[0]! == "CELESTE",
            "IsKnownNonGameTitle" => (string)args[0]! is "YOUTUBE" or "MY HOMEBREW",
            _ => null
        }),
        Stub.Of<IGameCatalogReportService>((_, args) => { _reports.Add((CatalogAppReportRequest)args[0]!); return Task.CompletedTask; }));

    [Theory]
    [InlineData("Hollow Knight", "hollow_knight", null, 75, true, false, false)]
    [InlineData("Celeste", "Celeste.exe", null, 100, true, false, false)] // 85 + 75 + 25 clamped
    [InlineData(null, "Celeste", "/games/Celeste/Celeste.exe", 100, true, false, false)] // process without a window
    [InlineData("My Homebrew - Build 3", "homebrew", null, 75, true, false, false)] // custom beats cached non-game
    [InlineData("YouTube", "chrome", null, 0, false, false, false)] // cached non-game beats a learned list entry
    [InlineData("Chess", "chessapp", null, 44, false, false, false)] // weak 20 + launcher 45 capped below tracking
    [InlineData("Discord", "Discord", null, 0, false, true, false)]
    [InlineData("Minecraft", "javaw", null, 0, false, false, true)]
    [InlineData("Hollow Knight", "AlriTra.Tray", null, 0, false, true, false)]
    [InlineData("AlriTra", "notepad", null, 0, false, true, false)]
    public void ClassifiesGamesAndHonoursUserOverridesAndSelf(string? title, string process, string? path, double score, bool counts, bool excluded, bool untracked)
    {
        var result = Create().Classify(new GameClassificationContext(title, process, path, 42));

        Assert.Equal((score, counts, excluded, untracked), (result.Score, result.CountsTowardTrackedGameTime, result.IsExcluded, result.IsUntrackedOverride));
        Assert.Equal(score >= 75, result.MeetsHardActionThreshold);
    }

    [Fact]
    public void UserListEditsCannotOverrideExclusionsOrSelf()
    {
        var service = Create();
        Assert.False(_games.Contains("Minecraft")); // untracked entries are purged from the game lists

        service.AddApp("Discord");
        service.AddApp("AlriTra");
        service.AddApp("Stardew Valley");
        Assert.Equal(new[] { "My Homebrew", "Stardew Valley" }, _custom.Get().Order());
        Assert.True(service.IsGame("Stardew Valley"));

        service.RemoveApp("Stardew Valley");
        Assert.False(service.IsGame("Stardew Valley"));
        service.AddApp("Rust"); // a weak name, never classified as a game
        service.RemoveApp("Rust");
        Assert.Equal(new[] { "My Homebrew" }, _custom.Get());
    }

    [Fact]
    public void RuntimeRecognitionIsScopedToTheTrackingUser()
    {
        var service = Create();
        Assert.False(service.IsGame("Celeste Classic"));

        service.Classify(new GameClassificationContext("Celeste Classic", "celeste", null, 7));
        Assert.True(service.IsGame("Celeste Classic"));

        _trackingUser = "child-2";
        Assert.False(service.IsGame("Celeste Classic"));
    }

    [Fact]
    public void AmbiguousWindowIsReportedOnceAndNeverFromABrowser()
    {
        var service = Create();

        service.Classify(new GameClassificationContext("Chess", "chessapp", null, 1));
        service.Classify(new GameClassificationContext("Chess", "chessapp", null, 1));
        service.Classify(new GameClassificationContext("Chess", "chrome", null, 2));

        var report = Assert.Single(_reports);
        Assert.Equal(("Chess", "chessapp"), (report.WindowTitle, report.ExecutableName));
    }
}
