/*
 * Stores enforcement state as JSON in a mirror directory. It also reads a shared state file and
 * manages two deactivation markers, one in the shared directory and one in the mirror directory.
 * MirrorState reads the current mirror, merges it with the incoming state through SealMirrorState
 * so that earlier values mostly win, and writes the result. On Windows, it then resets the mirror
 * directory and file ACLs to SYSTEM and local Administrators only. Write and clear methods swallow
 * every exception, and reads return null when a file is missing or cannot be parsed.
 */
using System.IO;
using System.Runtime.Versioning;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text.Json;
using AlriTra.Core.Models.Enforcement;

namespace AlriTra.Core.Services.Enforcement;

/// <summary>
/// Mirrors enforcement state under an ACL-restricted machine directory for the SYSTEM service.
/// </summary>
public sealed class EnforcementStateMirrorStore
{
    public const string MirrorFileName = "enforcement-mirror.json";
    public const string DeactivationMarkerFileName = "enforcement-deactivated.json";
    public const string ServiceDeactivationMarkerFileName = "service-enforcement-deactivated.json";

    private static readonly JsonSerializerOptions JsonOptions = new() { PropertyNameCaseInsensitive = true };

    private readonly string _mirrorDirectory;
    private readonly string _sharedDirectory;
    private readonly bool _skipAclHardening;

    /// <summary>
    /// Both paths default to CommonApplicationData\AlriTra, and the mirror goes in its
    /// "service-state" subfolder. A custom mirror directory does not have to sit inside the shared
    /// directory.
    /// </summary>
    public EnforcementStateMirrorStore(string? sharedStateDirectory = null, string? mirrorDirectory = null)
    {
        _sharedDirectory = sharedStateDirectory
                           ?? Path.Combine(
                               Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                               "AlriTra");
        _mirrorDirectory = mirrorDirectory ?? Path.Combine(_sharedDirectory, "service-state");
        // Passing either directory turns off ACL hardening for all writes, even when only one of
        // the two is supplied.
        _skipAclHardening = sharedStateDirectory != null || mirrorDirectory != null;
    }

    private string MirrorFilePath => Path.Combine(_mirrorDirectory, MirrorFileName);

    public string SharedStateFilePath => Path.Combine(_sharedDirectory, "enforcement-state.json");

    public string DeactivationMarkerPath => Path.Combine(_sharedDirectory, DeactivationMarkerFileName);

    private string ServiceDeactivationMarkerPath =>
        Path.Combine(_mirrorDirectory, ServiceDeactivationMarkerFileName);

    public void MirrorState(EnforcementState state)
    {
        try
        {
            Directory.CreateDirectory(_mirrorDirectory);

            // An unreadable or corrupt mirror counts as null, so the incoming state is then
            // written as-is with no sealing.
            var existing = GetMirroredState();
            var sealed_ = existing is null ? state : SealMirrorState(existing, state);

            File.WriteAllText(MirrorFilePath, JsonSerializer.Serialize(sealed_, JsonOptions));
            // This runs after the JSON is already on disk. If ACL setup throws, the catch below
            // swallows it and the file keeps whatever permissions it got on creation.
            HardenMirrorFile();
        }
        catch
        {
            // Best-effort mirror only.
        }
    }

    /// <summary>
    /// Monotonic constraints so a SYSTEM-service mirror cannot be rewound or spoofed by launch input.
    /// </summary>
    internal static EnforcementState SealMirrorState(EnforcementState existing, EnforcementState incoming)
    {
        // The first non-blank user name is kept, so a later launch cannot change it.
        var windowsUserName = string.IsNullOrWhiteSpace(existing.WindowsUserName)
            ? incoming.WindowsUserName
            : existing.WindowsUserName;

        // The earlier activation time wins. For example, an existing 10:00 and an incoming 09:00
        // store 09:00, while an incoming 11:00 keeps 10:00.
        var activatedAtUtc = existing.ActivatedAtUtc <= incoming.ActivatedAtUtc
            ? existing.ActivatedAtUtc
            : incoming.ActivatedAtUtc;

        // The first known (non-Unknown) reason sticks and is never replaced.
        var reason = existing.Reason != EnforcementReason.Unknown
            ? existing.Reason
            : incoming.Reason;

        // SessionId is the one field where incoming replaces existing, but only when it is zero or
        // above. An incoming -1 keeps the stored session.
        var sessionId = incoming.SessionId >= 0 ? incoming.SessionId : existing.SessionId;

        // For these nullable fields, a stored non-null value is never overwritten. Incoming only
        // fills fields that are still null.
        var activatedOnLocalDate = existing.ActivatedOnLocalDate ?? incoming.ActivatedOnLocalDate;
        var utcOffsetMinutesAtActivation =
            existing.UtcOffsetMinutesAtActivation ?? incoming.UtcOffsetMinutesAtActivation;

        return new EnforcementState
        {
            WindowsUserName = windowsUserName,
            SessionId = sessionId,
            ActivatedAtUtc = activatedAtUtc,
            Reason = reason,
            ActivatedOnLocalDate = activatedOnLocalDate,
            UtcOffsetMinutesAtActivation = utcOffsetMinutesAtActivation,
            AppVersion = existing.AppVersion ?? incoming.AppVersion,
            ActivatedAtSystemUtc = existing.ActivatedAtSystemUtc ?? incoming.ActivatedAtSystemUtc
        };
    }

    public EnforcementState? GetMirroredState() => ReadJsonFile<EnforcementState>(MirrorFilePath);

    public void ClearMirror()
    {
        try
        {
            if (File.Exists(MirrorFilePath))
                File.Delete(MirrorFilePath);
        }
        catch
        {
            // Best-effort.
        }
    }

    /// <summary>
    /// Writes the marker recording a deactivation in the shared state directory.
    /// </summary>
    public void WriteDeactivationMarker()
    {
        try
        {
            // This marker sits in the shared directory and gets no ACL hardening, unlike the
            // service marker.
            Directory.CreateDirectory(_sharedDirectory);
            // Each write replaces any earlier marker, so only the latest deactivation time
            // survives.
            var marker = new EnforcementDeactivationMarker { DeactivatedAtUtc = DateTime.UtcNow };
            File.WriteAllText(DeactivationMarkerPath, JsonSerializer.Serialize(marker, JsonOptions));
        }
        catch
        {
            // Best-effort.
        }
    }

    public EnforcementDeactivationMarker? ReadDeactivationMarker() =>
        ReadJsonFile<EnforcementDeactivationMarker>(DeactivationMarkerPath);

    public void ClearDeactivationMarker()
    {
        try
        {
            if (File.Exists(DeactivationMarkerPath))
                File.Delete(DeactivationMarkerPath);
        }
        catch
        {
            // Best-effort.
        }
    }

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
            // The marker file is locked down after it is written, with the same
            // SYSTEM/Administrators ACL as the mirror.
            HardenServiceMarkerFile();
        }
        catch
        {
            // Best-effort.
        }
    }

    public EnforcementDeactivationMarker? ReadServiceDeactivationMarker() =>
        ReadJsonFile<EnforcementDeactivationMarker>(ServiceDeactivationMarkerPath);

    public void ClearServiceDeactivationMarker()
    {
        try
        {
            if (File.Exists(ServiceDeactivationMarkerPath))
                File.Delete(ServiceDeactivationMarkerPath);
        }
        catch
        {
            // Best-effort.
        }
    }

    public EnforcementState? ReadChildState() => ReadJsonFile<EnforcementState>(SharedStateFilePath);

    /// <summary>
    /// Any exception, whether from I/O, access denied or bad JSON, yields null, and so does a file
    /// holding the JSON literal null. Callers cannot tell "missing" apart from "corrupt". Property
    /// names match case-insensitively.
    /// </summary>
    internal static T? ReadJsonFile<T>(string path) where T : class
    {
        try
        {
            if (!File.Exists(path))
                return null;

            return JsonSerializer.Deserialize<T>(File.ReadAllText(path), JsonOptions);
        }
        catch
        {
            return null;
        }
    }

    [SupportedOSPlatform("windows")]
    private void HardenMirrorFile()
    {
        if (!OperatingSystem.IsWindows() || _skipAclHardening)
            return;

        // The directory is re-secured on every write before its file, because its rules are not
        // inherited by the files inside it.
        HardenServiceStateDirectory();

        var fileInfo = new FileInfo(MirrorFilePath);
        var security = new FileSecurity();
        security.SetOwner(new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null));
        // Protecting the DACL without preserving inheritance drops every rule inherited from the
        // parent folder. Only the two rules added below remain.
        security.SetAccessRuleProtection(isProtected: true, preserveInheritance: false);

        // Only SYSTEM and local Administrators may read or rewrite the authoritative mirror.
        AddFullControlRule(security, WellKnownSidType.LocalSystemSid);
        AddFullControlRule(security, WellKnownSidType.BuiltinAdministratorsSid);

        // This replaces the owner and the whole DACL on the file in a single call.
        fileInfo.SetAccessControl(security);
    }

    [SupportedOSPlatform("windows")]
    private void HardenServiceMarkerFile()
    {
        if (!OperatingSystem.IsWindows() || _skipAclHardening)
            return;

        HardenServiceStateDirectory();

        var fileInfo = new FileInfo(ServiceDeactivationMarkerPath);
        var security = new FileSecurity();
        security.SetOwner(new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null));
        security.SetAccessRuleProtection(isProtected: true, preserveInheritance: false);
        AddFullControlRule(security, WellKnownSidType.LocalSystemSid);
        AddFullControlRule(security, WellKnownSidType.BuiltinAdministratorsSid);

        fileInfo.SetAccessControl(security);
    }

    [SupportedOSPlatform("windows")]
    private void HardenServiceStateDirectory()
    {
        // A fresh DirectorySecurity is built rather than the existing one being edited, so any
        // earlier grants on the folder are discarded.
        var directoryInfo = new DirectoryInfo(_mirrorDirectory);
        var security = new DirectorySecurity();
        security.SetOwner(new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null));
        security.SetAccessRuleProtection(isProtected: true, preserveInheritance: false);

        AddFullControlRule(security, WellKnownSidType.LocalSystemSid);
        AddFullControlRule(security, WellKnownSidType.BuiltinAdministratorsSid);

        directoryInfo.SetAccessControl(security);
    }

    [SupportedOSPlatform("windows")]
    internal static void AddFullControlRule(FileSystemSecurity security, WellKnownSidType sidType)
    {
        // This constructor sets no inheritance or propagation flags, so each rule covers only the
        // object it is applied to. That is why every file is hardened on its own.
        security.AddAccessRule(new FileSystemAccessRule(
            new SecurityIdentifier(sidType, null),
            FileSystemRights.FullControl,
            AccessControlType.Allow));
    }
}

/// <summary>
/// Marker recording when enforcement was deactivated.
/// </summary>
public sealed class EnforcementDeactivationMarker
{
    public DateTime DeactivatedAtUtc { get; set; }
}
