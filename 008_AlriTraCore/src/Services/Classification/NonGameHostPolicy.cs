namespace AlriTra.Core.Services.Classification;

/// <summary>
/// Browsers, the Windows shell and other system hosts: processes whose windows show many things
/// that are not games, so they are never killed as games nor reported to the catalog.
/// </summary>
public static class NonGameHostPolicy
{
    private static readonly HashSet<string> BrowserAndShellProcessNames = new(StringComparer.OrdinalIgnoreCase)
    {
        "explorer",
        "ApplicationFrameHost",
        "ShellExperienceHost",
        "StartMenuExperienceHost",
        "SearchHost",
        "chrome",
        "msedge",
        "firefox",
        "opera",
        "brave"
    };

    /// <summary>
    /// The Windows folder with one trailing separator, or empty where there is none.
    /// </summary>
    private static readonly string WindowsDirectory = GetWindowsDirectory();

    /// <summary>Matches the process name with or without ".exe", ignoring case.</summary>
    public static bool IsBrowserOrShellProcess(string? processName) =>
        BrowserAndShellProcessNames.Contains(AppNameParser.StripExecutableExtension(processName));

    /// <summary>
    /// True for a browser or shell process, by name or by the executable's file name, and for any
    /// executable under the Windows folder.
    /// </summary>
    public static bool IsNonGameHost(string? processName, string? executablePath)
    {
        if (IsBrowserOrShellProcess(processName))
        {
            return true;
        }

        if (string.IsNullOrWhiteSpace(executablePath))
        {
            return false;
        }

        var path = executablePath.Trim();
        return IsBrowserOrShellProcess(Path.GetFileName(path)) ||
               (WindowsDirectory.Length > 0 && path.StartsWith(WindowsDirectory, StringComparison.OrdinalIgnoreCase));
    }

    private static string GetWindowsDirectory()
    {
        var path = Environment.GetFolderPath(Environment.SpecialFolder.Windows);
        return path.Length == 0 ? string.Empty : Path.TrimEndingDirectorySeparator(path) + Path.DirectorySeparatorChar;
    }
}
