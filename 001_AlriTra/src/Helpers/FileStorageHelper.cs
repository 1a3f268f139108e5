using System.IO;

namespace AlriTra.Helpers;

/// <summary>
/// Whole-file text storage for the per-day usage files (UsageStorageService).
/// </summary>
public static class FileStorageHelper
{
    /// <summary>
    /// Writes the text, replacing any earlier file; the folder must exist.
    /// </summary>
    public static void SaveFile(string path, string content) => File.WriteAllText(path, content);

    /// <summary>
    /// Null when the file does not exist.
    /// </summary>
    public static string? LoadFile(string path) => File.Exists(path) ? File.ReadAllText(path) : null;

    /// <summary>
    /// Does nothing when the file does not exist.
    /// </summary>
    public static void DeleteFile(string path)
    {
        if (File.Exists(path))
        {
            File.Delete(path);
        }
    }
}
