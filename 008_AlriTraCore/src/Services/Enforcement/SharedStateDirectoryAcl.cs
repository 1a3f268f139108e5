using System;
using System.IO;
using System.Runtime.Versioning;
using System.Security.AccessControl;
using System.Security.Principal;

namespace AlriTra.Core.Services.Enforcement
{
    /// <summary>
    /// Shared LocalSystem↔child mirror directory ACL (v1.6.0 — supersedes the
    /// v1.5.6 per-user service-state folder). Restoring SYSTEM-only brought
    /// back every kid-never-closed lockout; an own user SID introduced logon
    /// cliffs where the current child is not the ACL user.
    /// A shared folder with an <b>inheritance-repair</b> ACL writes back every
    /// file to the safe state on application start:
    /// <list type="bullet">
    ///   <item><description>Directory DACL (protected, no inheritance): SYSTEM
    ///   FullControl, Administrators FullControl, Authenticated Users
    ///   ReadAndExecute with ContainerInherit|ObjectInherit, CreateFiles and
    ///   AppendData on the directory itself, plus CreatorOwner FullControl
    ///   (InheritOnly) for files the child creates.</description></item>
    ///   <item><description>The fixed child-writable files: Authenticated Users
    ///   Modify.</description></item>
    /// </list>
    /// A child-writable state/marker file a stale session later blanks is
    /// REPAIRED back to a healthy ACL instead of tamper-gating.
    /// </summary>
    public static class SharedStateDirectoryAcl
    {
        /// <summary>
        /// Service-owned control artifacts moved out of C:\ProgramData\AlriTra
        /// into a SYSTEM-only child directory (v1.6.1 spec §5.1, F4). The
        /// marker-forgery primitive the root DACL's Authenticated Users
        /// CreateFiles rule still permits is CLOSED for every write the service
        /// actually consumes — this folder gets its own strict-inherited DACL:
        /// SYSTEM FullControl + Administrators FullControl only, everything
        /// downstream inheriting.
        /// </summary>
        public const string ServiceStateSubdirectory = "service-state";

        /// <summary>
        /// Only these names get the Modify DACL. Any other file in the root keeps the inherited
        /// rules: read for Authenticated Users, and full control for whoever created it.
        /// </summary>
        private static readonly string[] ChildWritableFileNames =
        {
            "trusted-clock-anchor.json",
            "supervision-state.json",
            "supervision-deactivated.json",
            "supervision-deactivate-request.json",
            "enforcement-state.json",
            "enforcement-deactivated.json",
            // Watchdog user-flow suspend request (child writes; service promotes to suspend marker).
            "watchdog-suspend-request.json",
            // Shutdown pre-stamp — the child writes it; the service consumes it on boot.
            "shutdown-enforcement.flag"
        };

        /// <summary>The shared state directory default target.</summary>
        public static string DefaultStateDirectory
            => Path.Combine(
                System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData),
                "AlriTra");

        /// <summary>
        /// Create the state directory if missing and (re)write the shared root
        /// DACL, the SYSTEM-only service-state subdirectory DACL, then repair
        /// every child-writable file ACL. Idempotent. No-op on non-Windows
        /// (tests run on Ubuntu CI). Best-effort for the file-level repair —
        /// per-file ACL setting failures are swallowed.
        /// </summary>
        public static void EnsureProvisioned(string? stateDirectory = null)
        {
            // Returning here keeps every Windows-only helper below unreachable on other platforms.
            if (!OperatingSystem.IsWindows())
            {
                return;
            }

            var directory = stateDirectory ?? DefaultStateDirectory;
            Directory.CreateDirectory(directory);
            // The root is locked down before the service-state folder and files are touched.
            // Exceptions from either directory ACL propagate; only per-file failures are
            // swallowed.
            ApplyRootDirectoryAcl(directory);
            ApplyServiceStateDirectoryAcl(Path.Combine(directory, ServiceStateSubdirectory));
            RepairChildWritableFiles(directory);
        }

        /// <summary>
        /// Builds the shared root directory DACL (protected), owned by SYSTEM: the folder may have
        /// been created by a user, whose implicit owner rights could otherwise re-open the DACL.
        /// </summary>
        internal static DirectorySecurity CreateRootDirectorySecurity()
        {
            var directorySecurity = new DirectorySecurity();
            directorySecurity.SetOwner(new SecurityIdentifier(WellKnownSidType.LocalSystemSid, domainSid: null));
            // Protecting the DACL without preserving inheritance drops every rule inherited from
            // the parent folder, so only the rules added below apply.
            directorySecurity.SetAccessRuleProtection(isProtected: true, preserveInheritance: false);
            AddFullControlInherited(directorySecurity, WellKnownSidType.LocalSystemSid);
            AddFullControlInherited(directorySecurity, WellKnownSidType.BuiltinAdministratorsSid);
            // Read-and-traverse allow for every signed-in user, inherited by
            // files and subfolders.
            AddInheritedRule(
                directorySecurity,
                WellKnownSidType.AuthenticatedUserSid,
                FileSystemRights.ReadAndExecute,
                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit);
            // Create/append at the directory itself only, so the child can
            // create its state files; write access to existing files comes
            // through the separate file DACL.
            AddThisContainerOnlyRule(
                directorySecurity,
                WellKnownSidType.AuthenticatedUserSid,
                FileSystemRights.CreateFiles | FileSystemRights.AppendData);
            // InheritOnly means this rule does not apply to the root itself. Each new file or
            // folder gets FullControl for the account that created it.
            AddCreatorOwnerInheritedFullControl(directorySecurity);
            return directorySecurity;
        }

        /// <summary>Builds the SYSTEM-only service-state subdirectory DACL (protected), owned by SYSTEM as the root is.</summary>
        internal static DirectorySecurity CreateServiceStateDirectorySecurity()
        {
            var directorySecurity = new DirectorySecurity();
            directorySecurity.SetOwner(new SecurityIdentifier(WellKnownSidType.LocalSystemSid, domainSid: null));
            // v1.6.1 spec §5.1: strict — NO Authenticated Users rule at all.
            // The subdirectory owns the service-owned deactivation markers;
            // kid-SID CreateFiles would let a boy forge a marker inside this folder.
            directorySecurity.SetAccessRuleProtection(isProtected: true, preserveInheritance: false);
            // Protection also cuts off the root's Authenticated Users and CREATOR OWNER rules, so
            // only SYSTEM and Administrators reach anything in this folder.
            AddFullControlInherited(directorySecurity, WellKnownSidType.LocalSystemSid);
            AddFullControlInherited(directorySecurity, WellKnownSidType.BuiltinAdministratorsSid);
            return directorySecurity;
        }

        /// <summary>Builds the child-writable file DACL (protected).</summary>
        internal static FileSecurity CreateChildWritableFileSecurity()
        {
            var fileSecurity = new FileSecurity();
            // Protection replaces the root's inherited read and creator-owner rules on the file
            // with exactly the three rules below.
            fileSecurity.SetAccessRuleProtection(isProtected: true, preserveInheritance: false);
            AddFullControl(fileSecurity, WellKnownSidType.LocalSystemSid);
            AddFullControl(fileSecurity, WellKnownSidType.BuiltinAdministratorsSid);
            // Modify allows rewriting and deleting the file but not changing its permissions or
            // taking ownership, so the child cannot alter this DACL.
            fileSecurity.AddAccessRule(new FileSystemAccessRule(
                new SecurityIdentifier(WellKnownSidType.AuthenticatedUserSid, domainSid: null),
                FileSystemRights.Modify,
                AccessControlType.Allow));
            return fileSecurity;
        }

        [SupportedOSPlatform("windows")]
        private static void ApplyRootDirectoryAcl(string directory)
        {
            new DirectoryInfo(directory).SetAccessControl(CreateRootDirectorySecurity());
        }

        [SupportedOSPlatform("windows")]
        private static void ApplyServiceStateDirectoryAcl(string serviceStateDirectory)
        {
            // SetAccessControl needs the directory to exist. CreateDirectory does nothing when it
            // already does.
            Directory.CreateDirectory(serviceStateDirectory);
            new DirectoryInfo(serviceStateDirectory).SetAccessControl(CreateServiceStateDirectorySecurity());
        }

        [SupportedOSPlatform("windows")]
        private static void RepairChildWritableFiles(string directory)
        {
            foreach (var fileName in ChildWritableFileNames)
            {
                // Repair ONLY if the file already exists. Creating an empty
                // file with SYSTEM ownership would shift the shared state to
                // denial-of-read and trip the restore gates; a missing file
                // is later created by its writer and repaired on next startup.
                var path = Path.Combine(directory, fileName);
                if (!File.Exists(path))
                {
                    continue;
                }

                try
                {
                    new FileInfo(path).SetAccessControl(CreateChildWritableFileSecurity());
                }
                catch
                {
                    // Failure to stamp a pre-existing file is non-fatal: the
                    // next startup retries, and the restore gates fail safe
                    // meanwhile.
                }
            }
        }

        /// <summary>
        /// Both inheritance flags with no propagation flags apply the right to the directory itself
        /// and to every file and subfolder below it.
        /// </summary>
        [SupportedOSPlatform("windows")]
        private static void AddFullControlInherited(FileSystemSecurity security, WellKnownSidType sidType)
        {
            AddInheritedRule(
                security,
                sidType,
                FileSystemRights.FullControl,
                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit);
        }

        [SupportedOSPlatform("windows")]
        private static void AddFullControl(FileSystemSecurity security, WellKnownSidType sidType)
        {
            security.AddAccessRule(new FileSystemAccessRule(
                new SecurityIdentifier(sidType, domainSid: null),
                FileSystemRights.FullControl,
                AccessControlType.Allow));
        }

        [SupportedOSPlatform("windows")]
        private static void AddInheritedRule(
            FileSystemSecurity security,
            WellKnownSidType sidType,
            FileSystemRights rights,
            InheritanceFlags inheritance)
        {
            security.AddAccessRule(new FileSystemAccessRule(
                new SecurityIdentifier(sidType, domainSid: null),
                rights,
                inheritance,
                PropagationFlags.None,
                AccessControlType.Allow));
        }

        /// <summary>
        /// Permission granted on the directory object itself (no inheritance),
        /// for create-only semantics at the root.
        /// </summary>
        [SupportedOSPlatform("windows")]
        private static void AddThisContainerOnlyRule(
            FileSystemSecurity security,
            WellKnownSidType sidType,
            FileSystemRights rights)
        {
            // On a directory, AppendData is the create-subdirectories right. With no inheritance,
            // neither right reaches the files inside.
            security.AddAccessRule(new FileSystemAccessRule(
                new SecurityIdentifier(sidType, domainSid: null),
                rights,
                InheritanceFlags.None,
                PropagationFlags.None,
                AccessControlType.Allow));
        }

        [SupportedOSPlatform("windows")]
        private static void AddCreatorOwnerInheritedFullControl(FileSystemSecurity security)
        {
            security.AddAccessRule(new FileSystemAccessRule(
                new SecurityIdentifier(WellKnownSidType.CreatorOwnerSid, domainSid: null),
                FileSystemRights.FullControl,
                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                PropagationFlags.InheritOnly,
                AccessControlType.Allow));
        }
    }
}
