using AlriTra.Core.Contracts.Classification;
using AlriTra.Core.Services.Enforcement;
using Xunit;

namespace AlriTra.Tests.Core;

public class GameKillSweepTests
{
    [Fact]
    public void SweepKillsConfirmedOrStronglyClassifiedGamesButNeverOwnBrowserOrShellProcesses()
    {
        // The trailing slash keeps this folder from matching "/games/foobar/", so process 11 is
        // judged only by its score of 60.
        var catalog = new HashSet<string> { "/games/foo/" };
        var tracked = new HashSet<string> { "/apps/tracked.exe" };
        var processes = new RunningProcessSnapshot[]
        {
            new(1, "AlriTra", "/games/foo/AlriTra.exe"),
            new(2, "AlriTra.Tray", null),
            new(3, "chrome", "/games/foo/chrome.exe"),
            new(4, "explorer", null),
            new(5, "game", "/games/foo/bin/game.exe"),
            new(6, "tracked", "/apps/tracked.exe"),
            new(7, "strong", null),
            new(8, "medium", null),
            new(9, "excluded", "/games/foo/excluded.exe"),
            new(10, "untracked", "/games/foo/untracked.exe"),
            new(11, "sibling", "/games/foobar/sibling.exe"),
        };
        var classified = new List<string>();

        var killed = GameKillSweepEngine.SelectProcessIdsToKill(processes, catalog, tracked, context =>
        {
            classified.Add(context.ProcessName!);
            var score = context.ProcessName switch { "strong" => 80, "medium" or "sibling" => 60, _ => 10 };
            return GameClassificationResult.CreateFromScore(
                score,
                isExcluded: context.ProcessName == "excluded",
                isUntrackedOverride: context.ProcessName == "untracked",
                countsTowardTrackedGameTime: score >= 45,
                meetsHardActionThreshold: score >= 75);
        });

        // 5 lies under the catalog folder, 6 is a tracked path and 7 scores 80 against the hard
        // threshold of 75. 8 and 11 reach only 60, and 9 and 10 are held back by their exclusion
        // and untracked override.
        Assert.Equal(new[] { 5, 6, 7 }, killed);
        // Own, browser and shell processes are dropped before classification, even when the path
        // lies in a catalog folder, as chrome's does.
        Assert.DoesNotContain(classified, name => name is "AlriTra" or "AlriTra.Tray" or "chrome" or "explorer");
    }
}
