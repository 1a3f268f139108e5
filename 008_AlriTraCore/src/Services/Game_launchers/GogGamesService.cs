/*
 * Finds GOG games from the GOG registry key and from a few fixed game folders, collecting both
 * into a new set on each call. Registry entries give an install folder and name, while the folder
 * scan adds each subfolder of a known root as a game with that folder as its path, so entries here
 * hold folders rather than executables. Errors are logged, and whatever was collected up to that
 * point is returned.
 */
using System.Runtime.Versioning;
using ApplicationInsights.Core.Interfaces;
using AlriTra.Core.Contracts.Services.Game_Lunchers;
using AlriTra.Core.Models;
using Microsoft.Win32;

namespace AlriTra.Core.Services.Game_launchers;

public class GogGamesService : IGogGamesService
{
    private readonly ILoggerService _loggerService;

    public GogGamesService(ILoggerService loggerService)
    {
        _loggerService = loggerService;
    }

    [SupportedOSPlatform("windows")]
    public HashSet<InstalledGame> SearchGogGames()
    {
        var games = new HashSet<InstalledGame>();

        try
        {
            SearchRegistry(games);

            foreach (var gogRoot in GetKnownGogRoots())
            {
                if (!Directory.Exists(gogRoot))
                {
                    continue;
                }

                foreach (var gameFolder in Directory.GetDirectories(gogRoot))
                {
                    var name = Path.GetFileName(gameFolder);
                    if (string.IsNullOrWhiteSpace(name))
                    {
                        continue;
                    }

                    // A game found in the registry can be added again here with its folder name;
                    // whether the two collapse depends on how InstalledGame compares.
                    games.Add(new InstalledGame(name.Trim(), gameFolder));
                }
            }
        }
        catch (Exception ex)
        {
            _loggerService.LogException(new Exception("Error while searching for GOG games", ex));
        }

        return games;
    }

    [SupportedOSPlatform("windows")]
    private void SearchRegistry(HashSet<InstalledGame> games)
    {
        try
        {
            using var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\GOG.com\Games");
            if (key == null)
            {
                return;
            }

            foreach (var subKeyName in key.GetSubKeyNames())
            {
                try
                {
                    using var gameKey = key.OpenSubKey(subKeyName);
                    if (gameKey == null)
                    {
                        continue;
                    }

                    // Both values are read as strings; an entry whose PATH is missing or no longer
                    // exists is skipped.
                    var path = gameKey.GetValue("PATH") as string;
                    var gameName = gameKey.GetValue("GAMENAME") as string;
                    if (string.IsNullOrWhiteSpace(path) || !Directory.Exists(path))
                    {
                        continue;
                    }

                    // Without GAMENAME, the last folder is used after a trailing separator is
                    // trimmed, so "C:\GOG Games\MyGame\" gives "MyGame".
                    var resolvedName = string.IsNullOrWhiteSpace(gameName)
                        ? Path.GetFileName(path.TrimEnd(Path.DirectorySeparatorChar))
                        : gameName.Trim();

                    if (!string.IsNullOrWhiteSpace(resolvedName))
                    {
                        games.Add(new InstalledGame(resolvedName, path));
                    }
                }
                catch (Exception ex)
                {
                    _loggerService.LogException(new Exception($"Error reading GOG registry key: {subKeyName}", ex));
                }
            }
        }
        catch (Exception ex)
        {
            _loggerService.LogException(new Exception("Error reading GOG registry", ex));
        }
    }

    /// <summary>
    /// Yields the roots lazily and without an existence check, including two fixed drive letters;
    /// SearchGogGames tests each one with Directory.Exists.
    /// </summary>
    private static IEnumerable<string> GetKnownGogRoots()
    {
        yield return Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86),
            "GOG Galaxy", "Games");

        yield return Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),
            "GOG Galaxy", "Games");

        yield return @"C:\GOG Games";
        yield return @"D:\GOG Games";
    }
}
