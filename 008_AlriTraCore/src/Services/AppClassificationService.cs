/*
 * Decides whether a foreground window or process counts as a game by combining user lists, a local
 * catalog, installed launcher games and path heuristics into a score. Classify checks vetoes in
 * order (own process, excluded, untracked, known non-game) before ComputeScore adds weighted
 * evidence, caps it at 100 and builds the result. Titles that count with real process context are
 * remembered per tracking user, so IsGame can answer repeat lookups without rescoring. Ambiguous
 * results are optionally reported, without awaiting, through the catalog report channel, and
 * consecutive duplicate windows are suppressed. Construction also removes any untracked or
 * excluded entries from the game lists.
 */
using System.Collections.Concurrent;
using AlriTra.Core.Contracts.Catalog;
using AlriTra.Core.Contracts.Classification;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Contracts.Services.AppData;
using AlriTra.Core.Contracts.Services.Game_Lunchers;
using AlriTra.Core.Services.Classification;

namespace AlriTra.Core.Services;

/// <summary>
/// Holds per-instance state (runtime recognition set, current tracking user, last reported key)
/// that is shared across calls to Classify, IsGame and RemoveApp.
/// </summary>
public class AppClassificationService : IAppClassificationService
{
    /// <summary>
    /// Weights that ComputeScore adds together; the sum is capped at 100, a score of 45 or more
    /// sets the tracking flag, and 75 also sets the hard action threshold.
    /// </summary>
    private const double CatalogExecutableScore = 85;
    private const double LauncherExecutableScore = 70;
    private const double StrongTitleMatchScore = 75;
    private const double WeakTitleMatchScore = 20;
    private const double ProcessNameMatchScore = 25;
    private const double LauncherTitleWithContextScore = 45;
    private const double LauncherTitleOnlyScore = 25;
    private const double LauncherBridgeUnderCatalogScore = 15;
    private const double LauncherBridgeUnderKnownPathScore = 45;
    /// <summary>
    /// Lower edge of the ambiguous report band, which runs from 30 up to but not including 45.
    /// </summary>
    private const double AmbiguousReportMinScore = 30;
    private readonly ICustomGameService _customGameService;
    private readonly ICurrentUserService _currentUserService;
    private readonly IExcludedAppsService _excludedAppsService;
    private readonly IGamesService _gamesService;
    private readonly IUntrackedGameService _untrackedGames;
    private readonly IGameLauncherService _gameLauncherService;
    private readonly ICatalogStore _catalogStore;
    private readonly IGameCatalogReportService? _catalogReportService;
    /// <summary>
    /// Set of display titles recognized as games in this session; the byte value is unused and keys
    /// compare case-insensitively.
    /// </summary>
    private readonly ConcurrentDictionary<string, byte> _runtimeRecognizedTitles = new(StringComparer.OrdinalIgnoreCase);
    private readonly object _runtimeRecognitionScopeLock = new();
    /// <summary>
    /// Tracking user that the runtime set belongs to; a different user id clears the set.
    /// </summary>
    private string _runtimeRecognitionTrackingUserId = string.Empty;
    /// <summary>
    /// Key of the last reported window, swapped atomically so only consecutive repeats are skipped.
    /// </summary>
    private string? _lastReportedWindowKey;
    /// <summary>
    /// Program Files folders with a trailing separator, so a root matches only whole folder names;
    /// empty results from GetFolderPath are dropped.
    /// </summary>
    private static readonly string[] InstallRootDirectories =
    [
        .. new[]
        {
            Environment.SpecialFolder.ProgramFiles,
            Environment.SpecialFolder.ProgramFilesX86
        }
        .Select(Environment.GetFolderPath)
        .Where(path => path.Length > 0)
        .Select(path => Path.TrimEndingDirectorySeparator(path) + Path.DirectorySeparatorChar)
    ];

    /// <summary>
    /// Path fragments of game library folders; any executable containing one counts as under an
    /// install root for publisher reporting.
    /// </summary>
    private static readonly string[] GameLibraryPathMarkers =
    [
        "\\steamapps\\common\\",
        "\\Epic Games\\",
        "\\XboxGames\\",
        "\\WindowsApps\\",
        "\\GOG Games\\"
    ];

    /// <summary>Constructs the classifier.</summary>
    /// <param name="catalogStore">Merged local catalog.</param>
    /// <param name="catalogReportService">Optional silent-learning report channel.</param>
    public AppClassificationService(
        ICustomGameService customGameService,
        IExcludedAppsService excludedAppsService,
        IGamesService gamesService,
        IUntrackedGameService untrackedGames,
        IGameLauncherService gameLauncherService,
        ICurrentUserService currentUserService,
        ICatalogStore catalogStore,
        IGameCatalogReportService? catalogReportService = null)
    {
        _customGameService = customGameService;
        _currentUserService = currentUserService;
        _excludedAppsService = excludedAppsService;
        _gamesService = gamesService;
        _untrackedGames = untrackedGames;
        _gameLauncherService = gameLauncherService;
        _catalogStore = catalogStore;
        _catalogReportService = catalogReportService;
        // Runs at construction, so the games and custom lists drop conflicting entries before the
        // first classification.
        AppDataCorrection();
    }

    /// <inheritdoc />
    public GameClassificationResult Classify(GameClassificationContext context)
    {
        // Checked first so a change of tracking user clears runtime recognitions before any
        // lookup.
        EnsureRuntimeRecognitionScope();

        if (SelfIdentityPolicy.IsOwnedProcess(context))
        {
            return GameClassificationResult.CreateFromScore(0, isExcluded: true, false, false, false);
        }

        // With neither a title nor a process name there is nothing to score, so a zero,
        // non-excluded result is returned.
        if (string.IsNullOrWhiteSpace(context.NormalizedWindowTitle) &&
            string.IsNullOrWhiteSpace(context.ProcessName))
        {
            return GameClassificationResult.CreateFromScore(0, false, false, false, false);
        }

        var displayTitle = context.NormalizedWindowTitle?.Trim() ?? string.Empty;
        var titleCandidates = AppNameParser.ExtractMatchCandidates(displayTitle, context.ProcessName);
        var normalizedTitle = AppNameParser.GetDisplayName(displayTitle, context.ProcessName);

        // Each veto path below also removes the title from the runtime set, so IsGame cannot keep
        // returning true from an earlier recognition.
        if (IsExcluded(context, titleCandidates, normalizedTitle))
        {
            _runtimeRecognizedTitles.TryRemove(normalizedTitle, out _);
            return GameClassificationResult.CreateFromScore(0, isExcluded: true, false, false, false);
        }

        if (IsUntracked(titleCandidates, normalizedTitle))
        {
            _runtimeRecognizedTitles.TryRemove(normalizedTitle, out _);
            return GameClassificationResult.CreateFromScore(0, false, isUntrackedOverride: true, false, false);
        }

        // Cached non-game names (websites, utilities, …) only apply when there is no
        // explicit user/custom game tracking; otherwise a single false learn would
        // permanently block any title that happens to share that name.
        if (!HasExplicitGameTracking(titleCandidates, normalizedTitle, context) &&
            IsKnownNonGame(titleCandidates, normalizedTitle))
        {
            _runtimeRecognizedTitles.TryRemove(normalizedTitle, out _);
            return GameClassificationResult.CreateFromScore(0, false, false, false, false);
        }

        var rawScore = ComputeScore(context, titleCandidates);
        // For example, a catalog executable (85), a strong title (75) and the process name bonus
        // (25) give 185, which is cut to 100.
        if (rawScore > 100)
        {
            rawScore = 100;
        }

        var result = GameClassificationResult.CreateFromScore(
            rawScore,
            false,
            false,
            rawScore >= 45,
            meetsHardActionThreshold: rawScore >= StrongTitleMatchScore);

        // Remembering happens before reporting; both work from the capped score.
        RememberRuntimeRecognition(normalizedTitle, context, result);
        MaybeReportAmbiguous(context, titleCandidates, rawScore, result);
        return result;
    }

    private bool IsExcluded(
        GameClassificationContext context,
        IReadOnlyList<string> titleCandidates,
        string displayTitle)
    {
        // Repeated here so the method gives the same answer when called on its own.
        if (SelfIdentityPolicy.IsOwnedProcess(context))
        {
            return true;
        }

        if (SelfIdentityPolicy.IdentifiesSelf(displayTitle) ||
            SelfIdentityPolicy.IdentifiesSelf(titleCandidates))
        {
            return true;
        }

        // The process name, each candidate and the display title are checked in turn; any single
        // hit excludes.
        if (!string.IsNullOrWhiteSpace(context.ProcessName) &&
            _excludedAppsService.Contains(context.ProcessName.Trim()))
        {
            return true;
        }

        foreach (var candidate in titleCandidates)
        {
            if (_excludedAppsService.Contains(candidate))
            {
                return true;
            }
        }

        return _excludedAppsService.Contains(displayTitle);
    }

    private bool IsUntracked(IReadOnlyList<string> titleCandidates, string displayTitle)
    {
        foreach (var candidate in titleCandidates)
        {
            if (_untrackedGames.Contains(candidate))
            {
                return true;
            }
        }

        return _untrackedGames.Contains(displayTitle);
    }

    /// <summary>
    /// Titles are uppercased and trimmed before the catalog lookup, so matching does not depend on
    /// case or surrounding spaces.
    /// </summary>
    private bool IsKnownNonGame(IReadOnlyList<string> titleCandidates, string displayTitle)
    {
        foreach (var candidate in titleCandidates)
        {
            if (_catalogStore.IsKnownNonGameTitle(NormalizeTitle(candidate)))
            {
                return true;
            }
        }

        return _catalogStore.IsKnownNonGameTitle(NormalizeTitle(displayTitle));
    }

    /// <summary>
    /// Only custom entries and executable evidence count here; the general games list is not
    /// consulted.
    /// </summary>
    private bool HasExplicitGameTracking(
        IReadOnlyList<string> titleCandidates,
        string displayTitle,
        GameClassificationContext context)
    {
        foreach (var candidate in titleCandidates)
        {
            if (_customGameService.Contains(candidate))
            {
                return true;
            }
        }

        if (_customGameService.Contains(displayTitle))
        {
            return true;
        }

        var normalizedExePath = NormalizePathOrNull(context.ExecutablePathNormalized);
        // Matches when the executable equals an installed game path or lies inside one as a
        // folder.
        if (normalizedExePath is not null && InstalledCatalogContainsExecutable(normalizedExePath))
        {
            return true;
        }

        var normalizedExe = NormalizeExecutable(context.ProcessName);
        return normalizedExe.Length > 0 && _catalogStore.IsExecutableKnownGame(normalizedExe);
    }

    private double ComputeScore(
        GameClassificationContext context,
        IReadOnlyList<string> titleCandidates)
    {
        double score = 0;

        var normalizedExePath = NormalizePathOrNull(context.ExecutablePathNormalized);
        var normalizedExe = NormalizeExecutable(context.ProcessName);
        var hasProcessIdentity = !string.IsNullOrWhiteSpace(context.ProcessName) ||
                                 !string.IsNullOrWhiteSpace(context.ExecutablePathNormalized);

        // Installed launcher evidence is weighted below catalog evidence, and the two are
        // exclusive: only the higher of 85 or 70 is added.
        var installedCatalogContainsExe = normalizedExePath is not null &&
                                        InstalledCatalogContainsExecutable(normalizedExePath);
        var catalogContainsExe = normalizedExe.Length > 0 &&
                                 _catalogStore.IsExecutableKnownGame(normalizedExe);

        if (catalogContainsExe)
        {
            score += CatalogExecutableScore;
        }
        else if (installedCatalogContainsExe)
        {
            score += LauncherExecutableScore;
        }

        var hasStrongTitle = false;
        var hasWeakTitle = false;
        // All candidates are scanned; any strong match wins over weak ones, and only one title
        // bonus is added.
        foreach (var candidate in titleCandidates)
        {
            if (HasStrongTitleMatch(candidate))
            {
                hasStrongTitle = true;
            }
            else if (HasWeakTitleMatch(candidate))
            {
                hasWeakTitle = true;
            }
        }

        if (hasStrongTitle)
        {
            score += StrongTitleMatchScore;
        }
        else if (hasWeakTitle)
        {
            score += WeakTitleMatchScore;
        }

        // Because a catalog executable also satisfies this test, catalog evidence effectively
        // contributes 85 plus 25.
        if (normalizedExe.Length > 0 &&
            (HasProcessInLocalLists(normalizedExe) || _catalogStore.IsExecutableKnownGame(normalizedExe)))
        {
            score += ProcessNameMatchScore;
        }

        var launcherTitleMatch = titleCandidates.Any(_gameLauncherService.ContainsTitle);
        if (launcherTitleMatch)
        {
            // A launcher title with a process name or path adds 45, which alone reaches the
            // tracking threshold; a bare title adds 25.
            score += hasProcessIdentity
                ? LauncherTitleWithContextScore
                : LauncherTitleOnlyScore;
        }

        // This bonus and the next can both apply, adding 15 and 45 for a bridge process inside an
        // installed game folder under a library path.
        if (installedCatalogContainsExe &&
            IsLauncherBridgeProcess(context.ProcessName, displayTitleFrom(context)))
        {
            score += LauncherBridgeUnderCatalogScore;
        }

        // Launcher bridge running from a known game library install path.
        if (normalizedExePath is not null &&
            IsLauncherBridgeProcess(context.ProcessName, displayTitleFrom(context)) &&
            LooksLikeGameInstallPath(normalizedExePath))
        {
            score += LauncherBridgeUnderKnownPathScore;
        }

        // Ambiguous titles without catalog executable evidence are capped
        // just below the tracking threshold.
        if (hasWeakTitle && !hasStrongTitle)
        {
            var hasCatalogEvidence = installedCatalogContainsExe ||
                                     catalogContainsExe;
            // For example, a weak title (20) with a launcher title match and process context (45)
            // gives 65, but without catalog evidence it drops to 44 and does not count.
            if (!hasCatalogEvidence && (!hasProcessIdentity || launcherTitleMatch))
            {
                score = Math.Min(score, 44);
            }
        }

        return score;
    }

    /// <summary>
    /// Recomputes the trimmed window title that Classify uses for display, so ComputeScore does not
    /// need it passed in.
    /// </summary>
    private static string displayTitleFrom(GameClassificationContext context) =>
        context.NormalizedWindowTitle?.Trim() ?? string.Empty;

    private bool HasStrongTitleMatch(string candidate)
    {
        // Strong and weak matches run the same three lookups and differ only by the weak-name
        // test, so a candidate can be at most one of them.
        if (WeakGameNamePolicy.IsWeakName(candidate))
        {
            return false;
        }

        var normalized = NormalizeTitle(candidate);
        return _gamesService.Contains(candidate) ||
               _customGameService.Contains(candidate) ||
               _catalogStore.IsKnownGameTitle(normalized);
    }

    private bool HasWeakTitleMatch(string candidate)
    {
        if (!WeakGameNamePolicy.IsWeakName(candidate))
        {
            return false;
        }

        var normalized = NormalizeTitle(candidate);
        return _gamesService.Contains(candidate) ||
               _customGameService.Contains(candidate) ||
               _catalogStore.IsKnownGameTitle(normalized);
    }

    /// <summary>
    /// Takes the uppercased executable name, so it matches list entries by process name rather than
    /// by title.
    /// </summary>
    private bool HasProcessInLocalLists(string normalizedProcessName) =>
        _gamesService.Contains(normalizedProcessName) ||
        _customGameService.Contains(normalizedProcessName);

    private void MaybeReportAmbiguous(
        GameClassificationContext context,
        IReadOnlyList<string> titleCandidates,
        double score,
        GameClassificationResult result)
    {
        if (_catalogReportService is null)
        {
            return;
        }

        // Report titles that count as game without a strong score, or that land
        // in the ambiguous band.
        if (string.IsNullOrWhiteSpace(context.ProcessName))
        {
            return;
        }

        // Passes when the result counts as a game but scores below 75, or when the score is from
        // 30 to 44.
        if (!(result.CountsTowardTrackedGameTime && score < StrongTitleMatchScore) &&
            !(score >= AmbiguousReportMinScore && score < 45))
        {
            return;
        }

        // Uses the executable path when known, else the process name, after a pipe, e.g.
        // "Title|C:\Games\game.exe".
        var windowKey = context.NormalizedWindowTitle + "|" + (context.ExecutablePathNormalized ?? context.ProcessName);
        // The exchange stores the new key even if a later check returns without reporting, so the
        // same window is not reconsidered on its next call.
        if (string.Equals(
                Interlocked.Exchange(ref _lastReportedWindowKey, windowKey),
                windowKey,
                StringComparison.Ordinal))
        {
            return;
        }

        var rawProcessName = context.ProcessName;
        if (NonGameHostPolicy.IsNonGameHost(rawProcessName, context.ExecutablePathNormalized))
        {
            return;
        }

        var reportTitle = GetReportableTitle(titleCandidates, rawProcessName);
        if (reportTitle is null)
        {
            return;
        }

        // The returned task is discarded, so a slow or failing report does not delay or throw from
        // classification.
        _ = _catalogReportService.ReportAsync(new CatalogAppReportRequest
        {
            WindowTitle = reportTitle,
            ExecutableName = Path.GetFileName(context.ExecutablePathNormalized ?? rawProcessName),
            PublisherDirectory = ExtractPublisherDirectory(context.ExecutablePathNormalized)
        });
    }

    private string? GetReportableTitle(IReadOnlyList<string> titleCandidates, string processName)
    {
        // Multi-segment titles are dropped and the rest sorted shortest first, so the tightest
        // matching name is reported.
        var ordered = titleCandidates
            .Where(candidate => !AppNameParser.IsMultiSegmentTitle(candidate))
            .OrderBy(candidate => candidate.Length)
            .ToList();

        var strongMatch = ordered.FirstOrDefault(candidate =>
            HasStrongTitleMatch(candidate) || HasWeakTitleMatch(candidate));
        if (strongMatch is not null)
        {
            return strongMatch;
        }

        var launcherMatch = ordered.FirstOrDefault(_gameLauncherService.ContainsTitle);
        var launcherTitle = launcherMatch is null ? null : GetInstalledGameNameFor(launcherMatch);

        // Falls back to a shareable form of the process name when no candidate matches a list or
        // launcher title.
        return launcherTitle ?? AppNameParser.GetShareableProcessName(processName);
    }

    private string? GetInstalledGameNameFor(string launcherMatch)
    {
        var installedGames = _gameLauncherService
            .GetInstalledGamesNames()
            .Where(name => !string.IsNullOrWhiteSpace(name))
            .Select(name => name.Trim())
            .ToList();

        // If an installed name contains the match, the match itself is returned; otherwise the
        // longest installed name for which StartsWithGameName holds, or null when none does.
        if (installedGames.Any(name => name.Contains(launcherMatch, StringComparison.OrdinalIgnoreCase)))
        {
            return launcherMatch;
        }

        return installedGames
            .Where(name => Game_launchers.GameLauncherService.StartsWithGameName(launcherMatch, name))
            .MaxBy(name => name.Length);
    }

    // The parent directory name is only reported for executables under a known install root.
    private static string? ExtractPublisherDirectory(string? executablePathNormalized)
    {
        if (string.IsNullOrWhiteSpace(executablePathNormalized) || !IsUnderInstallRoot(executablePathNormalized))
        {
            return null;
        }

        try
        {
            // Yields the executable's immediate folder, e.g. "C:\Program
            // Files\Studio\bin\game.exe" reports "bin".
            var parent = Path.GetDirectoryName(executablePathNormalized);
            if (string.IsNullOrWhiteSpace(parent))
            {
                return null;
            }

            return new DirectoryInfo(parent).Name;
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// True when the path starts with a Program Files root or contains a library folder marker.
    /// </summary>
    private static bool IsUnderInstallRoot(string executablePath) =>
        InstallRootDirectories.Any(root => executablePath.StartsWith(root, StringComparison.OrdinalIgnoreCase)) ||
        GameLibraryPathMarkers.Any(marker => executablePath.Contains(marker, StringComparison.OrdinalIgnoreCase));

    /// <summary>
    /// The installed paths are read again on every call and compared against the given full path.
    /// </summary>
    private bool InstalledCatalogContainsExecutable(string normalizedExePath)
    {
        foreach (var path in _gameLauncherService.GetInstalledGamesPaths())
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                continue;
            }

            var normalized = NormalizePathOrNull(path);
            if (normalized is null)
            {
                continue;
            }

            if (string.Equals(normalized, normalizedExePath, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            var root = normalized.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            // Appending a separator before the prefix test keeps "C:\Games\Foo" from matching
            // "C:\Games\FooBar\x.exe".
            if (normalizedExePath.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase) ||
                normalizedExePath.StartsWith(root + Path.AltDirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
        }

        return false;
    }

    private static string? NormalizePathOrNull(string? path)
    {
        if (string.IsNullOrWhiteSpace(path))
        {
            return null;
        }

        try
        {
            // Resolves relative segments so prefix comparisons work; if the path cannot be
            // resolved, the trimmed input is used as is.
            return Path.GetFullPath(path.Trim());
        }
        catch
        {
            return path.Trim();
        }
    }

    private static string NormalizeExecutable(string? processName)
    {
        if (string.IsNullOrWhiteSpace(processName))
        {
            return string.Empty;
        }

        // Strips folder and extension and uppercases, e.g. " C:\x\Game.exe " becomes "GAME"; blank
        // input gives empty, which callers treat as no executable.
        return Path.GetFileNameWithoutExtension(processName.Trim()).ToUpperInvariant();
    }

    private static string NormalizeTitle(string? value)
    {
        return string.IsNullOrWhiteSpace(value) ? string.Empty : value.Trim().ToUpperInvariant();
    }

    private static bool IsLauncherBridgeProcess(string processName, string normalizedWindowTitle)
    {
        // Joins the process name and title so a keyword in either one marks the process as a
        // launcher, bootstrapper or updater.
        var blob = (processName + " " + normalizedWindowTitle).Trim();
        if (string.IsNullOrWhiteSpace(blob))
        {
            return false;
        }

        return blob.Contains("launcher", StringComparison.OrdinalIgnoreCase) ||
               blob.Contains("bootstrap", StringComparison.OrdinalIgnoreCase) ||
               blob.Contains("updater", StringComparison.OrdinalIgnoreCase);
    }

    private static bool LooksLikeGameInstallPath(string normalizedExecutablePath)
    {
        if (string.IsNullOrWhiteSpace(normalizedExecutablePath))
        {
            return false;
        }

        // Forward slashes are turned into backslashes so the markers match either separator;
        // markers without a trailing separator match any folder starting with that text.
        var p = normalizedExecutablePath.Replace('/', '\\');
        return p.Contains("\\gog galaxy\\games\\", StringComparison.OrdinalIgnoreCase) ||
               p.Contains("\\steamapps\\common\\", StringComparison.OrdinalIgnoreCase) ||
               p.Contains("\\epic games\\", StringComparison.OrdinalIgnoreCase) ||
               p.Contains("\\riot games\\", StringComparison.OrdinalIgnoreCase) ||
               p.Contains("\\battle.net\\", StringComparison.OrdinalIgnoreCase) ||
               p.Contains("\\blizzard entertainment\\", StringComparison.OrdinalIgnoreCase) ||
               p.Contains("\\world of warcraft\\", StringComparison.OrdinalIgnoreCase) ||
               p.Contains("\\overwatch\\", StringComparison.OrdinalIgnoreCase) ||
               p.Contains("\\diablo", StringComparison.OrdinalIgnoreCase) ||
               p.Contains("\\starcraft", StringComparison.OrdinalIgnoreCase) ||
               p.Contains("\\hearthstone\\", StringComparison.OrdinalIgnoreCase) ||
               p.Contains("\\electronic arts\\", StringComparison.OrdinalIgnoreCase) ||
               p.Contains("\\origin games\\", StringComparison.OrdinalIgnoreCase);
    }

    private void RememberRuntimeRecognition(
        string normalizedWindowTitle,
        GameClassificationContext context,
        GameClassificationResult result)
    {
        // Title-only lookups such as IsGame never add or remove entries, so only classifications
        // with process context shape the runtime set.
        if (!HasContextSignals(context))
        {
            return;
        }

        // A non-counting result removes a previously remembered title, so the set follows the
        // latest classification.
        if (!result.CountsTowardTrackedGameTime || result.IsExcluded || result.IsUntrackedOverride)
        {
            _runtimeRecognizedTitles.TryRemove(normalizedWindowTitle, out _);
            return;
        }

        _runtimeRecognizedTitles.TryAdd(normalizedWindowTitle, 0);
    }

    private static bool HasContextSignals(GameClassificationContext context)
    {
        return !string.IsNullOrWhiteSpace(context.ProcessName)
               || !string.IsNullOrWhiteSpace(context.ExecutablePathNormalized)
               || context.ProcessId is not null;
    }

    /// <summary>
    /// Determines whether a window title represents a game.
    /// Evaluates explicit exclusions, untracked overrides, custom local entries,
    /// curated catalog matches, and runtime inference (same session only) before defaulting to false.
    /// </summary>
    public bool IsGame(string windowTitle)
    {
        EnsureRuntimeRecognitionScope();

        // A null title is treated as empty and returns false.
        var title = windowTitle?.Trim() ?? string.Empty;
        if (string.IsNullOrWhiteSpace(title))
        {
            return false;
        }

        // Uses the same display-name normalization as Classify, so set keys written there are
        // found here.
        var normalizedTitle = AppNameParser.GetDisplayName(title, null);
        if (_runtimeRecognizedTitles.ContainsKey(normalizedTitle))
        {
            return true;
        }

        // No process context is passed, so this call neither reports nor adds to the runtime set.
        var result = Classify(new GameClassificationContext(title, null, null, null));
        return result.CountsTowardTrackedGameTime;
    }

    /// <summary>
    /// Manually registers an application as a local custom game entry.
    /// Disallowed if the title is explicitly blocked by the user exclusions filter.
    /// </summary>
    public void AddApp(string windowTitle)
    {
        // Null or empty titles, excluded titles and titles naming this application are ignored;
        // otherwise the title goes to both the custom and games lists.
        if (!string.IsNullOrEmpty(windowTitle) &&
            !_excludedAppsService.Contains(windowTitle) &&
            !SelfIdentityPolicy.IdentifiesSelf(windowTitle))
        {
            _customGameService.Add(windowTitle);
            _gamesService.Add(windowTitle);
        }
    }

    /// <summary>
    /// Removes an existing user-defined custom game registration.
    /// </summary>
    public void RemoveApp(string windowTitle)
    {
        // Only custom entries and titles that currently classify as a game are removed; a custom
        // entry with a weak name never classifies as one. An excluded or untracked title leaves
        // its list entries in place.
        if (_customGameService.Contains(windowTitle) || IsGame(windowTitle))
        {
            // Cleared so IsGame does not keep answering true from the runtime set after removal.
            var normalized = AppNameParser.GetDisplayName(windowTitle, null);
            _runtimeRecognizedTitles.TryRemove(normalized, out _);

            _gamesService.Remove(windowTitle);
            _customGameService.Remove(windowTitle);
        }
    }

    private void AppDataCorrection()
    {
        // Entries listed as untracked or excluded are removed from both game lists so the lists do
        // not contradict each other.
        var entriesToRemove = _untrackedGames.Get().Union(_excludedAppsService.Get());
        _gamesService.RemoveRange(entriesToRemove);
        _customGameService.RemoveRange(entriesToRemove);
    }

    private void EnsureRuntimeRecognitionScope()
    {
        // A null or blank user id maps to empty, which is a scope of its own.
        var trackingUserId = _currentUserService.GetTrackingUserId()?.Trim() ?? string.Empty;
        // Unlocked fast path; the lock and second comparison below make sure only one caller
        // clears the set for a given user change.
        if (string.Equals(_runtimeRecognitionTrackingUserId, trackingUserId, StringComparison.Ordinal))
        {
            return;
        }

        lock (_runtimeRecognitionScopeLock)
        {
            if (string.Equals(_runtimeRecognitionTrackingUserId, trackingUserId, StringComparison.Ordinal))
            {
                return;
            }

            // Cleared before the new id is stored, so recognitions from the previous user do not
            // carry over.
            _runtimeRecognizedTitles.Clear();
            _runtimeRecognitionTrackingUserId = trackingUserId;
        }
    }
}
