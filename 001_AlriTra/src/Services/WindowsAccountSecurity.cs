/*
 * Reports whether the current Windows account is an administrator. On other operating systems it
 * answers false. On Windows it checks the Administrator role first, then looks for the built-in
 * Administrators SID in the token's groups, and any exception yields false.
 */
using System.Runtime.Versioning;
using System.Security.Principal;
using AlriTra.Contracts.Services;

namespace AlriTra.Services;

public sealed class WindowsAccountSecurity : IWindowsAccountSecurity
{
    public bool IsCurrentAccountAdministrator()
    {
        if (!OperatingSystem.IsWindows())
        {
            return false;
        }

        return IsAdministratorAccount();
    }

    [SupportedOSPlatform("windows")]
    private static bool IsAdministratorAccount()
    {
        try
        {
            using var identity = WindowsIdentity.GetCurrent();
            var principal = new WindowsPrincipal(identity);
            if (principal.IsInRole(WindowsBuiltInRole.Administrator))
            {
                return true;
            }

            // When the role check fails, this second check looks for the Administrators SID
            // directly in the token's group list.
            var administratorsSid = new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null);
            var groups = identity.Groups;
            if (groups == null)
            {
                return false;
            }

            foreach (var group in groups)
            {
                if (group is SecurityIdentifier sid && sid == administratorsSid)
                {
                    return true;
                }
            }

            return false;
        }
        catch
        {
            // Any failure while reading the identity or its groups is reported as not an
            // administrator.
            return false;
        }
    }
}
