using AlriTra.Contracts.Services;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Contracts.Services.V2;
using AlriTra.AppTests.ViewModels;
using AlriTra.Services;
using AlriTra.Services.Warnings;
using AlriTra.Tests.Jobs;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace AlriTra.AppTests.Services;

/// <summary>
/// Tests in one xUnit collection share the BackendFixture and never run in parallel with each
/// other.
/// </summary>
[Collection("Backend")]
public class ScreenTimeWarningsTests(BackendFixture backend)
{
    /// <summary>
    /// On the child's device the limits' Enforcement reaches the screen warnings as the tracker
    /// hands it on: "Warning" warns within the lead time and lets the limit pass with a notice;
    /// "ForceShutdown" logs the child off at the limit.
    /// </summary>
    [Fact]
    public async Task TheChildsLimitsDecideBetweenAWarningAndALogoff()
    {
        // The same flow runs once per Enforcement value, each time with a fresh child and family.
        var warned = await RunAsync("Warning");
        Assert.Contains("ShowCriticalWarningWithRequestMoreTimeAsync: 4 minutes left of screen time. , ScreenTime", warned);
        Assert.Contains("ShowCustomNotification: Screen time limit of 1 hours has been reached.", warned);
        Assert.DoesNotContain(warned, call => call.StartsWith("ShutDownMachine"));

        var forced = await RunAsync("ForceShutdown");
        Assert.Contains("ShowCriticalWarningWithRequestMoreTimeAsync: 4 minutes left of screen time. You will be logged out if the limit is reached., ScreenTime", forced);
        Assert.Contains("ShutDownMachine: SCREEN_SHUTDOWN_OUT_OF_TIME_LIMIT, Screen time limit of 1 hours has been reached., True, ScreenTime", forced);
    }

    /// <summary>The notification and logoff calls while 56 and then 61 minutes of a 60 minute limit are used.</summary>
    private async Task<List<string>> RunAsync(string enforcement)
    {
        // A random suffix keeps each run's child apart from others on the shared backend.
        var child = "wren-" + Guid.NewGuid().ToString("N")[..8];
        var familyId = Guid.NewGuid().ToString();
        using var core = await backend.SignInAsMemberAsync(child, familyId, [child]);
        var user = core.GetRequiredService<ICurrentUserService>();
        // The limit is stored for today's local weekday, so the 60 minutes apply on whatever day
        // the test runs.
        await backend.StoreAsync(core, $"v2/settings/{familyId}/members/{child}/usage-limits", $$"""
            {"isEnabled":true,"enforcement":"{{enforcement}}","usageLimitByDay":[{"day":"{{DateTime.Now.DayOfWeek}}","screenTime":{"timeLimitMinutes":60} } ]}
            """);

        var windows = new WindowsParts();
        var calls = new List<string>();
        var limits = await core.GetRequiredService<IUsageLimitsProvider>().GetUsageLimitsAsync(user.GetUserId(), user.GetFamilyId(), user.GetFamilyUserId());
        // Both services get the same settings object, so the enforcement this sync writes is what
        // the warnings service reads.
        ActivatorUtilities.CreateInstance<EnforcementSettingsSyncService>(core, (IUsageSettingsService)windows).SyncFromUsageWarnings(limits.Warnings);
        var warnings = ActivatorUtilities.CreateInstance<ScreenTimeWarningsService>(core, (IUsageSettingsService)windows,
            WindowsParts.Recorded<IApplicationService>(calls), WindowsParts.Recorded<IAppNotificationService>(calls), WindowsParts.Recorded<IFullscreenNotificationService>(calls));

        // With 56 of 60 minutes used, 4 are left, which lies inside the lead time and triggers the
        // "4 minutes left" warning.
        warnings.ValidateScreenTimeWarning(TimeSpan.FromMinutes(60), TimeSpan.FromMinutes(56));
        // With 61 of 60 minutes used, the limit is passed, so the notice or the logoff follows.
        warnings.ValidateScreenTimeWarning(TimeSpan.FromMinutes(60), TimeSpan.FromMinutes(61));
        return calls;
    }
}
