/*
 * Finds games installed through the Epic launcher by reading its "*.item" manifest files from the
 * ProgramData manifests folder and, if it differs, from one more folder derived from
 * GetEpicGamesPath. Each manifest gives a display name and install folder; FindGameExecutable
 * walks that folder for .exe files, drops helper and tool binaries by relative path and file name,
 * and FindMainExecutable keeps one. Results go into the static GameNames set, which is cleared at
 * the start of each search and returned itself, also when an error ends the search early.
 */
using ApplicationInsights.Core.Interfaces;
using AlriTra.Core.Contracts.Services.Game_Lunchers;
using AlriTra.Core.Models;
using Microsoft.Win32;
using System.Runtime.Versioning;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace AlriTra.Core.Services.Game_launchers;

public class EpicGamesService : IEpicGamesService
{
    private readonly ILoggerService _loggerService;
    /// <summary>
    /// Static and shared by all instances; the returned set is this same object, so the next search
    /// clears a set an earlier caller may still hold.
    /// </summary>
    private static HashSet<InstalledGame> GameNames { get; set; } = new();

    // Keywords and paths to filter out non-game executables
    private static readonly List<string> _nonGameExeKeywords =
        [ "epicarknights", "epic_crash_reporter", "easyanticheat", "unrealcefsubprocess",
          "unrealcefsubprocess", "coherentuisubprocess", "battleye", "galaxy", "QuiteCrashReporter",
          "galaxyCommunication", "galaxyClient", "overlay", "crash", "QuiteCrashReporter", "CrashReport",
          "EpicOnlineServices", "EpicWebHelper", "launcher", "PCConsoleHelper", "EasyAntiCheat", "BsSndRpt",
          "Crashpad_handler", "DiagnosticsTool", "EMPHelde", "EpicConsoleElevatedHelper", "WebHelper", "UnrealCEFSubProcess",
          "vcredist", "Epic Games Store"];

    /// <summary>
    /// Applied to the path relative to the game's install location, so folders above the game
    /// do not affect the match.
    /// </summary>
    private static readonly List<string> _nonGameExePathKeyWords = ["Launcher", "Brokers", "Plugins", "Engine"];
    
    public EpicGamesService(ILoggerService loggerService)
    {
        _loggerService = loggerService;
    }

    [SupportedOSPlatform("windows")]
    public HashSet<InstalledGame> SearchEpicGames()
    {
        try
        {
            GameNames.Clear();
            // Standard check for modern Epic Games installation (manifest-based approach)
            string manifestsPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "Epic", "EpicGamesLauncher", "Data", "Manifests");

            if (Directory.Exists(manifestsPath))
            {
                SearchManifestsFolder(manifestsPath);
            } 

            // Additional check in case Epic is installed in a custom location
            string gamePath = GetEpicGamesPath();
            if (!string.IsNullOrEmpty(gamePath))
            {
                string additionalManifestsPath = Path.Combine(gamePath, "EpicGamesLauncher", "Data", "Manifests");
                // The second folder is skipped when it equals the first, ignoring case. Example:
                // when GetEpicGamesPath falls through to its last step it returns
                // "C:\ProgramData\Epic", and adding "EpicGamesLauncher\Data\Manifests" leads back
                // to the folder already searched.
                if (Directory.Exists(additionalManifestsPath) &&
                    !string.Equals(additionalManifestsPath, manifestsPath, StringComparison.OrdinalIgnoreCase))
                {
                    SearchManifestsFolder(additionalManifestsPath);
                }
            }
            
            return GameNames;
        }
        catch (Exception e)
        {
            _loggerService.LogException(e);
            // Returns the shared set as it stands, so entries added before the error are still
            // handed back.
            return GameNames;
        }
    }

    private void SearchManifestsFolder(string manifestsPath)
    {
        // Only top-level "*.item" files are read. The per-file try lets one bad manifest be logged
        // without stopping the others.
        string[] manifestFiles = Directory.GetFiles(manifestsPath, "*.item");
        foreach (string file in manifestFiles)
        {
            try
            {
                string content = File.ReadAllText(file);
                EpicManifest? gameInfo = ExtractGameInfoFromManifest(content);

                // A manifest that parses but has no InstallLocation is skipped, as is one for
                // which neither parsing path produced a result.
                if (gameInfo != null && !string.IsNullOrEmpty(gameInfo.InstallLocation))
                {
                    FindGameExecutable(gameInfo);
                }
            }
            catch (Exception ex)
            {
                _loggerService.LogException(new Exception($"Error processing manifest {file}", ex));
            }
        }
    }

    private EpicManifest? ExtractGameInfoFromManifest(string manifestContent)
    {
        try
        {
            // Case-insensitive names accept differently cased keys; valid JSON that lacks the
            // fields still yields an object with nulls, which the caller filters out.
            var options = new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            };

            return JsonSerializer.Deserialize<EpicManifest>(manifestContent, options);
        }
        catch
        {
            // Fallback if JSON parsing fails - use regex to extract values
            Match displayNameMatch = Regex.Match(manifestContent, "\"DisplayName\"\\s*:\\s*\"([^\"]+)\"");
            Match installLocationMatch = Regex.Match(manifestContent, "\"InstallLocation\"\\s*:\\s*\"([^\"]+)\"");

            if (displayNameMatch.Success && installLocationMatch.Success)
            {
                return new EpicManifest
                {
                    DisplayName = displayNameMatch.Groups[1].Value,
                    InstallLocation = installLocationMatch.Groups[1].Value.Replace("\\\\", "\\")
                };
            }

            return null;
        }
    }

    private void FindGameExecutable(EpicManifest gameInfo)
    {
        try
        {
            string installLocation = gameInfo.InstallLocation ?? string.Empty;
            if (string.IsNullOrEmpty(installLocation))
            {
                return;
            }

            // Without a DisplayName, the last folder of the install path is used, so
            // "D:\Games\MyGame" is listed as "MyGame".
            string displayName = gameInfo.DisplayName ?? Path.GetFileName(installLocation);
            if (Directory.Exists(installLocation))
            {
                // Find executable files while filtering out known non-game executables
                var exeFiles = Directory.GetFiles(installLocation, "*.exe", SearchOption.AllDirectories)
                    .Where(file => !IsKnownNonGameExecutable(Path.GetRelativePath(installLocation, file)))
                    .ToList();

                string mainExe = FindMainExecutable(exeFiles, displayName);
                
                if (!string.IsNullOrEmpty(mainExe))
                {
                    GameNames.Add(new InstalledGame(displayName, mainExe));
                }
            }
        }
        catch (Exception ex)
        {
            _loggerService.LogException(ex);
        }
    }

    /// <summary>
    /// Uses the same three passes as the Battle.net version, but its second pass looks for "game",
    /// "launch" or a "-win64" ending. Example: "My Game" cleans to "mygame", and
    /// "MyGame-Win64-Shipping.exe" already matches in the first pass because its name contains
    /// "mygame".
    /// </summary>
    private string FindMainExecutable(List<string> exeFiles, string displayName)
    {
        if (exeFiles.Count == 0)
        {
            return string.Empty;
        }

        if (exeFiles.Count == 1)
        {
            return exeFiles[0];
        }

        // Clean game name to compare with exe names
        string cleanGameName = displayName.ToLowerInvariant()
            .Replace(" ", "")
            .Replace("-", "")
            .Replace(":", "")
            .Replace("'", "");

        // First, try to find an exe that matches the game name
        foreach (string exe in exeFiles)
        {
            string exeFileName = Path.GetFileNameWithoutExtension(exe).ToLowerInvariant();
            if (exeFileName.Contains(cleanGameName) || cleanGameName.Contains(exeFileName))
            {
                return exe;
            }
        }

        // If no matching exe found, look for game-specific executables
        // These often have "game" or "launch" in the name or end with "-win64"
        foreach (string exe in exeFiles)
        {
            string fileName = Path.GetFileNameWithoutExtension(exe).ToLowerInvariant();
            if (fileName.Contains("game") || fileName.Contains("launch") || fileName.EndsWith("-win64"))
            {
                return exe;
            }
        }

        // Return the first executable as a fallback
        return exeFiles[0];
    }

    private bool IsKnownNonGameExecutable(string filePath)
    {
        // The file name is lowercased here, but both checks use CurrentCultureIgnoreCase, so
        // mixed-case keywords such as "EpicWebHelper" still match.
        string fileName = Path.GetFileNameWithoutExtension(filePath).ToLower();

        // Check if file path contains any of the non-game keywords
        return _nonGameExePathKeyWords.Any(x => filePath.Contains(x, StringComparison.CurrentCultureIgnoreCase)) ||
               _nonGameExeKeywords.Any(x => fileName.Contains(x, StringComparison.CurrentCultureIgnoreCase));
    }

    /// <summary>
    /// Tries "Epic Games" under Program Files and then under Program Files (x86). Next it tries the
    /// parent of the registry AppDataPath value, and last it infers the folder from the ProgramData
    /// manifests path; it returns an empty string when none applies or on error.
    /// </summary>
    [SupportedOSPlatform("windows")]
    private string GetEpicGamesPath()
    {
        try
        {
            // Standard paths for Epic Games
            string standardPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),
                "Epic Games");

            if (Directory.Exists(standardPath))
            {
                return standardPath;
            }

            // Also check 32-bit program files
            standardPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86),
                "Epic Games");

            if (Directory.Exists(standardPath))
            {
                return standardPath;
            }

            // Try to get the install path from registry
            using (RegistryKey? regKey = Registry.LocalMachine.OpenSubKey(
                       @"SOFTWARE\WOW6432Node\Epic Games\EpicGamesLauncher"))
            {
                if (regKey != null)
                {
                    object? value = regKey.GetValue("AppDataPath");
                    if (value != null)
                    {
                        // The parent folder of AppDataPath is returned without checking that it
                        // exists; SearchEpicGames checks the manifests folder built from it.
                        return Path.GetDirectoryName(value.ToString());
                    }
                }
            }

            // Alternative location to check
            string appDataPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "Epic", "EpicGamesLauncher", "Data", "Manifests");

            if (Directory.Exists(appDataPath))
            {
                // Infer the Epic folder from the manifests folder location
                return Path.GetDirectoryName(Path.GetDirectoryName(Path.GetDirectoryName(appDataPath)));
            }

            return string.Empty;
        }
        catch (Exception ex)
        {
            _loggerService.LogException(ex);
            return string.Empty;
        }
    }

    // Helper classes for Epic Games manifest parsing
    private sealed class EpicManifest
    {
        /// <summary>
        /// Explicit names and the case-insensitive options both map the two manifest keys; the
        /// regex fallback fills the same two properties.
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("DisplayName")]
        public string? DisplayName { get; set; }

        [System.Text.Json.Serialization.JsonPropertyName("InstallLocation")]
        public string? InstallLocation { get; set; }
    }
}
