/*
 * Central static source of application paths and metadata. Install-relative folders all derive
 * from ApplicationPath, which ends in a backslash, so each subfolder is built by plain
 * concatenation. Logs live under the user's local application data instead. AppLogFile is computed
 * once, when the type is initialized, from LogPath and the current date.
 */
using System.IO;
using System.Windows.Forms;

namespace TELSALIA.Prideren.Plugin.Classes
{
    internal class AppData
    {
        /// <summary>
        /// Starts at 255 until something assigns a real exit code.
        /// </summary>
        public static int ExitCode = 255;

        /// <summary>
        /// Checks whether a data type is supported
        /// </summary>
        public static bool IsSupported(long type)
        {

            // Any type above 12 is rejected; every other value, negatives included, is accepted.
            if (type > 12) return false;





            return true;
        }

        public static bool ProviderSupported(string provider)
        {
            return false;
        }

        public static string ApplicationVersion => System.Reflection.Assembly.GetExecutingAssembly().GetName().Version
                .ToString();

        public static string ApplicationName => System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;

        /// <summary>
        /// Path of the running application.
        /// </summary>
        public static string ApplicationPath => Application.StartupPath + "\\";

        /// <summary>
        /// Built once, when the class is first used. Slashes in the culture's short date become
        /// dashes so the date can serve as a file name. The name does not change if the process
        /// runs past midnight.
        /// </summary>
        public static string AppLogFile = LogPath + System.DateTime.Now.ToShortDateString().Replace('/', '-') + ".log";

        public static string LogPath
        {
            get
            {

                // Uses the entry assembly's name, which can differ from the executing assembly
                // behind ApplicationName when this code runs as a library. The trailing "Log\\"
                // keeps the separator so AppLogFile can append a file name directly.
                string folder = System.IO.Path.Combine(System.Environment.GetFolderPath(
                           System.Environment.SpecialFolder.LocalApplicationData),
                           System.Reflection.Assembly.GetEntryAssembly().GetName().Name, "Log\\");

                return folder;
            }

        }

        public static string FilesPath => ApplicationPath + "Files\\";

        /// <summary>
        /// All plugins stored here;
        /// </summary>
        public static string PluginsPath => ApplicationPath + "Plugins\\";

        public static string PluginsDataPath => ApplicationPath + "Plugins\\Data\\";

        /// <summary>
        /// All Skins
        /// </summary>
        public static string SkinsPath => ApplicationPath + "Skins\\";

        public static string ProfilesPath => ApplicationPath + "Profiles\\";

        public static string DataPath => ApplicationPath + "Data\\";

        public static string LangPath => ApplicationPath + "Langs\\";
    }
}
