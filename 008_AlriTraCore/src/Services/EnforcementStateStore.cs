/*
 * Records whether shutdown enforcement is active as a JSON state file in a shared application-data
 * directory, while still reading an older timestamp-only flag file as an active state. Activate
 * clears any deactivation marker, writes the state, restricts the file's access list when the
 * default directory is used, then deletes the legacy flag. Deactivate writes a deactivation marker
 * first and only then deletes both state files. GetState prefers the JSON file over the legacy
 * flag, and IsActive is just whether GetState returns a state. Read failures are logged and
 * reported as inactive rather than thrown.
 */
using System.Globalization;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text.Json;
using ApplicationInsights.Core.Interfaces;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Models.Enforcement;
using AlriTra.Core.Services.Enforcement;
namespace AlriTra.Core.Services;

public sealed class EnforcementStateStore(string? stateDirectory = null, ILoggerService? logger = null) : IEnforcementStateStore
{
    // Legacy timestamp-only flag (kept so activations written by an older build still read as active).
    private const string LegacyFlagFileName = "shutdown-enforcement.flag";

    private const string StateFileName = "enforcement-state.json";
    private const string DeactivationMarkerFileName = "enforcement-deactivated.json";

    private readonly string _stateDirectory = stateDirectory
        ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "AlriTra");
    /// <summary>
    /// Access-list hardening runs only when no directory was passed in, that is, for the default
    /// CommonApplicationData location.
    /// </summary>
    private readonly bool _skipAclHardening = stateDirectory is not null;
    private readonly ILoggerService? _logger = logger;

    private static readonly JsonSerializerOptions JsonOptions = new() { PropertyNameCaseInsensitive = true };

    private string StateFilePath => Path.Combine(_stateDirectory, StateFileName);
    private string LegacyFlagFilePath => Path.Combine(_stateDirectory, LegacyFlagFileName);
    private string DeactivationMarkerPath => Path.Combine(_stateDirectory, DeactivationMarkerFileName);

    public bool IsActive => GetState() is not null;

    public EnforcementState? GetState()
    {
        try
        {
            if (File.Exists(StateFilePath))
            {
                // When the JSON file exists it decides alone, even if a legacy flag is also
                // present; a file containing JSON null yields null, which reads as inactive.
                return System.Text.Json.JsonSerializer.Deserialize<EnforcementState>(File.ReadAllText(StateFilePath), JsonOptions);
            }

            // The legacy file counts as active only if its trimmed text parses as a date;
            // RoundtripKind keeps a trailing Z or offset so ToUniversalTime converts correctly,
            // and unparseable text falls through to null.
            if (File.Exists(LegacyFlagFilePath) &&
                DateTime.TryParse(File.ReadAllText(LegacyFlagFilePath).Trim(), null, DateTimeStyles.RoundtripKind, out var legacyTimestamp))
            {
                // A legacy flag carries no user or session, so an empty name and session -1 fill
                // those fields.
                return new EnforcementState
                {
                    WindowsUserName = string.Empty,
                    SessionId = -1,
                    ActivatedAtUtc = legacyTimestamp.ToUniversalTime(),
                    Reason = EnforcementReason.Unknown
                };
            }
        }
        catch (Exception exception)
        {
            // Malformed JSON, an access failure or any other exception makes the store report
            // inactive.
            _logger?.LogInformation("Failed to read enforcement state: {0}", exception.Message);
        }

        return null;
    }

    public void Activate(EnforcementState state)
    {
        ArgumentNullException.ThrowIfNull(state);

        EnsureStateDirectory();
        // A failure to delete the marker is swallowed, so a stale marker can remain beside the new
        // state.
        ClearDeactivationMarker();

        var json = System.Text.Json.JsonSerializer.Serialize(state, JsonOptions);
        // Exceptions from writing or hardening reach the caller, unlike those from marker removal
        // and legacy-flag cleanup.
        File.WriteAllText(StateFilePath, json);

        if (!_skipAclHardening)
        {
            HardenStateFile();
        }

        // Clean up the legacy timestamp file once the richer state is in place.
        try
        {
            if (File.Exists(LegacyFlagFilePath))
            {
                File.Delete(LegacyFlagFilePath);
            }
        }
        catch
        {
            // Non-fatal.
        }
    }

    public void Deactivate()
    {
        try
        {
            // The marker is written before anything is deleted; if writing it throws, the catch
            // below skips both deletions, so the state stays active and the failure is only
            // logged.
            WriteDeactivationMarker();

            if (File.Exists(StateFilePath))
            {
                File.Delete(StateFilePath);
            }

            // Also clear the legacy flag so an old build cannot leave enforcement on.
            if (File.Exists(LegacyFlagFilePath))
            {
                File.Delete(LegacyFlagFilePath);
            }
        }
        catch (Exception exception)
        {
            _logger?.LogInformation("Failed to deactivate enforcement state: {0}", exception.Message);
        }
    }

    private void WriteDeactivationMarker()
    {
        var marker = new EnforcementDeactivationMarker { DeactivatedAtUtc = DateTime.UtcNow };
        File.WriteAllText(DeactivationMarkerPath, System.Text.Json.JsonSerializer.Serialize(marker, JsonOptions));
    }

    private void ClearDeactivationMarker()
    {
        try
        {
            if (File.Exists(DeactivationMarkerPath))
            {
                File.Delete(DeactivationMarkerPath);
            }
        }
        catch
        {
            // Non-fatal.
        }
    }

    private void EnsureStateDirectory()
    {
        Directory.CreateDirectory(_stateDirectory);
    }

    // Restrict the DACL to SYSTEM, Administrators, and the current user so the child account cannot
    // tamper with the flag. Regular BUILTIN\Users and Everyone read access is removed.
    private void HardenStateFile()
    {
        if (!OperatingSystem.IsWindows())
        {
            return;
        }

        var fileInfo = new FileInfo(StateFilePath);
        var security = new FileSecurity();
        // Protecting the rules drops every inherited entry, so only the full-control entries added
        // below apply.
        security.SetAccessRuleProtection(isProtected: true, preserveInheritance: false);

        AddFullControlRule(security, WellKnownSidType.LocalSystemSid);
        AddFullControlRule(security, WellKnownSidType.BuiltinAdministratorsSid);

        // With no user SID available, only SYSTEM and Administrators keep access.
        var currentUserSid = WindowsIdentity.GetCurrent().User;
        if (currentUserSid is not null)
        {
            AddFullControlRule(security, currentUserSid);
        }

        fileInfo.SetAccessControl(security);
    }

    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    private static void AddFullControlRule(FileSystemSecurity security, WellKnownSidType sidType)
    {
        // These built-in well-known SIDs need no domain SID, hence null.
        AddFullControlRule(security, new SecurityIdentifier(sidType, null));
    }

    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    private static void AddFullControlRule(FileSystemSecurity security, IdentityReference identity)
    {
        security.AddAccessRule(new FileSystemAccessRule(
            identity,
            FileSystemRights.FullControl,
            AccessControlType.Allow));
    }
}
