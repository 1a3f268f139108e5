using System.Runtime.InteropServices;

namespace AlriTra.Helpers;

public class RuntimeHelper
{
    /// <summary>
    /// Reliably determines if the application is packaged as an MSIX application.
    /// </summary>
    public static bool IsMSIX
    {
        get
        {
            // Query the current process package name.
            // APPMODEL_ERROR_NO_PACKAGE (15700) indicates an unpackaged environment.
            var length = 0;
            // With a zero length and no buffer, a packaged process returns an insufficient-buffer
            // code rather than success. Any code other than no-package therefore counts as
            // packaged.
            int result = GetCurrentPackageFullName(ref length, null);
            return result != 15700L;
        }
    }

    // Kernel32 API: Retrieves the full package name for the current process.
    // Reference: https://learn.microsoft.com
    [System.Runtime.InteropServices.DllImport("kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true)]
    static extern int GetCurrentPackageFullName(ref int packageFullNameLength, System.Text.StringBuilder? packageFullName);
}
