using System.Diagnostics;
using System.IO.Abstractions;
using System.IO.Abstractions.TestingHelpers;
using AlriTra.Core;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Contracts.Services.Game_Lunchers;
using AlriTra.Core.Models.Usage;
using AlriTra.Services;
using AlriTra.Tests.Jobs;
using ApplicationInsights;
using ApplicationInsights.Core.Interfaces;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace AlriTra.AppTests.Services;

public class GameKillSweepServiceTests
{
    /// <summary>
    /// Three running processes sit in a game's install folder: the game, a browser and the app
    /// itself. Blocked under forced enforcement (or by a break), the sweep closes only the game;
    /// in warning mode or unblocked it closes nothing.
    /// </summary>
    [Fact]
    public void BlockedSweepClosesTheGameButNotTheAppOrTheBrowser()
    {
        // This temporary folder is the install folder that LaunchersFake reports for the game.
        var folder = Directory.CreateTempSubdirectory("MyGame").FullName;
        var running = new[] { "mygame", "chrome", "AlriTra" }.Select(name =>
        {
            // Each copy of /bin/sleep runs from the folder under its own name. This needs a system
            // that has /bin/sleep.
            File.Copy("/bin/sleep", Path.Combine(folder, name));
            // Sleeping 60 s keeps every process alive past the sweep; the finally block kills
            // them.
            return Process.Start(Path.Combine(folder, name), "60");
        }).ToArray();
        using var provider = CoreHost.AddAppSuppliedServices(new ServiceCollection().AddCoreServices().AddApplicationInsights())
            .AddSingleton<IFileSystem>(new MockFileSystem())
            .AddSingleton<IGameLauncherService>(new LaunchersFake(folder))
            .AddSingleton<IProcessExecutablePathResolver, ProcExecutablePath>()
            .BuildServiceProvider();
        var kills = new KillRecorder();
        using var sweep = new GameKillSweepService(kills, new ActiveWindowFake(), provider.GetRequiredService<IAppClassificationService>(),
            provider.GetRequiredService<IGameLauncherService>(), provider.GetRequiredService<IProcessExecutablePathResolver>(), provider.GetRequiredService<ILoggerService>());
        (IReadOnlyList<int> Ids, ActivityType Type, string Message) Next()
        {
            // This waits up to 10 s for the sweep to report a kill, then takes the oldest one.
            Assert.True(SpinWait.SpinUntil(() => !kills.Kills.IsEmpty, 10000));
            kills.Kills.TryDequeue(out var kill);
            return kill;
        }

        try
        {
            // Blocked but not forced (warning mode), so nothing is closed.
            sweep.SetBlocked(true, isForceEnforcement: false);
            sweep.RunSweepNow();
            Assert.Empty(kills.Kills);

            // No RunSweepNow here: the forced block starts the sweep itself, and Next waits for
            // it.
            sweep.SetBlocked(true, isForceEnforcement: true);
            var kill = Next();
            Assert.Contains(running[0].Id, kill.Ids);
            // The browser and the app's own process are spared, even though they share the game's
            // folder.
            Assert.DoesNotContain(running[1].Id, kill.Ids);
            Assert.DoesNotContain(running[2].Id, kill.Ids);
            Assert.Equal((ActivityType.GAME_SHUTDOWN_OUT_OF_TIME_LIMIT, "Game time limit has been reached."), (kill.Type, kill.Message));

            sweep.SetBlocked(false, isForceEnforcement: true);
            sweep.RunSweepNow();
            Assert.Empty(kills.Kills);

            // A break blocks on its own and carries its own message.
            sweep.SetBreakBlocked(true);
            Assert.Equal("Break time has started. Your game will be closed.", Next().Message);
        }
        finally
        {
            foreach (var process in running)
            {
                process.Kill();
            }

            // The recursive delete also removes the copied executables.
            Directory.Delete(folder, true);
        }
    }
}
