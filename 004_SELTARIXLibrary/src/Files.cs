using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace SELTARIX.Library
{
    /// <summary>
    /// File helpers that ask the Windows shell.
    /// </summary>
    public static class Files
    {
        private const uint SHGFI_ICON = 0x100;
        private const uint SHGFI_SMALLICON = 0x1;
        private const uint SHGFI_USEFILEATTRIBUTES = 0x10;
        private const uint FILE_ATTRIBUTE_NORMAL = 0x80;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        [DllImport("shell32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        /// <summary>
        /// The shell's small icon for files with the extension (".pdf"); null when the shell has
        /// none.
        /// </summary>
        public static Icon GetIconForExt(string ext)
        {
            var info = new SHFILEINFO();
            try
            {
                SHGetFileInfo("file" + ext, FILE_ATTRIBUTE_NORMAL, ref info, (uint)Marshal.SizeOf(info), SHGFI_ICON | SHGFI_SMALLICON | SHGFI_USEFILEATTRIBUTES);
            }
            // Without shell32 (Mono on Linux) every extension gets the stock application icon.
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException) { return SystemIcons.Application; }
            if (info.hIcon == IntPtr.Zero)
            {
                return null;
            }
            // The icon is copied, so the shell's handle can be given back.
            Icon icon = (Icon)Icon.FromHandle(info.hIcon).Clone();
            DestroyIcon(info.hIcon);
            return icon;
        }
    }
}
