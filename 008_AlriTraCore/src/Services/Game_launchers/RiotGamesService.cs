/*
 * Collects installed Riot Games products as name and install-folder pairs. Registry subkeys are
 * read under "Riot Games, Inc" in HKLM and HKCU, in both the WOW6432Node and native views. Then
 * every subfolder of a few fixed Riot Games root folders is added. Known product folder names are
 * mapped to display names, and unknown ones keep their folder name. Each call builds a new set,
 * and the entries point to folders rather than executables.
 */
using System.Runtime.Versioning;
using ApplicationInsights.Core.Interfaces;
using AlriTra.Core.Contracts.Services.Game_Lunchers;
using AlriTra.Core.Models;
using Microsoft.Win32;

namespace AlriTra.Core.Services.Game_launchers;

public class RiotGamesService : IRiotGamesService
{
    private readonly ILoggerService _loggerService;

    /// <summary>
    /// Riot product folder names mapped to their display names.
    /// </summary>
    private static readonly Dictionary<string, string> KnownProducts =
        new(StringComparer.OrdinalIgnoreCase)
        {
            ["league_of_legends"] = "League of Legends",
            ["valorant"] = "Valorant",
            ["bacon"] = "Teamfight Tactics",
            ["mochi"] = "Legends of Runeterra"
        };

    public RiotGamesService(ILoggerService loggerService)
    {
        _loggerService = loggerService;
    }

    /// <summary>
    /// Searches registry and the known install directories for Riot Games products.
    /// </summary>
    [SupportedOSPlatform("windows")]
    public HashSet<InstalledGame> SearchRiotGames()
    {
        // A fresh local set per call, so results from earlier calls are not changed.
        var games = new HashSet<InstalledGame>();

        try
        {
            // The registry is read first and folders second. One product found both ways adds two
            // entries when the paths or names differ.
            SearchRegistry(games);

            foreach (var root in GetKnownRiotRoots())
            {
                if (!Directory.Exists(root)) continue;

                // Every subfolder counts as a product, with no check for an executable inside it.
                foreach (var productPath in Directory.GetDirectories(root))
                {
                    var folderName = Path.GetFileName(productPath);
                    if (string.IsNullOrWhiteSpace(folderName)) continue;

                    var displayName = ResolveDisplayName(folderName);
                    games.Add(new InstalledGame(displayName, productPath));
                }
            }
        }
        catch (Exception ex)
        {
            _loggerService.LogException(new Exception("Error while searching for Riot Games", ex));
        }

        return games;
    }

    [SupportedOSPlatform("windows")]
    private void SearchRegistry(HashSet<InstalledGame> games)
    {
        string[] registryPaths =
        [
            @"SOFTWARE\WOW6432Node\Riot Games, Inc",
            @"SOFTWARE\Riot Games, Inc"
        ];

        foreach (var path in registryPaths)
        {
            RegistryKey?[] roots;
            try
            {
                // If opening the HKLM key throws, the HKCU key for the same path is skipped too,
                // because both are opened together.
                roots =
                [
                    Registry.LocalMachine.OpenSubKey(path),
                    Registry.CurrentUser.OpenSubKey(path)
                ];
            }
            catch (Exception ex)
            {
                _loggerService.LogException(new Exception($"Error opening Riot registry path: {path}", ex));
                continue;
            }

            foreach (var root in roots)
            {
                if (root is null) continue;

                try
                {
                    // Each opened root key is disposed once its subkeys have been read.
                    using (root)
                    {
                        foreach (var productFolder in root.GetSubKeyNames())
                        {
                            try
                            {
                                using var productKey = root.OpenSubKey(productFolder);
                                if (productKey is null) continue;

                                // The key's default value is tried first, then InstallLocation. A
                                // non-string value becomes null through "as", so it falls through
                                // to the next option or is skipped.
                                var installPath = productKey.GetValue("") as string ??
                                                  productKey.GetValue("InstallLocation") as string;

                                if (string.IsNullOrWhiteSpace(installPath) || !Directory.Exists(installPath))
                                    continue;

                                var displayName = ResolveDisplayName(productFolder);
                                games.Add(new InstalledGame(displayName, installPath));
                            }
                            catch (Exception ex)
                            {
                                _loggerService.LogException(
                                    new Exception($"Error reading Riot registry key: {productFolder}", ex));
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    _loggerService.LogException(new Exception($"Error reading Riot registry path: {path}", ex));
                }
            }
        }
    }

    private static string ResolveDisplayName(string folderOrProductName)
    {
        // The lookup ignores case, so "VALORANT" maps to "Valorant", and an unknown name such as
        // "riot client" is returned unchanged.
        return KnownProducts.TryGetValue(folderOrProductName, out var mapped)
            ? mapped
            : folderOrProductName;
    }

    private static IEnumerable<string> GetKnownRiotRoots()
    {
        // Fixed roots: Program Files, then literal C: and D: paths. Roots that are missing are
        // skipped by the caller.
        yield return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Riot Games");
        yield return @"C:\Riot Games";
        yield return @"D:\Riot Games";
    }
}
