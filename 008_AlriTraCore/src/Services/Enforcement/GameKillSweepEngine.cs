/*
 * Picks which processes in a snapshot a sweep should terminate, without touching any process
 * itself. The caller supplies the snapshot, the catalog and confirmed-tracked executable paths,
 * and a classifier delegate. Each process must clear the name exemptions and the classifier's
 * exclusion and override flags. It is then killed if its executable is a confirmed game, or
 * otherwise if the classifier reports the hard-action threshold.
 */
using System;
using AlriTra.Core.Contracts.Classification;
using AlriTra.Core.Services.Classification;
using System.Collections.Generic;
using System.IO;

namespace AlriTra.Core.Services.Enforcement
{
    /// <summary>
    /// One running process in a sweep snapshot.
    /// </summary>
    public readonly record struct RunningProcessSnapshot(
        int ProcessId,
        string ProcessName,
        string? ExecutablePathNormalized);

    /// <summary>
    /// Pure target selection for <see cref="AlriTraService.KillUnwantedProcessesAsync"/>.
    /// </summary>
    public static class GameKillSweepEngine
    {
        /// <summary>
        /// Case-insensitive copy of the owned process names, built once, so a name differing only
        /// in case is still exempt.
        /// </summary>
        private static readonly HashSet<string> ProtectedProcessNames =
            new(SelfIdentityPolicy.OwnedProcessNames, StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Returns PIDs in snapshot order; an empty snapshot yields an empty list, and a PID listed
        /// twice is added twice.
        /// </summary>
        public static IReadOnlyList<int> SelectProcessIdsToKill(
            IEnumerable<RunningProcessSnapshot> processes,
            IReadOnlySet<string> catalogExecutablePaths,
            IReadOnlySet<string> confirmedTrackedExecutablePaths,
            Func<GameClassificationContext, GameClassificationResult> classify)
        {
            var idsToKill = new List<int>();

            foreach (var process in processes)
            {
                // Name-based exemptions are checked before the classifier, so these processes are
                // never classified or killed.
                if (ProtectedProcessNames.Contains(process.ProcessName)
                    || NonGameHostPolicy.IsBrowserOrShellProcess(process.ProcessName))
                {
                    continue;
                }

                // The process name fills both name slots; a process with no known path passes null
                // and can still be killed on the threshold.
                var classification = new GameClassificationContext(
                    process.ProcessName,
                    process.ProcessName,
                    process.ExecutablePathNormalized,
                    (uint)process.ProcessId);

                var result = classify(classification);
                // Exclusion or an untracked override vetoes the kill even for an executable in the
                // catalog.
                if (!IsKillableAfterClassification(result))
                {
                    continue;
                }

                // A confirmed game is killed whatever the classifier's threshold result; the
                // continue keeps it from being added twice.
                if (IsConfirmedGameExecutable(
                        process.ExecutablePathNormalized,
                        catalogExecutablePaths,
                        confirmedTrackedExecutablePaths))
                {
                    idsToKill.Add(process.ProcessId);
                    continue;
                }

                if (result.MeetsHardActionThreshold)
                {
                    idsToKill.Add(process.ProcessId);
                }
            }

            return idsToKill;
        }

        /// <summary>
        /// Same confirmed-or-threshold rule as the sweep, for a single process; exclusion and
        /// override flags are not checked here.
        /// </summary>
        public static uint? SelectPidForEnforcement(
            GameClassificationResult result,
            uint processId,
            bool isConfirmedGame)
        {
            if (isConfirmedGame || result.MeetsHardActionThreshold)
            {
                return processId;
            }

            return null;
        }

        /// <summary>
        /// A null or blank path is never confirmed, so such processes fall back to the threshold
        /// test.
        /// </summary>
        public static bool IsConfirmedGameExecutable(
            string? executablePathNormalized,
            IReadOnlySet<string> catalogExecutablePaths,
            IReadOnlySet<string> confirmedTrackedExecutablePaths)
        {
            if (string.IsNullOrWhiteSpace(executablePathNormalized))
            {
                return false;
            }

            if (confirmedTrackedExecutablePaths.Contains(executablePathNormalized))
            {
                return true;
            }

            return CatalogContainsExecutable(catalogExecutablePaths, executablePathNormalized);
        }

        private static bool IsKillableAfterClassification(GameClassificationResult result)
        {
            if (result.IsExcluded)
            {
                return false;
            }

            if (result.IsUntrackedOverride)
            {
                return false;
            }

            return true;
        }

        public static bool CatalogContainsExecutable(
            IReadOnlySet<string> catalogExecutablePaths,
            string normalizedExecutablePath)
        {
            // Exact membership uses the set's own comparer; the loop below compares prefixes
            // ordinal ignore-case.
            if (catalogExecutablePaths.Contains(normalizedExecutablePath))
            {
                return true;
            }

            // Each entry is also treated as a directory: "C:\Games\Foo\" becomes "C:\Games\Foo"
            // and matches "C:\Games\Foo\bin\a.exe". The separator appended below stops it from
            // matching "C:\Games\FooBar\a.exe".
            foreach (var catalogPath in catalogExecutablePaths)
            {
                if (string.IsNullOrWhiteSpace(catalogPath))
                {
                    continue;
                }

                var catalogParent = catalogPath.TrimEnd(
                    Path.DirectorySeparatorChar,
                    Path.AltDirectorySeparatorChar);
                if (normalizedExecutablePath.StartsWith(
                        catalogParent + Path.DirectorySeparatorChar,
                        StringComparison.OrdinalIgnoreCase)
                    || normalizedExecutablePath.StartsWith(
                        catalogParent + Path.AltDirectorySeparatorChar,
                        StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
