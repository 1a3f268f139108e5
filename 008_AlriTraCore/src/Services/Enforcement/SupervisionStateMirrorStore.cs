using System.IO;
using System.Runtime.Versioning;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text.Json;
using AlriTra.Core.Models.Enforcement;

namespace AlriTra.Core.Services.Enforcement;

/// <summary>
/// Service-side view of the supervision files. The child app writes the state, its deactivation
/// marker and the deactivation request into the shared directory; the SYSTEM service keeps its
/// mirror and its own deactivation marker in the ACL-restricted service-state directory.
/// </summary>
public sealed class SupervisionStateMirrorStore
{
    // Child-writable files (listed in SharedStateDirectoryAcl).
    public const string StateFileName = "supervision-state.json";
    public const string DeactivationMarkerFileName = "supervision-deactivated.json";
    public const string DeactivationRequestFileName = "supervision-deactivate-request.json";

    // Service-owned files.
    public const string MirrorFileName = "supervision-mirror.json";
    public const string ServiceDeactivationMarkerFileName = "service-supervision-deactivated.json";

    private static readonly JsonSerializerOptions JsonOptions = new() { PropertyNameCaseInsensitive = true };

    private readonly string _mirrorDirectory;
    private readonly string _sharedDirectory;
    private readonly bool _skipAclHardening;

    /// <summary>
    /// Passing either directory overrides the default location and turns off ACL hardening.
    /// </summary>
    public SupervisionStateMirrorStore(string? sharedStateDirectory = null, string? mirrorDirectory = null)
    {
        _sharedDirectory = sharedStateDirectory ?? SharedStateDirectoryAcl.DefaultStateDirectory;
        _mirrorDirectory = mirrorDirectory
                           ?? Path.Combine(_sharedDirectory, SharedStateDirectoryAcl.ServiceStateSubdirectory);
        _skipAclHardening = sharedStateDirectory != null || mirrorDirectory != null;
    }

    private string StateFilePath => Path.Combine(_sharedDirectory, StateFileName);

    private string DeactivationMarkerPath => Path.Combine(_sharedDirectory, DeactivationMarkerFileName);

    private string DeactivationRequestPath => Path.Combine(_sharedDirectory, DeactivationRequestFileName);

    private string MirrorFilePath => Path.Combine(_mirrorDirectory, MirrorFileName);

    private string ServiceDeactivationMarkerPath => Path.Combine(_mirrorDirectory, ServiceDeactivationMarkerFileName);

    public SupervisionState? ReadChildState() => EnforcementStateMirrorStore.ReadJsonFile<SupervisionState>(StateFilePath);

    public SupervisionState? GetMirroredState() => EnforcementStateMirrorStore.ReadJsonFile<SupervisionState>(MirrorFilePath);

    public void MirrorState(SupervisionState state)
    {
        try
        {
            Directory.CreateDirectory(_mirrorDirectory);
            File.WriteAllText(MirrorFilePath, JsonSerializer.Serialize(state, JsonOptions));
            HardenServiceStateFile(_mirrorDirectory, MirrorFilePath, _skipAclHardening);
        }
        catch
        {
            // Best-effort mirror only.
        }
    }

    public void ClearMirror() => TryDelete(MirrorFilePath);

    /// <summary>
    /// The child-written marker. On its own it does not end supervision; the service promotes it
    /// (paired with a request) to a service marker.
    /// </summary>
    public EnforcementDeactivationMarker? ReadDeactivationMarker() =>
        EnforcementStateMirrorStore.ReadJsonFile<EnforcementDeactivationMarker>(DeactivationMarkerPath);

    public void ClearDeactivationMarker() => TryDelete(DeactivationMarkerPath);

    public SupervisionDeactivationRequest? ReadDeactivationRequest() =>
        EnforcementStateMirrorStore.ReadJsonFile<SupervisionDeactivationRequest>(DeactivationRequestPath);

    public void ClearDeactivationRequest() => TryDelete(DeactivationRequestPath);

    /// <summary>
    /// Writes the deactivation marker in the ACL-restricted service state directory.
    /// </summary>
    public void WriteServiceDeactivationMarker()
    {
        try
        {
            Directory.CreateDirectory(_mirrorDirectory);
            var marker = new EnforcementDeactivationMarker { DeactivatedAtUtc = DateTime.UtcNow };
            File.WriteAllText(ServiceDeactivationMarkerPath, JsonSerializer.Serialize(marker, JsonOptions));
            HardenServiceStateFile(_mirrorDirectory, ServiceDeactivationMarkerPath, _skipAclHardening);
        }
        catch
        {
            // Best-effort.
        }
    }

    public EnforcementDeactivationMarker? ReadServiceDeactivationMarker() =>
        EnforcementStateMirrorStore.ReadJsonFile<EnforcementDeactivationMarker>(ServiceDeactivationMarkerPath);

    public void ClearServiceDeactivationMarker() => TryDelete(ServiceDeactivationMarkerPath);

    /// <summary>Shared with SupervisionStateStore.</summary>
    internal static void TryDelete(string path)
    {
        try
        {
            if (File.Exists(path))
                File.Delete(path);
        }
        catch
        {
            // Best-effort.
        }
    }

    /// <summary>
    /// Shared with WatchdogSuspendMirrorStore: service-owned files sit in a folder only SYSTEM and
    /// Administrators may touch.
    /// </summary>
    [SupportedOSPlatform("windows")]
    internal static void HardenServiceStateFile(string mirrorDirectory, string path, bool skipAclHardening)
    {
        if (!OperatingSystem.IsWindows() || skipAclHardening)
            return;

        // Same DACL as the enforcement mirror: SYSTEM and Administrators only, on the directory
        // and on the file.
        var directorySecurity = new DirectorySecurity();
        directorySecurity.SetOwner(new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null));
        directorySecurity.SetAccessRuleProtection(isProtected: true, preserveInheritance: false);
        EnforcementStateMirrorStore.AddFullControlRule(directorySecurity, WellKnownSidType.LocalSystemSid);
        EnforcementStateMirrorStore.AddFullControlRule(directorySecurity, WellKnownSidType.BuiltinAdministratorsSid);
        new DirectoryInfo(mirrorDirectory).SetAccessControl(directorySecurity);

        var fileSecurity = new FileSecurity();
        fileSecurity.SetOwner(new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null));
        fileSecurity.SetAccessRuleProtection(isProtected: true, preserveInheritance: false);
        EnforcementStateMirrorStore.AddFullControlRule(fileSecurity, WellKnownSidType.LocalSystemSid);
        EnforcementStateMirrorStore.AddFullControlRule(fileSecurity, WellKnownSidType.BuiltinAdministratorsSid);
        new FileInfo(path).SetAccessControl(fileSecurity);
    }
}
