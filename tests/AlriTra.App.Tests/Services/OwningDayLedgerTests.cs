using AlriTra.Contracts.Services;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Contracts.Session;
using AlriTra.Core.Models.Usage.OwningDay;
using AlriTra.Core.Services;
using AlriTra.Services;
using AlriTra.AppTests.ViewModels;
using ApplicationInsights.Core.Interfaces;
using Xunit;
using Stub = AlriTra.Tests.Core.AppClassificationTests.Stub;

namespace AlriTra.AppTests.Services;

/// <summary>
/// The child's offline ledger of used time: each interval reaches the server once, and a stored
/// ledger is never replaced by an empty one.
/// </summary>
public sealed class OwningDayLedgerTests : IDisposable
{
    private static readonly DateTime Ten = new(2030, 1, 7, 10, 0, 0, DateTimeKind.Utc);
    private readonly string _dir = Directory.CreateTempSubdirectory().FullName;

    public void Dispose() => Directory.Delete(_dir, true);

    /// <summary>
    /// The interval is handed to session sync, which uploads it; the snapshot refresh that follows
    /// keeps failing, and the retries do not hand the same interval on again.
    /// </summary>
    [Fact]
    public async Task AnIntervalIsUploadedOnceThoughTheRefreshAfterItFails()
    {
        var store = new OfflineOwningDayStore(_dir);
        store.AppendUsageInterval("kid", "fam", OwningDayLimitType.ScreenTime, Ten, Ten.AddMinutes(20));
        store.SetBackendSupportsOwningDay("kid", "fam");
        var calls = new List<string>();
        var runtime = new OwningDayRuntimeService(
            Stub.Of<ICurrentUserService>((name, _) => name switch { "IsChild" => true, "GetFamilyMemberUserId" => "kid", "GetFamilyId" => "fam", _ => null }),
            WindowsParts.Unused<IUsageSyncService>(),
            WindowsParts.Recorded<ISessionSyncService>(calls),
            Stub.Of<IPendingSessionStore>((_, _) => Array.Empty<PendingSession>()),
            Stub.Of<IOfflineOwningDayRefreshService>((_, _) => Task.FromResult(false)),
            store,
            WindowsParts.Unused<IOvernightEnforcementService>(),
            Stub.Of<ITrustedTimeProvider>((_, _) => null),
            Stub.Of<IConnectivityMonitor>((name, _) => name == "get_IsOnline" ? true : null),
            WindowsParts.Recorded<IAppNotificationService>(calls),
            WindowsParts.Recorded<ILoggerService>(calls));

        await runtime.RefreshNowAsync(false);

        Assert.Single(calls, call => call.StartsWith("AddSession"));
    }

    /// <summary>A state file that can't be read is kept as it is; the interval is refused.</summary>
    [Fact]
    public void AnUnreadableLedgerIsNotReplacedByANewOne()
    {
        var store = new OfflineOwningDayStore(_dir);
        store.AppendUsageInterval("kid", "fam", OwningDayLimitType.ScreenTime, Ten, Ten.AddMinutes(20));
        var file = Assert.Single(Directory.GetFiles(_dir));
        File.WriteAllText(file, "{ not json");

        Assert.Throws<IOException>(() => store.AppendUsageInterval("kid", "fam", OwningDayLimitType.ScreenTime, Ten.AddHours(1), Ten.AddHours(2)));
        Assert.Equal("{ not json", File.ReadAllText(file));
    }
}
