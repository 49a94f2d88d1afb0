using System;
using System.Runtime.InteropServices;

namespace SELTARIX.Library
{
    /// <summary>
    /// user32 calls on a window handle.
    /// </summary>
    public static class MessageHelper
    {
        [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
        private static extern bool setForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll", EntryPoint = "BringWindowToTop")]
        private static extern bool bringWindowToTop(IntPtr hWnd);

        // Without user32 (Mono on Linux) both report failure; the caller's managed BringToFront stands in.
        public static bool SetForegroundWindow(int hWnd)
        {
            try { return setForegroundWindow((IntPtr)hWnd); }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException) { return false; }
        }

        public static bool BringWindowToTop(int hWnd)
        {
            try { return bringWindowToTop((IntPtr)hWnd); }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException) { return false; }
        }
    }
}
