/*
 * Reports whether the process has a package identity by calling GetCurrentPackageFullName with a
 * zero-length buffer; any return code other than 15700 counts as true.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace AlriTra.Tray.Helpers
{
    public class RuntimeHelper
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern int GetCurrentPackageFullName(ref int packageFullNameLength, StringBuilder packageFullName);
        public static bool IsMSIX
        {
            get
            {
                int length = 0;

                return !(GetCurrentPackageFullName(ref length, null) == 15700L);
            }
        }
    }
}
