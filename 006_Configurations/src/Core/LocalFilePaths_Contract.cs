/*
 * Holds four path settings bound once from the LocalFilePaths section.
 */
namespace Configurations.Core;
public class LocalFilePaths_Contract
{
    public string CustomGames { get; set; }
    public string UntrackedGames { get; set; }
    public string ExcludedApps { get; set; }
    public string Games { get; set; }
}
