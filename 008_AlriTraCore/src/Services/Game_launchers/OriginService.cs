/*
 * Finds EA and Origin games installed on this machine and returns them as a set of name and
 * executable pairs. Candidate folders come from EA Desktop and Origin registry keys under HKLM
 * WOW6432Node, from subfolders of Program Files\Electronic Arts and from Origin's LocalContent
 * folder. Each candidate goes through AddEAGame, which lists the folder's executables recursively,
 * removes those matching exclusion rules, and picks one through FindMainExecutable. Results
 * collect in a static set that is cleared at the start of each search, and errors at each level
 * are logged without stopping the scan.
 */
using System.Runtime.Versioning;
using ApplicationInsights.Core.Interfaces;
using AlriTra.Core.Contracts.Services.Game_Lunchers;
using AlriTra.Core.Models;
using Microsoft.Win32;

namespace AlriTra.Core.Services.Game_launchers;

public class OriginService : IOriginService
{
    private readonly ILoggerService _loggerService;

    public OriginService(ILoggerService loggerService)
    {
        _loggerService = loggerService;
    }

    /// <summary>
    /// Static, so every instance shares it. SearchOriginGames returns this same object, and the
    /// next search clears it, which also empties any set returned earlier.
    /// </summary>
    private static HashSet<InstalledGame> GameNames { get; set; } = [];

    /// <summary>
    /// Each keyword is matched as a substring of the lowercased file name without extension. For
    /// example, "Prologue.exe" contains "log" and is excluded.
    /// </summary>
    private static readonly List<string> _nonGameExeKeywords =
    [
        "setup", "install", "installer", "update", "updater", "crash", "report", "bugreport",
        "helper", "service", "agent", "monitor", "watchdog", "runtime", "diagnostic",
        "log", "debug", "telemetry", "uninstall", "uninst", "install", "patch"
    ];

    /// <summary>
    /// Each entry is matched case-insensitively anywhere in the full path, so "Anti-Cheat\\"
    /// excludes every executable under a folder with that name.
    /// </summary>
    private static readonly List<string> _nonGameExePaths =
    [
        "__Installer\\setup.exe","__Installer\\installer.exe","__Installer\\installerdata.exe","__Installer\\uninstall.exe","__Installer\\vcredist.exe","__Installer\\vcredist_x64.exe",
        "\\Support\\CrashReporter.exe","\\Support\\Helper.exe","\\Support\\ReportBug.exe","\\Support\\Diagnostics.exe","\\Support\\LogCollector.exe","\\Support\\Telemetry.exe",
        "\\Tools\\Installer.exe","\\Tools\\Updater.exe","\\Tools\\Patcher.exe","\\Tools\\Verifier.exe","\\Tools\\DownloadManager.exe","\\Tools\\Runtime.exe",
        "Anti-Cheat\\","EasyAntiCheat\\EasyAntiCheat_Setup.exe","BattleEye\\BEClient_x64.exe","\\Support\\repair.exe","\\Support\\cleanup.exe","EAAnticheatInstaller.exe"
    ];

    /// <summary>
    /// Searches EA Desktop and Origin installations for game executables
    /// </summary>
    /// <returns>HashSet of game names and their installation paths</returns>
    [SupportedOSPlatform("windows")]
    public HashSet<InstalledGame> SearchOriginGames()
    {
        try
        {
            GameNames.Clear();

            // Search EA Desktop games (formerly Origin)
            var eaDesktopPath = GetEADesktopPath();
            // The EA Desktop scan runs only when GetEADesktopPath finds an existing client folder.
            // Otherwise its registry keys and Program Files folders are not checked at all.
            if (!string.IsNullOrEmpty(eaDesktopPath))
            {
                SearchEADesktopGames(eaDesktopPath);
            }

            // Search regular Origin games
            var originPath = GetOriginPath();
            // The Origin scan is gated the same way, on GetOriginPath returning an existing
            // folder.
            if (!string.IsNullOrEmpty(originPath))
            {
                SearchOriginClientGames(originPath);
            }

            return GameNames;
        }
        catch (Exception ex)
        {
            _loggerService.LogException(ex);
            return GameNames;
        }
    }

    /// <summary>
    /// Searches EA Desktop games by examining registry and known patterns
    /// </summary>
    /// <param name="eaDesktopPath">EA Desktop installation path</param>
    [SupportedOSPlatform("windows")]
    private void SearchEADesktopGames(string eaDesktopPath)
    {
        try
        {
            // Check EA Desktop registry for installed games
            using var eaDesktopKey =
                Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Electronic Arts\EA Desktop");
            if (eaDesktopKey != null)
            {
                foreach (var subKeyName in eaDesktopKey.GetSubKeyNames())
                {
                    // "Settings" is skipped because it holds the client's own InstallDir, which
                    // GetEADesktopPath reads, rather than a game.
                    if (subKeyName.ToLower() == "settings" || subKeyName.ToLower() == "desktop") continue;

                    using var gameKey = eaDesktopKey.OpenSubKey(subKeyName);
                    if (gameKey == null) continue;

                    try
                    {
                        var installDir = gameKey.GetValue("InstallDir") as string;
                        var displayName = gameKey.GetValue("DisplayName") as string;

                        // A registry entry counts only if both values are present and the folder
                        // still exists. Stale uninstall entries are dropped here.
                        if (!string.IsNullOrEmpty(installDir) && !string.IsNullOrEmpty(displayName) &&
                            Directory.Exists(installDir))
                        {
                            AddEAGame(installDir, displayName);
                        }
                    }
                    catch (Exception ex)
                    {
                        _loggerService.LogException(new Exception(
                            $"Error reading EA Desktop game registry key: {subKeyName}", ex));
                    }
                }
            }

            // Search EA Desktop games folder
            var commonEAPaths = new[]
            {
                Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86),
                Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles)
            };

            foreach (var programFiles in commonEAPaths)
            {
                var eaPath = Path.Combine(programFiles, "Electronic Arts");
                if (Directory.Exists(eaPath))
                {
                    // Look for game directories
                    var gameDirectories = Directory.GetDirectories(eaPath);
                    foreach (var gameDir in gameDirectories)
                    {
                        // This second source adds every subfolder of Electronic Arts, using the
                        // folder name as the display name. The name filter is case-sensitive.
                        var dirName = Path.GetFileName(gameDir);
                        // Skip EA Desktop itself and common subdirectories
                        if (!dirName.Contains("EA Desktop") && !dirName.Contains("Origin"))
                        {
                            AddEAGame(gameDir, dirName);
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            _loggerService.LogException(new Exception("Error searching for EA Desktop games", ex));
        }
    }

    /// <summary>
    /// Searches regular Origin client games
    /// </summary>
    /// <param name="originPath">Origin installation path</param>
    [SupportedOSPlatform("windows")]
    private void SearchOriginClientGames(string originPath)
    {
        try
        {
            // Search Origin games directory
            var localContentPath = Path.Combine(originPath, "LocalContent");
            // Each LocalContent subfolder is treated as a game, and its folder name becomes the
            // display name.
            if (Directory.Exists(localContentPath))
            {
                var gameFolders = Directory.GetDirectories(localContentPath);
                foreach (var gameFolder in gameFolders)
                {
                    var gameName = Path.GetFileName(gameFolder);
                    AddEAGame(gameFolder, gameName);
                }
            }

            // Check Origin registry for game installations
            using var originGamesKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Origin Games");
            // A game found here and also in LocalContent is added again under the registry display
            // name, so the set can hold both entries.
            if (originGamesKey != null)
            {
                foreach (var subKeyName in originGamesKey.GetSubKeyNames())
                {
                    using var gameKey = originGamesKey.OpenSubKey(subKeyName);
                    if (gameKey == null) continue;

                    try
                    {
                        var installDir = gameKey.GetValue("InstallDir") as string;
                        var displayName = gameKey.GetValue("DisplayName") as string;

                        if (!string.IsNullOrEmpty(installDir) && !string.IsNullOrEmpty(displayName) &&
                            Directory.Exists(installDir))
                        {
                            AddEAGame(installDir, displayName);
                        }
                    }
                    catch (Exception ex)
                    {
                        _loggerService.LogException(new Exception(
                            $"Error reading Origin game registry key: {subKeyName}", ex));
                    }
                }
            }
        }
        catch (Exception ex)
        {
            _loggerService.LogException(new Exception("Error searching for Origin games", ex));
        }
    }

    /// <summary>
    /// Adds an EA game to the cached list
    /// </summary>
    private void AddEAGame(string installPath, string displayName)
    {
        try
        {
            // The search is recursive. If any subfolder cannot be read, the call throws and the
            // catch below skips the whole game.
            var exeFiles = Directory
                .GetFiles(installPath, "*.exe", SearchOption.AllDirectories)
                .Where(file => !IsKnownNonGameExecutable(file))
                .ToList();

            // A folder left with no executables after filtering adds nothing.
            if (exeFiles.Count > 0)
            {
                // Find the main game executable
                var mainExecutable = FindMainExecutable(exeFiles, displayName);
                if (!string.IsNullOrEmpty(mainExecutable))
                {
                    GameNames.Add(new InstalledGame(displayName, mainExecutable));
                }
            }
        }
        catch (Exception ex)
        {
            _loggerService.LogException(new Exception($"Error adding EA game: {displayName}", ex));
        }
    }

    /// <summary>
    /// Finds the main game executable from a list of executables
    /// </summary>
    private string FindMainExecutable(List<string> exeFiles, string displayName)
    {
        // Selection order: a single candidate is taken directly; otherwise the first name match,
        // then the first name with a "game" or "x64"/"x86" pattern, then the first file in the
        // listing.
        if (exeFiles.Count == 0) return string.Empty;
        if (exeFiles.Count == 1) return exeFiles[0];

        // Try to find executable that matches the game name
        var normalizedGameName = displayName.ToLowerInvariant()
            .Replace(" ", "")
            .Replace("-", "")
            .Replace(":", "")
            .Replace("'", "");

        // Look for exact name matches
        foreach (var exe in exeFiles)
        {
            // The display name is lowercased and stripped of spaces, hyphens, colons and
            // apostrophes. For example, "Need for Speed: Heat" becomes "needforspeedheat" and
            // matches "NeedForSpeedHeat.exe".
            var exeName = Path.GetFileNameWithoutExtension(exe).ToLowerInvariant();
            // The match works in both directions, so a short executable name contained in the game
            // name also counts, and the first hit in listing order wins.
            if (exeName.Contains(normalizedGameName) || normalizedGameName.Contains(exeName))
            {
                return exe;
            }
        }

        // Look for common main executable patterns
        foreach (var exe in exeFiles)
        {
            // Fallback pattern: for example, "bf4_x64" ends in "x64" and is chosen when no name
            // match was found.
            var exeName = Path.GetFileNameWithoutExtension(exe).ToLowerInvariant();
            if (exeName.Contains("game") || exeName.EndsWith("game") ||
                exeName.EndsWith("x64") || exeName.EndsWith("x86"))
            {
                return exe;
            }
        }

        // Default to the first executable
        return exeFiles[0];
    }

    /// <summary>
    /// Checks if an executable is a known non-game executable
    /// </summary>
    /// <param name="filePath">Path to the executable</param>
    /// <returns>True if it's a known non-game executable</returns>
    private bool IsKnownNonGameExecutable(string filePath)
    {
        // The file name is lowercased for keyword checks, while path fragments are compared
        // against the lowercased full path.
        var fileName = Path.GetFileNameWithoutExtension(filePath).ToLower();

        foreach (var badPath in _nonGameExePaths)
        {
            if (filePath.ToLower().Contains(badPath.ToLower()))
            {
                return true;
            }
        }

        foreach (var badKeyword in _nonGameExeKeywords)
        {
            if (fileName.Contains(badKeyword.ToLower())) return true;
        }

        return false;
    }

    /// <summary>
    /// Gets the EA Desktop installation path from registry
    /// </summary>
    /// <returns>EA Desktop path or empty string if not found</returns>
    [SupportedOSPlatform("windows")]
    private string GetEADesktopPath()
    {
        // Lookup order is the EA Desktop Settings\InstallDir registry value, then the default
        // Program Files (x86) folder, then an empty string. A path is returned only if its folder
        // exists.
        try
        {
            // Check EA Desktop registry
            using var eaDesktopKey =
                Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Electronic Arts\EA Desktop");
            if (eaDesktopKey != null)
            {
                using var settingsKey = eaDesktopKey.OpenSubKey("Settings");
                if (settingsKey != null)
                {
                    // The value is read as an object and converted with ToString, so a non-string
                    // registry value is still turned into a path.
                    var installDir = settingsKey.GetValue("InstallDir");
                    if (installDir != null && Directory.Exists(installDir.ToString()))
                    {
                        return installDir.ToString();
                    }
                }
            }

            // Check common installation paths
            var commonPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86),
                "Electronic Arts", "EA Desktop");
            if (Directory.Exists(commonPath))
            {
                return commonPath;
            }

            return string.Empty;
        }
        catch (Exception ex)
        {
            _loggerService.LogException(ex);
            return string.Empty;
        }
    }

    /// <summary>
    /// Gets the Origin installation path from registry
    /// </summary>
    /// <returns>Origin path or empty string if not found</returns>
    [SupportedOSPlatform("windows")]
    private string GetOriginPath()
    {
        try
        {
            // Check Origin registry
            using var originKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Origin");
            // Lookup order is InstallDir on the Origin key, then Program Files (x86)\Origin, then
            // an empty string. A candidate is accepted only if the folder exists.
            if (originKey != null)
            {
                var installDir = originKey.GetValue("InstallDir");
                if (installDir != null && Directory.Exists(installDir.ToString()))
                {
                    return installDir.ToString();
                }
            }

            // Check common installation paths
            var commonPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86),
                "Origin");
            if (Directory.Exists(commonPath))
            {
                return commonPath;
            }

            return string.Empty;
        }
        catch (Exception ex)
        {
            _loggerService.LogException(ex);
            return string.Empty;
        }
    }
}
