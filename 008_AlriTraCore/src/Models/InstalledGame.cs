/*
 * Pairs an installed game's name with its path in a record.
 */
namespace AlriTra.Core.Models
{
    public record InstalledGame(string Name, string Path);
}
