using AlriTra.Core.Contracts.Classification;
using Configurations;

namespace AlriTra.Core.Services.Classification;

/// <summary>
/// Recognizes AlriTra's own processes (the app and the tray, as named in the FullTrustProcesses
/// settings), so they are never classified, tracked, reported or killed.
/// </summary>
public static class SelfIdentityPolicy
{
    /// <summary>Process names without ".exe", e.g. "AlriTra" and "AlriTra.Tray".</summary>
    public static IReadOnlyList<string> OwnedProcessNames { get; } =
        new[] { ConfigurationManager.FullTrustProcesses.AlriTra, ConfigurationManager.FullTrustProcesses.Tray }
            .Where(name => !string.IsNullOrWhiteSpace(name))
            .Select(name => name.Trim())
            .ToArray();

    /// <summary>
    /// True when the name, trimmed and with or without ".exe", equals an owned process name,
    /// ignoring case.
    /// </summary>
    public static bool IdentifiesSelf(string? name)
    {
        var candidate = AppNameParser.StripExecutableExtension(name);
        return candidate.Length > 0 && OwnedProcessNames.Contains(candidate, StringComparer.OrdinalIgnoreCase);
    }

    /// <summary>True when any of the names identifies this program.</summary>
    public static bool IdentifiesSelf(IEnumerable<string> names) => names.Any(IdentifiesSelf);

    public static bool IsOwnedProcess(GameClassificationContext context) =>
        IsOwnedProcess(context.ProcessName, context.ExecutablePathNormalized);

    /// <summary>
    /// True when the process name or the file name of the process path is an owned process name.
    /// Either may be null.
    /// </summary>
    public static bool IsOwnedProcess(string? processName, string? processPath) =>
        IdentifiesSelf(processName) ||
        (!string.IsNullOrWhiteSpace(processPath) && IdentifiesSelf(Path.GetFileName(processPath.Trim())));
}
