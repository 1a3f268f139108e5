using System.Reflection;
using AlriTra.Core.Contracts.Services;
using AlriTra.Helpers;

namespace AlriTra.Services;

/// <summary>
/// A packaged app reports its package version, as the service reads it for the same install, so
/// versions written into the shared enforcement state compare equal; an unpackaged app reports its
/// assembly version.
/// </summary>
public class InstalledVersionProvider : IInstalledVersionProvider
{
    private const string UnknownVersion = "0.0.0";

    public string GetInstalledVersion()
    {
        try
        {
            if (RuntimeHelper.IsMSIX)
            {
                var version = Windows.ApplicationModel.Package.Current.Id.Version;
                return $"{version.Major}.{version.Minor}.{version.Build}.{version.Revision}";
            }

            return Assembly.GetExecutingAssembly().GetName().Version?.ToString() ?? UnknownVersion;
        }
        catch
        {
            return UnknownVersion;
        }
    }
}
