/*
 * Turns a CSIDL folder id into a file-system path by asking shell32 for the folder's item-id list
 * and then converting that list to a path string. If shell32 or its entry point cannot be loaded,
 * GetFolderPath falls back to Environment.GetFolderPath with the same number, so the CSIDL values
 * must keep matching the shell's numbering.
 */
using System;
using System.Text;
using System.Reflection;
using System.Xml.XPath;
using System.IO;
using System.Runtime.InteropServices;

namespace SELTARIX.Library
{
    public class SpecialFolders
    {
        //Special Folder locations
        public enum CSIDL
        {
            /// <summary>
            /// Values count up from 0, so PERSONAL is 5 and MYVIDEO is 14; each value is cast to
            /// int and passed unchanged as nFolder.
            /// </summary>
            DESKTOP = 0,
            INTERNET,
            PROGRAMS,
            CONTROLS,
            PRINTERS,
            PERSONAL,
            FAVORITES,
            STARTUP,
            RECENT,
            SENDTO,
            BITBUCKET,
            STARTMENU,
            MYDOCUMENTS,
            MYMUSIC,
            MYVIDEO,
            /// <summary>
            /// The explicit 16 skips 15, and the members after it continue from there: DRIVES is
            /// 17, APPDATA is 26 and CONNECTIONS is 49.
            /// </summary>
            DESKTOPDIRECTORY = 16,
            DRIVES,
            NETWORK,
            NETHOOD,
            FONTS,
            TEMPLATES,
            COMMON_STARTMENU,
            COMMON_PROGRAMS,
            COMMON_STARTUP,
            COMMON_DESKTOPDIRECTORY,
            APPDATA,
            PRINTHOOD,
            LOCAL_APPDATA,
            ALTSTARTUP,
            COMMON_ALTSTARTUP,
            COMMON_FAVORITES,
            INTERNET_CACHE,
            COOKIES,
            HISTORY,
            COMMON_APPDATA,
            WINDOWS,
            SYSTEM,
            PROGRAM_FILES,
            MYPICTURES,
            PROFILE,
            SYSTEMX86,
            PROGRAM_FILESX86,
            PROGRAM_FILES_COMMON,
            PROGRAM_FILES_COMMONX86,
            COMMON_TEMPLATES,
            COMMON_DOCUMENTS,
            COMMON_ADMINTOOLS,
            ADMINTOOLS,
            CONNECTIONS,
            /// <summary>
            /// Numbering restarts at 53, leaving 50 to 52 unused, so CDBURN_AREA comes out as 59.
            /// </summary>
            COMMON_MUSIC = 53,
            COMMON_PICTURES,
            COMMON_VIDEO,
            RESOURCES,
            RESOURCES_LOCALIZED,
            COMMON_OEM_LINKS,
            CDBURN_AREA,
            /// <summary>
            /// Set directly to 61, so 60 is skipped.
            /// </summary>
            COMPUTERSNEARME = 61
        }

        /*
         * Methods
         * 
         * Returns the Special Folder Location
         */
        public static string GetFolderPath(CSIDL csidl)
        {
            var spidl = IntPtr.Zero;
            try { SHGetSpecialFolderLocation(IntPtr.Zero, (int)csidl, out spidl); }
            // Without shell32 (Mono on Linux) the managed lookup answers; its enum holds the CSIDL numbers.
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException) { return Environment.GetFolderPath((Environment.SpecialFolder)csidl); }
            // The HRESULT from the call is not read. A zero item-id pointer is the only sign
            // checked for a failed lookup, for example for an id the shell does not know.
            if (spidl == IntPtr.Zero)
            {
                throw new Exception("Zero Pointer");
            }
            // SHGetPathFromIDList writes at most MAX_PATH (260) characters, which fits in this
            // 511-character capacity.
            var sb = new System.Text.StringBuilder(511);
            SHGetPathFromIDList(spidl, sb);
            return sb.ToString();
        }


        /*
         * Libraries
         */
        [DllImport("Shell32.DLL", EntryPoint = "SHGetSpecialFolderLocation", SetLastError = false)]
        private static extern int SHGetSpecialFolderLocation(IntPtr hwndOwner, int nFolder, out IntPtr ppidl);

        [DllImport("Shell32.DLL", EntryPoint = "SHGetPathFromIDList", SetLastError = false)]
        private static extern int SHGetPathFromIDList(IntPtr pidl, System.Text.StringBuilder Path);
    }
}
