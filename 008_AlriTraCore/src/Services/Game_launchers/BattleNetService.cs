/*
 * Finds installed Blizzard games by walking several sources in turn: the launcher folder from the
 * registry or default paths, the ProgramData agent product folder, fixed World of Warcraft
 * folders, and a set of common install roots. Every candidate folder goes through AddBlizzardGame,
 * which picks a display name from the alias table or the folder name, collects .exe files without
 * launcher and tool binaries, and keeps one main executable. Results pile up in the static
 * GameNames set, which SearchBattleNetGames clears first and then returns as the same object. Each
 * step catches and logs its own errors, so one failing source does not stop the later ones.
 */
using ApplicationInsights.Core.Interfaces;
using AlriTra.Core.Contracts.Services.Game_Lunchers;
using AlriTra.Core.Models;
using Microsoft.Win32;
using System.Runtime.Versioning;
using System.Text.RegularExpressions;

namespace AlriTra.Core.Services.Game_launchers;

public class BattleNetService : IBattleNetService
{
    private readonly ILoggerService _loggerService;
    /// <summary>
    /// Keys are matched as whole words of a lowercased folder name (not inside longer runs of
    /// letters or digits), longest key first, and the first hit wins.
    /// </summary>
    private static readonly Dictionary<string, string> _knownBlizzardGames = new(StringComparer.OrdinalIgnoreCase)
    {
        { "D3", "Diablo III" },
        { "Diablo3", "Diablo III" },
        { "Diablo III", "Diablo III" },
        { "Fenris", "Diablo IV" },
        { "Diablo4", "Diablo IV" },
        { "DiabloIV", "Diablo IV" },
        { "WoW", "World of Warcraft" },
        { "World of Warcraft", "World of Warcraft" },
        { "Wow_Classic", "World of Warcraft Classic" },
        { "WowClassic", "World of Warcraft Classic" },
        { "World of Warcraft Classic", "World of Warcraft Classic" },
        { "Clnt", "Hearthstone" },
        { "Hearthstone", "Hearthstone" },
        { "Pro", "Overwatch 2" },
        { "Pro_Overwatch", "Overwatch 2" },
        { "Overwatch", "Overwatch 2" },
        { "S2", "StarCraft II" },
        { "SC2", "StarCraft II" },
        { "Starcraft_II", "StarCraft II" },
        { "StarCraftII", "StarCraft II" },
        { "StarCraft II", "StarCraft II" },
        { "COD", "Call of Duty" },
        { "CallOfDuty", "Call of Duty" },
        { "MW3", "Modern Warfare 3" },
        { "MW2", "Modern Warfare 2" },
        { "MW", "Modern Warfare" },
    };

    // Keywords to filter out non-game executables
    private static readonly List<string> _nonGameExeKeywords = new ()
    {
        "agent", "battle.net", "launcher", "service", "helper", "uninstall",
        "crashsender", "crashreport", "dxsetup", "vcredist", "redist",
        "update", "patcher", "install", "bootstrap", "unins", "setup",
        "langcheck", "langselect", "langvalidate", "streamingclient", "streamingservice",
        "crash", "diagnos", "repair", "config"
    };

    // Known non-game file paths
    private static readonly List<string> _nonGameExePaths = new ()
    {
        "\\_retail_\\_trials_\\data\\", // WoW trial files
    };

    /// <summary>
    /// Static, so every instance shares one set; SearchBattleNetGames returns this same object, and
    /// the next search clears what an earlier caller is still holding.
    /// </summary>
    private static HashSet<InstalledGame> GameNames { get; set; } = new();

    public BattleNetService(ILoggerService loggerService)
    {
        _loggerService = loggerService;
    }

    [SupportedOSPlatform("windows")]
    public HashSet<InstalledGame> SearchBattleNetGames()
    {
        try
        {
            // Clearing first makes each search start empty; without it, entries from an earlier
            // search would stay in the returned set.
            GameNames.Clear();
            // An empty string means neither the registry nor any default folder gave a launcher
            // path, and this source is skipped.
            string gamePath = GetBattleNetPath();
            if (!string.IsNullOrEmpty(gamePath))
            {
                SearchForGames(gamePath);
            }

            // Also check directly in CommonApplicationData for products
            string appDataPath = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "Battle.net", "Agent", "product");

            if (Directory.Exists(appDataPath))
            {
                SearchForGames(appDataPath);
            }

            // These two run whether or not earlier steps found anything; they probe fixed folder
            // names under each root from GetBlizzardSearchRoots.
            CheckWowSpecificLocation();
            CheckCommonBlizzardPaths();

            return GameNames;
        }
        catch (Exception e)
        {
            // Returns a new empty set rather than GameNames, so anything found before the error is
            // not handed back.
            _loggerService.LogException(e);
            return new HashSet<InstalledGame>();
        }
    }

    private void CheckWowSpecificLocation()
    {
        try
        {
            // Each root is tried with "World of Warcraft" and its "_retail_" and "_classic_"
            // subfolders; the root and "_retail_" both get the same name, and because
            // AddBlizzardGame searches recursively, the root scan also sees the executables of
            // both subfolders.
            foreach (string programFilesPath in GetBlizzardSearchRoots())
            {
                string wowPath = Path.Combine(programFilesPath, "World of Warcraft");

                if (!Directory.Exists(wowPath))
                {
                    continue;
                }

                AddBlizzardGame(wowPath, "World of Warcraft");

                // Check for variations like retail/classic
                string retailPath = Path.Combine(wowPath, "_retail_");
                if (Directory.Exists(retailPath))
                {
                    AddBlizzardGame(retailPath, "World of Warcraft");
                }

                string classicPath = Path.Combine(wowPath, "_classic_");
                if (Directory.Exists(classicPath))
                {
                    AddBlizzardGame(classicPath, "World of Warcraft Classic");
                }
            }
        }
        catch (Exception ex)
        {
            _loggerService.LogException(new Exception("Error checking specific WoW locations", ex));
        }
    }

    private void CheckCommonBlizzardPaths()
    {
        try
        {
            // Direct exe paths for games when they're installed at known locations
            var commonBlizzardGames = new Dictionary<string, string>
            {
                { "Diablo III", "Diablo III" },
                { "Diablo IV", "Diablo IV" },
                { "Hearthstone", "Hearthstone" },
                { "Overwatch", "Overwatch" },
                { "StarCraft II", "StarCraft II" },
                { "Call of Duty", "Call of Duty" }
            };

            // Every key is tried as a subfolder of every root, and the value is passed as the
            // fixed name hint; for example "C:\Games" plus a key gives "C:\Games\<key>", checked
            // for existence before use.
            foreach (var rootPath in GetBlizzardSearchRoots())
            {
                foreach (var game in commonBlizzardGames)
                {
                    string gamePath = Path.Combine(rootPath, game.Key);
                    if (Directory.Exists(gamePath))
                    {
                        AddBlizzardGame(gamePath, game.Value);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            _loggerService.LogException(new Exception("Error checking common Blizzard paths", ex));
        }
    }

    private static List<string> GetBlizzardSearchRoots()
    {
        // The case-insensitive set drops repeated roots, for example when both Program Files
        // special folders resolve to the same path.
        var roots = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86),
            Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),
        };

        string blizzardX86 = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86),
            "Blizzard Entertainment");
        string blizzardProgramFiles = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),
            "Blizzard Entertainment");

        roots.Add(blizzardX86);
        roots.Add(blizzardProgramFiles);

        // Only fixed drives that are ready add roots, so removable, network and empty drives are
        // left out; the three folders per drive are added without an existence check, which is why
        // callers test Directory.Exists.
        foreach (var drive in DriveInfo.GetDrives())
        {
            if (drive.DriveType != DriveType.Fixed || !drive.IsReady)
            {
                continue;
            }

            roots.Add(Path.Combine(drive.RootDirectory.FullName, "Games"));
            roots.Add(Path.Combine(drive.RootDirectory.FullName, "Blizzard"));
            roots.Add(Path.Combine(drive.RootDirectory.FullName, "Battle.net"));
        }

        return roots.ToList();
    }

    [SupportedOSPlatform("windows")]
    private void SearchForGames(string basePath)
    {
        try
        {
            // Scan for game folders in the base path
            if (Directory.Exists(basePath))
            {
                // Every direct subfolder of basePath is a candidate; names containing "Agent" or
                // "Cache" in any case are skipped, and the rest get a name from their folder name
                // in AddBlizzardGame.
                string[] gameFolders = Directory.GetDirectories(basePath);
                foreach (string gameFolder in gameFolders)
                {
                    string folderName = Path.GetFileName(gameFolder);
                    if (!folderName.Contains("Agent", StringComparison.OrdinalIgnoreCase)
                        && !folderName.Contains("Cache", StringComparison.OrdinalIgnoreCase))
                    {
                        AddBlizzardGame(gameFolder);
                    }
                }
            }

            // Check all Battle.net launcher directories
            foreach (string programPath in new[]
                     {
                         Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86),
                         Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles)
                     })
            {
                // These Program Files folders are scanned on every call no matter what basePath
                // is, so when SearchForGames runs for both the launcher path and the agent folder
                // they are scanned twice.
                string battleNetFolder = Path.Combine(programPath, "Battle.net");
                if (Directory.Exists(battleNetFolder))
                {
                    foreach (string gameFolder in Directory.GetDirectories(battleNetFolder))
                    {
                        AddBlizzardGame(gameFolder);
                    }
                }

                string blizzardFolder = Path.Combine(programPath, "Blizzard Entertainment");
                if (Directory.Exists(blizzardFolder))
                {
                    foreach (string gameFolder in Directory.GetDirectories(blizzardFolder))
                    {
                        AddBlizzardGame(gameFolder);
                    }
                }
            }

            // Check registry for installed Blizzard games
            using (RegistryKey? regKey = Registry.LocalMachine.OpenSubKey(
                       @"SOFTWARE\WOW6432Node\Blizzard Entertainment"))
            {
                if (regKey != null)
                {
                    // Each subkey is treated as one product; names containing "Battle.net" or
                    // "Launcher" (case-sensitive) are skipped, and the subkey name itself becomes
                    // the name hint for AddBlizzardGame.
                    foreach (string subkeyName in regKey.GetSubKeyNames())
                    {
                        if (subkeyName.Contains("Battle.net") || subkeyName.Contains("Launcher"))
                        {
                            continue;
                        }

                        using RegistryKey? gameKey = regKey.OpenSubKey(subkeyName);
                        if (gameKey == null)
                        {
                            continue;
                        }

                        // The inner try keeps one unreadable key from ending the loop; the error
                        // is logged and the next subkey is read.
                        try
                        {
                            var installPath = gameKey.GetValue("InstallPath") as string;
                            if (!string.IsNullOrEmpty(installPath) && Directory.Exists(installPath))
                            {
                                AddBlizzardGame(installPath, subkeyName);
                            }
                        }
                        catch (Exception ex)
                        {
                            _loggerService.LogException(new Exception($"Error reading Battle.net game registry key: {subkeyName}", ex));
                        }
                    }
                }
            }

            // Check Blizzard's own appdata folders
            string productDbPath = Path.Combine(basePath, "product.db");
            // "product.db" is tested as a directory under basePath; each of its subfolders may
            // hold a ".product.db" file, and the subfolder name is used as the name hint.
            if (Directory.Exists(productDbPath))
            {
                string[] productFolders = Directory.GetDirectories(productDbPath);
                foreach (string productFolder in productFolders)
                {
                    string productId = Path.GetFileName(productFolder);
                    // Check for .product.db which may contain game info
                    string productConfigFile = Path.Combine(productFolder, ".product.db");
                    if (File.Exists(productConfigFile))
                    {
                        try
                        {
                            string configContent = File.ReadAllText(productConfigFile);
                            // The regex reads the first "productPath" string value from the raw
                            // text without a JSON parser, and the captured text stops at the next
                            // double quote.
                            Match match = Regex.Match(configContent, "\"productPath\"\\s*:\\s*\"([^\"]+)\"");
                            if (match.Success)
                            {
                                // Example: the text "productPath": "C:\\Games\\MyGame" captures
                                // C:\\Games\\MyGame, which becomes C:\Games\MyGame once doubled
                                // backslashes collapse; the folder must exist to be added.
                                string gamePath = match.Groups[1].Value.Replace("\\\\", "\\");
                                if (Directory.Exists(gamePath))
                                {
                                    AddBlizzardGame(gamePath, productId);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            _loggerService.LogException(new Exception($"Error reading product config file: {productConfigFile}", ex));
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            _loggerService.LogException(new Exception("Error searching for Battle.net games", ex));
        }
    }

    /// <summary>
    /// Adds at most one entry per call: it resolves a display name, gathers every .exe below
    /// installPath, filters out non-game files and stores the chosen executable; a folder with no
    /// remaining .exe adds nothing.
    /// </summary>
    private void AddBlizzardGame(string installPath, string? folderName = null)
    {
        try
        {
            // Get game name from folder if folderName not provided
            string detectedFolderName = folderName ?? Path.GetFileName(installPath).ToLower();
            string gameName = null;

            // First try to identify game by folder name
            foreach (var knownGame in _knownBlizzardGames.OrderByDescending(g => g.Key.Length))
            {
                if (Regex.IsMatch(detectedFolderName, $"(?<![a-z0-9]){Regex.Escape(knownGame.Key.ToLower())}(?![a-z0-9])"))
                {
                    gameName = knownGame.Value;
                    break;
                }
            }

            // If not identified by folder, try from the path
            if (string.IsNullOrEmpty(gameName))
            {
                // Use folder name but clean it up
                gameName = detectedFolderName;
                // With no alias hit, the name is title-cased as is, so a folder "my game" is
                // listed as "My Game".
                gameName = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(gameName);
            }

            // Find executable
            List<string> exeFiles = Directory.GetFiles(installPath, "*.exe", SearchOption.AllDirectories)
                .Where(file => !IsKnownNonGameExecutable(file))
                .ToList();

            if (exeFiles.Count > 0)
            {
                string mainExe = FindMainExecutable(exeFiles, gameName);
                if (!string.IsNullOrEmpty(mainExe))
                {
                    GameNames.Add(new InstalledGame(gameName, mainExe));
                }
            }
        }
        catch (Exception ex)
        {
            _loggerService.LogException(new Exception($"Error adding Blizzard game: {installPath}", ex));
        }
    }

    /// <summary>
    /// Three passes: a single candidate is returned at once, then the first .exe whose name and the
    /// cleaned game name contain one another, then the first with a typical game pattern, and
    /// finally the first file.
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

        // Clean game name for comparison
        string cleanGameName = displayName.ToLowerInvariant()
            .Replace(" ", "")
            .Replace("-", "")
            .Replace(":", "")
            .Replace("'", "");

        // First, try to match the executable name with the game name
        foreach (string exe in exeFiles)
        {
            string exeFileName = Path.GetFileNameWithoutExtension(exe).ToLowerInvariant();
            // The match works both ways. Example: "Space Game: Two" cleans to "spacegametwo";
            // "SpaceGame.exe" gives "spacegame", which lies inside it, so that file is picked.
            if (exeFileName.Contains(cleanGameName) || cleanGameName.Contains(exeFileName))
            {
                return exe;
            }
        }

        // Look for common game executable patterns
        foreach (string exe in exeFiles)
        {
            string fileName = Path.GetFileNameWithoutExtension(exe).ToLowerInvariant();
            // Files are checked in the order GetFiles returned them, and the first one ending in
            // "-64" or "_x64", or containing "game" or "client", is taken.
            if (fileName.EndsWith("-64") || fileName.EndsWith("_x64") ||
                fileName.Contains("game") || fileName.Contains("client"))
            {
                return exe;
            }
        }

        // Default to the first executable if no match is found
        return exeFiles[0];
    }

    /// <summary>
    /// Path fragments are checked against the full lowercased path and keywords only against the
    /// file name, both as substrings; for example "GameConfig.exe" is rejected by "config", and
    /// "install" also catches "uninstall".
    /// </summary>
    private bool IsKnownNonGameExecutable(string filePath)
    {
        string fileName = Path.GetFileNameWithoutExtension(filePath).ToLower();

        // Check if the file path contains any known non-game paths
        foreach (string path in _nonGameExePaths)
        {
            if (filePath.ToLower().Contains(path.ToLower()))
            {
                return true;
            }
        }

        // Check if the file name contains any non-game keywords
        foreach (string keyword in _nonGameExeKeywords)
        {
            if (fileName.Contains(keyword.ToLower()))
            {
                return true;
            }
        }

        return false;
    }

    [SupportedOSPlatform("windows")]
    private string GetBattleNetPath()
    {
        // The 32-bit registry view under WOW6432Node is read first, and its InstallPath is used
        // only if that folder exists. Then the four default folders are tried in order and the
        // first existing one wins. Otherwise, or on any error, the result is an empty string,
        // which the caller treats as "skip".
        try
        {
            // Try to get the path from registry (32-bit registry view)
            using (RegistryKey? regKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Blizzard Entertainment\Battle.net"))
            {
                if (regKey != null)
                {
                    object? value = regKey.GetValue("InstallPath");
                    if (value != null && Directory.Exists(value.ToString()))
                    {
                        return value.ToString();
                    }
                }
            }
            // Try default locations as fallback
            string[] possiblePaths = new[]
            {
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "Battle.net"),
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Battle.net"),
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), "Blizzard Entertainment", "Battle.net"),
                Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Blizzard Entertainment", "Battle.net")
            };

            foreach (string path in possiblePaths)
            {
                if (Directory.Exists(path))
                {
                    return path;
                }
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
