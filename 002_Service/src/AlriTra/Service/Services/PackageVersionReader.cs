using System.Runtime.InteropServices;
using System.Text;

namespace AlriTra.Service.Services;

internal static class PackageVersionReader
{
    private const int ErrorSuccess = 0;
    private const int ErrorInsufficientBuffer = 122;
    private const int PackageVersionPart = 1;

    [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
    private static extern int GetCurrentPackageFullName(ref int packageFullNameLength, StringBuilder? packageFullName);

    /// <summary>
    /// Returns the version part of the current package full name, for example "1.2.3.0".
    /// Returns an empty string if the process is not running inside a package.
    /// </summary>
    public static string GetPackageVersion()
    {
        var length = 0;

        // First call with a null buffer only asks for the required length in characters; any other
        // result, such as not running in a package, ends here.
        if (GetCurrentPackageFullName(ref length, null) != ErrorInsufficientBuffer)
        {
            return string.Empty;
        }

        var packageFullName = new StringBuilder(length);

        // The second call fills the buffer sized by the first; it can still fail, so the result is
        // rechecked.
        if (GetCurrentPackageFullName(ref length, packageFullName) != ErrorSuccess)
        {
            return string.Empty;
        }

        var parts = packageFullName.ToString().Split('_');
        return parts.Length > PackageVersionPart ? parts[PackageVersionPart] : string.Empty;
    }
}
