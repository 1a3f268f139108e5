/*
 * Asks Remote Desktop Services for the state of the current session and reports whether it is
 * active.
 */
using System;
using System.Runtime.InteropServices;

namespace AlriTra.Tray.Helpers
{
    public static class SessionStateHelper
    {
        public enum WTS_INFO_CLASS
        {
            WTSUserName,
            WTSClientName,
            WTSSessionState = 8
        }

        /// <summary>
        /// Together with the zero server handle passed below, -1 targets the session this process
        /// runs in.
        /// </summary>
        private const int WTS_CURRENT_SESSION = -1;

        [DllImport("wtsapi32.dll", SetLastError = true)]
        private static extern bool WTSQuerySessionInformation(IntPtr hServer, int sessionId, WTS_INFO_CLASS wtsInfoClass, out IntPtr ppBuffer, out uint pBytesReturned);

        [DllImport("wtsapi32.dll", SetLastError = true)]
        private static extern void WTSFreeMemory(IntPtr pMemory);

        public static bool IsSessionActive()
        {
            IntPtr pBuffer = IntPtr.Zero;
            uint bytesReturned;
            bool isActive = false;

            // The state is read only when the query succeeds and returns data; on failure the
            // method returns false and there is no buffer to free.
            if (WTSQuerySessionInformation(IntPtr.Zero, WTS_CURRENT_SESSION, WTS_INFO_CLASS.WTSSessionState, out pBuffer, out bytesReturned) && bytesReturned > 0)
            {
                // A state value of zero counts as active, and the buffer is freed right after this
                // single read.
                isActive = Marshal.ReadInt32(pBuffer) == 0;
                WTSFreeMemory(pBuffer);
            }

            return isActive;
        }
    }
}
