/*
 * Declares ITXT types that each report, as FileName, one local text file path taken from the
 * configuration's local file paths.
 */
using AlriTra.Core.Contracts.Files;

namespace AlriTra.Data;

public record CustomGames : ITXT
{
    private readonly string _fileName = Configurations.ConfigurationManager.LocalFilePaths.CustomGames;

    public string? FileName => _fileName;
}

public record Games : ITXT
{
    private readonly string _fileName = Configurations.ConfigurationManager.LocalFilePaths.Games;

    public string? FileName => _fileName;
}

public class UntrackedGames : ITXT
{
    public UntrackedGames()
    {
        // The path is read once at construction, so a later change to the configured path does not
        // reach this instance.
        FileName = Configurations.ConfigurationManager.LocalFilePaths.UntrackedGames;
    }

    public string? FileName { get; }
}

public class ExcludedApps : ITXT
{
    public ExcludedApps()
    {
        FileName = Configurations.ConfigurationManager.LocalFilePaths.ExcludedApps;
    }

    public string? FileName { get; }
}
