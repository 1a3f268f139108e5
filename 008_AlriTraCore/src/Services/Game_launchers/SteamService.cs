using System.Runtime.Versioning;
using System.Text.RegularExpressions;
using ApplicationInsights.Core.Interfaces;
using AlriTra.Core.Contracts.Services.Game_Lunchers;
using AlriTra.Core.Models;
using Microsoft.Win32;

namespace AlriTra.Core.Services.Game_launchers;

public class SteamService : ISteamService
{
    #region Constructor

    private readonly ILoggerService _loggerService;

    public SteamService(ILoggerService loggerService)
    {
        _loggerService = loggerService;
    }

    #endregion
    
    #region Class Properties

    /// <summary>
    /// Static and shared across instances. Each search clears it, which also empties sets returned
    /// earlier.
    /// </summary>
    private static HashSet<InstalledGame> GameNames { get; set; } = new();
    
    #endregion

    #region Methods

    /// <summary>
    /// Retrieves a set of installed Steam games by searching through all available Steam libraries.
    /// </summary>
    /// <returns>
    /// A HashSet containing instances of InstalledGame that represent the found Steam games.
    /// </returns>
    [SupportedOSPlatform("windows")]
    public HashSet<InstalledGame> SearchSteamGames()
    {
        try
        {
            GameNames.Clear();
            var steamPath = GetSteamPath();

            // If the Steam registry key is absent, an empty set is returned.
            if (steamPath != null)
            {
                var libraryFolders = GetSteamLibraryFolders(steamPath);
                if (libraryFolders.Count > 0)
                {
                    Search(libraryFolders);
                }
            }

            // An unreadable manifest or library file throws out of Search and is caught below.
            // Games from libraries already read are still returned.
            return GameNames;
        }
        catch (Exception e)
        {
            _loggerService.LogException(e);
            return GameNames;
        }
    }

    private static void Search(List<string> steamLibraryFolders)
    {
        foreach (var steamLibraryPath in steamLibraryFolders)
        {
            var steamAppsPath = Path.Combine(steamLibraryPath, "steamapps");
            if (!Directory.Exists(steamAppsPath)) continue;

            var manifestFiles = Directory.GetFiles(steamAppsPath, "appmanifest_*.acf");
            // Libraries without any app manifests are skipped.
            if (manifestFiles.Length <= 0) continue;

            ReadManifest(steamAppsPath, manifestFiles);
        }
    }

    private static void ReadManifest(string steamAppsPath, string[] manifestFiles)
    {
        foreach (var manifestFilePath in manifestFiles)
        {
            var installDir = GetInstallDirFromManifest(manifestFilePath);
            if (installDir != null)
            {
                ExtractGamePath(steamAppsPath, installDir);
            }
        }
    }

    private static void ExtractGamePath(string steamAppsPath, string installDir)
    {
        var gameFolderPath = Path.Combine(steamAppsPath, "common", installDir);

        if (!Directory.Exists(gameFolderPath)) return;

        // Takes the first non-excluded exe in enumeration order, so the chosen file may sit in a
        // subfolder.
        var gameFile = Directory.GetFiles(gameFolderPath, "*.exe", SearchOption.AllDirectories)
            .Where(file => !IsKnownNonGameExecutable(file))
            .FirstOrDefault();

        // The game name is the name of the game's install folder, for example "Game" even when
        // the exe lies in "Game\\bin". If no exe is found, gameFile is null and gameName is null,
        // so nothing is added.
        var gameName = gameFile == null ? null : System.IO.Path.GetFileName(gameFolderPath);
        if (!string.IsNullOrEmpty(gameName))
        {
            GameNames.Add(new InstalledGame(gameName, gameFile));
        }
    }

    /// <summary>
    /// Retrieves the paths of all Steam library folders, including the primary Steam installation path.
    /// </summary>
    /// <param name="steamPath">The path to the primary Steam installation.</param>
    /// <returns>A list of strings containing paths to all Steam library folders.</returns>
    /// <exception cref="Exception">
    /// Throws an exception if there is an error reading the library folders file.
    /// </exception>
    private static List<string> GetSteamLibraryFolders(string steamPath)
    {
        // Paths are lower-cased so the Contains check below removes duplicates case-insensitively.
        // The primary Steam folder is always first.
        var folders = new List<string>
        {
            steamPath.ToLowerInvariant()
        };

        var libraryFolderFile = System.IO.Path.Combine(steamPath, "steamapps", "libraryfolders.vdf");

        try
        {
            if (File.Exists(libraryFolderFile))
            {
                var lines = File.ReadAllLines(libraryFolderFile);
                foreach (var line in lines)
                {
                    var trimmedLine = line.Trim();
                    // Reads library paths line by line. A "path" entry split across lines is not
                    // matched.
                    var match = new Regex("\"path\"\\s+\"([^\"]+)\"").Match(trimmedLine);
                    if (match.Success)
                    {
                        // VDF escapes backslashes. For example, "D:\\\\SteamLibrary" becomes
                        // "d:\\steamlibrary".
                        var folderPath = match.Groups[1].Value.Replace(@"\\", @"\").ToLowerInvariant();
                        if (!folders.Contains(folderPath))
                        {
                            folders.Add(folderPath);
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            // Wraps the error and rethrows. SearchSteamGames catches it, so no libraries are
            // searched.
            throw new Exception($"Error reading library folders file {libraryFolderFile}: {ex.Message}", ex);
        }

        return folders;
    }

    #endregion

    #region Keywords

    /// <summary>
    /// Keywords used to identify known non-game executable files.
    /// These filters help exclude installers, launchers, updaters, and other non-essential utilities
    /// that are not considered actual game applications.
    /// </summary>
    private static readonly List<string> _nonGameExeKeywords =
    [
        "setup", "install", "installer", "update", "updater", "crash", "report", "bugreport",
        "helper", "service", "agent", "monitor", "watchdog", "runtime", "diagnostic",
        "log", "debug", "telemetry", "uninstall", "uninst", "install", "patch", "vc_redist", "aftereffect"
    ];

    /// <summary>
    /// A key comparison for detecting known non-standard executable files that are not actual games.
    /// 
    /// This helps filter out installers, launchers, updaters, and other helper utilities that may share names 
    /// with game executables or otherwise clutter the detection logic.
    /// 
    /// Useful for excluding diagnostic tools, crash reporters, and bootstrappers during game file identification.
    /// </summary>
    private static readonly List<string> _nonGameExePathKeyWords =
    [
        @"\VC_redist.x64.exe",
        @"\UE4PrereqSetup_x64.exe",
        @"\unins000.exe",
        @"\dotNetFx45_Full_x86_x64.exe",
        @"\xnafx40_redist.msi",
        @"\vc2022 (x64).EXE",
        @"\ParadoxLauncher.exe",
        @"\LightFX",
        @"\SteamVR\bin\",
        @"\redist\",
        @"\Redist\",
        @"\__Installer\",
        @"\dotNetFx40_Full_x86_x64.exe",
    ];
    #endregion

    #region Helper

    /// <summary>
    /// Checks if an .exe file is a known non-game executable based on keywords and filtering rules.
    /// </summary>
    /// <param name="filePath">The path to the executable file.</param>
    /// <returns>True if the executable is likely a known non-game executable; otherwise, false.</returns>
    private static bool IsKnownNonGameExecutable(string filePath)
    {
        var fileName = Path.GetFileNameWithoutExtension(filePath).ToLower();

        // Path fragments and name keywords are both compared ignoring case, so "\\Redist\\" and
        // "\\redist\\" match the same paths.
        return _nonGameExePathKeyWords.Any(x => filePath.Contains(x, StringComparison.CurrentCultureIgnoreCase)) ||
               _nonGameExeKeywords.Any(x => fileName.Contains(x, StringComparison.CurrentCultureIgnoreCase));
    }

    /// <summary>
    /// Retrieves the path to the Steam installation directory from the Windows Registry.
    /// </summary>
    /// <returns>The path to the Steam installation, or null if the installation path is not found in the registry.</returns>
    [SupportedOSPlatform("windows")]
    private static string? GetSteamPath()
    {
        using var key = Registry.CurrentUser.OpenSubKey(@"Software\Valve\Steam");

        if (key == null) return null;

        var steamPath = key.GetValue("SteamPath");

        // Steam stores this value with forward slashes, for example "c:/program files
        // (x86)/steam". The slashes are converted to backslashes.
        return steamPath?.ToString()?.Replace('/', '\\');
    }

    /// <summary>
    /// Extracts the installation directory of a Steam game from its manifest file.
    /// </summary>
    /// <param name="manifestFilePath">The path to the application manifest file.</param>
    /// <returns>The installation directory name, or null if it cannot be determined.</returns>
    private static string? GetInstallDirFromManifest(string manifestFilePath)
    {
        // Takes the first "installdir" value in the manifest. This is a folder name under
        // steamapps\\common, not a full path.
        var pattern = "\"installdir\"\\s+\"([^\"]+)\"";

        try
        {
            var fileContent = File.ReadAllText(manifestFilePath);
            var match = Regex.Match(fileContent, pattern);
            if (match.Success)
            {
                return match.Groups[1].Value;
            }
        }
        catch (Exception ex)
        {
            // The inner exception is not attached. The error ends the whole scan because the
            // callers do not catch per manifest.
            throw new Exception($"Error reading manifest file {manifestFilePath}: {ex.Message}");
        }

        return null;
    }
    #endregion
}
