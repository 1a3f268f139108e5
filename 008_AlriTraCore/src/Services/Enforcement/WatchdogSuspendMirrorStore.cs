using System.IO;
using System.Text.Json;
using AlriTra.Core.Models.Enforcement;

namespace AlriTra.Core.Services.Enforcement;

/// <summary>
/// Service-owned suspend marker, written by <see cref="WatchdogSuspendPromoter"/> into the
/// ACL-restricted service-state directory. While it is unexpired the watchdog skips its
/// keep-alive and logoff work.
/// </summary>
public sealed class WatchdogSuspendMirrorStore
{
    public const string MarkerFileName = "watchdog-suspend-marker.json";

    private static readonly JsonSerializerOptions JsonOptions = new() { PropertyNameCaseInsensitive = true };

    private readonly string _mirrorDirectory;
    private readonly bool _skipAclHardening;

    /// <summary>
    /// Passing a directory overrides the default location and turns off ACL hardening.
    /// </summary>
    public WatchdogSuspendMirrorStore(string? mirrorDirectory = null)
    {
        _mirrorDirectory = mirrorDirectory
                           ?? Path.Combine(
                               SharedStateDirectoryAcl.DefaultStateDirectory,
                               SharedStateDirectoryAcl.ServiceStateSubdirectory);
        _skipAclHardening = mirrorDirectory != null;
    }

    private string MarkerFilePath => Path.Combine(_mirrorDirectory, MarkerFileName);

    public void WriteMarker(WatchdogSuspendMarker marker)
    {
        try
        {
            Directory.CreateDirectory(_mirrorDirectory);
            File.WriteAllText(MarkerFilePath, JsonSerializer.Serialize(marker, JsonOptions));
            SupervisionStateMirrorStore.HardenServiceStateFile(_mirrorDirectory, MarkerFilePath, _skipAclHardening);
        }
        catch
        {
            // Best-effort.
        }
    }

    private WatchdogSuspendMarker? ReadMarker()
    {
        try
        {
            if (!File.Exists(MarkerFilePath))
                return null;

            // Malformed JSON is reported as null, the same as a missing file.
            return JsonSerializer.Deserialize<WatchdogSuspendMarker>(File.ReadAllText(MarkerFilePath), JsonOptions);
        }
        catch
        {
            return null;
        }
    }

    public bool IsSuspended(DateTime utcNow)
    {
        var marker = ReadMarker();
        return marker != null && utcNow < marker.SuspendedUntilUtc;
    }

    /// <summary>
    /// Deletes the marker once its deadline has passed (the watchdog resumes).
    /// </summary>
    public void ClearExpired(DateTime utcNow)
    {
        var marker = ReadMarker();
        if (marker == null || utcNow < marker.SuspendedUntilUtc)
            return;

        try
        {
            File.Delete(MarkerFilePath);
        }
        catch
        {
            // Best-effort; an expired marker is ignored by IsSuspended anyway.
        }
    }
}
