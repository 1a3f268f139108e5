using System.IO;
using System.Runtime.Versioning;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text.Json;

namespace AlriTra.Core.Services.Enforcement;

/// <summary>
/// Heartbeat the SYSTEM service writes each watchdog tick into the shared state directory. The
/// child app reads it as a trusted-time floor: it may read the file but not rewrite it.
/// </summary>
public sealed class TrustedTimeHeartbeatStore
{
    public const string HeartbeatFileName = "trusted-time-heartbeat.json";

    private static readonly JsonSerializerOptions JsonOptions = new() { PropertyNameCaseInsensitive = true };

    private readonly string _stateDirectory;
    private readonly bool _hardenAcl;

    /// <param name="stateDirectory">Overrides the default ProgramData\AlriTra location.</param>
    /// <param name="hardenAcl">
    /// Whether writes stamp the read-only DACL on the file. The service (writer) keeps the default;
    /// the child app, which only reads, passes false.
    /// </param>
    public TrustedTimeHeartbeatStore(string? stateDirectory = null, bool hardenAcl = true)
    {
        _stateDirectory = stateDirectory ?? SharedStateDirectoryAcl.DefaultStateDirectory;
        _hardenAcl = hardenAcl;
    }

    private string HeartbeatFilePath => Path.Combine(_stateDirectory, HeartbeatFileName);

    public void WriteHeartbeat(DateTime utcNow)
    {
        try
        {
            Directory.CreateDirectory(_stateDirectory);
            var heartbeat = new TrustedTimeHeartbeat { HeartbeatUtc = utcNow };
            File.WriteAllText(HeartbeatFilePath, JsonSerializer.Serialize(heartbeat, JsonOptions));
            HardenHeartbeatFile();
        }
        catch
        {
            // Best-effort; the next tick writes again.
        }
    }

    /// <summary>
    /// The last heartbeat, or null when the file is missing, unreadable or malformed.
    /// </summary>
    public DateTime? ReadHeartbeatUtc()
    {
        try
        {
            if (!File.Exists(HeartbeatFilePath))
                return null;

            return JsonSerializer.Deserialize<TrustedTimeHeartbeat>(File.ReadAllText(HeartbeatFilePath), JsonOptions)
                ?.HeartbeatUtc;
        }
        catch
        {
            return null;
        }
    }

    [SupportedOSPlatform("windows")]
    private void HardenHeartbeatFile()
    {
        if (!OperatingSystem.IsWindows() || !_hardenAcl)
            return;

        // SYSTEM and Administrators may rewrite the heartbeat; signed-in users may only read it.
        var security = new FileSecurity();
        security.SetOwner(new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null));
        security.SetAccessRuleProtection(isProtected: true, preserveInheritance: false);
        AddRule(security, WellKnownSidType.LocalSystemSid, FileSystemRights.FullControl);
        AddRule(security, WellKnownSidType.BuiltinAdministratorsSid, FileSystemRights.FullControl);
        AddRule(security, WellKnownSidType.AuthenticatedUserSid, FileSystemRights.Read);

        new FileInfo(HeartbeatFilePath).SetAccessControl(security);
    }

    [SupportedOSPlatform("windows")]
    private static void AddRule(FileSystemSecurity security, WellKnownSidType sidType, FileSystemRights rights)
    {
        security.AddAccessRule(new FileSystemAccessRule(
            new SecurityIdentifier(sidType, null),
            rights,
            AccessControlType.Allow));
    }

    private sealed class TrustedTimeHeartbeat
    {
        public DateTime HeartbeatUtc { get; set; }
    }
}
