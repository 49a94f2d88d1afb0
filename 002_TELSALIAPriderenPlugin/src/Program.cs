/*
 * Process entry point. It prepares the log folder and logging, TLS protocols, registry settings,
 * startup parameters, the locale manager, the browser emulation key and CefSharp. It then runs
 * PluginController.Main and returns its code as the process exit code. Order matters: the log
 * folder and global log properties exist before logging is configured, and the stored Host
 * overrides the parameters before the controller reads them. Controller exceptions are shown to
 * the user, using a server error message when the inner exception carries one, and map to the
 * Exception exit code.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Net;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Windows.Forms;
using log4net;
using log4net.Config;
using Microsoft.Win32;
using Newtonsoft.Json;
using SELTARIX.Library.Logging;
using TELSALIA.Prideren.Plugin.Classes;
using SELTARIX.Locale;
using CefSharp;
using CefSharp.WinForms;
using log4net.Util;

namespace TELSALIA.Prideren.Plugin
{
    static class Program
    {
        private static ContextLog log = new ContextLog(typeof(Program));

        /// <summary>
        /// Writes a DWORD named after the executable under the per-user Internet Explorer
        /// FeatureControl key for the given feature. The WebBrowser control reads this value for
        /// that process name.
        /// </summary>
        private static void SetBrowserFeatureControlKey(string feature, string appName, uint value)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(
                    @"Software\Microsoft\Internet Explorer\Main\FeatureControl\" + feature,
                    RegistryKeyPermissionCheck.ReadWriteSubTree))
            {
                key.SetValue(appName, value, RegistryValueKind.DWord);
            }
        }

        /// <summary>
        /// Maps the installed Internet Explorer major version to a FEATURE_BROWSER_EMULATION value.
        /// </summary>
        private static UInt32 GetBrowserEmulationMode()
        {
            int browserVersion = 7;
            using (var ieKey = Registry.LocalMachine.OpenSubKey(
                    @"SOFTWARE\Microsoft\Internet Explorer",
                    RegistryKeyPermissionCheck.ReadSubTree,
                    RegistryRights.QueryValues))
            {
                // svcVersion is read first and Version only as a fallback; when neither exists, an
                // ApplicationException stops startup.
                var version = ieKey.GetValue("svcVersion");
                if (null == version)
                {
                    version = ieKey.GetValue("Version");
                    if (null == version)
                        throw new ApplicationException("Microsoft Internet Explorer is required!");
                }
                // Only the part before the first dot counts, so "11.0.9600" gives 11. If parsing
                // fails, TryParse sets browserVersion to 0.
                int.TryParse(version.ToString().Split('.')[0], out browserVersion);
            }

            UInt32 mode = 11000; // Internet Explorer 11. Webpages containing standards-based !DOCTYPE directives are displayed in IE11 Standards mode. 
            // Versions 7 to 10 map to their own value, so 9 gives 9000. Version 11, a 0 from a
            // failed parse and any other number keep 11000.
            switch (browserVersion)
            {
                case 7:
                    mode = 7000; // Webpages containing standards-based !DOCTYPE directives are displayed in IE7 Standards mode. 
                    break;
                case 8:
                    mode = 8000; // Webpages containing standards-based !DOCTYPE directives are displayed in IE8 mode.
                    break;
                case 9:
                    mode = 9000; // Internet Explorer 9. Webpages containing standards-based !DOCTYPE directives are displayed in IE9 mode.                    
                    break;
                case 10:
                    mode = 10000; // Internet Explorer 10.
                    break;
            }
            return mode;
        }

        [STAThread]
        static int Main()
        {
            // The folder must exist before logging is configured, because AppLogFile points into
            // it.
            if (!Directory.Exists(AppData.LogPath))
            {
                Directory.CreateDirectory(AppData.LogPath);
            }


            // TraceFilter copies every ContextLog entry to the Trace listeners.
            ContextLog.Filters.Add(new TraceFilter());
            // These global properties are set before XmlConfigurator.Configure so the XML
            // configuration can use them when its appenders start.
            GlobalContext.Properties["LogName"] = AppData.AppLogFile;
            GlobalContext.Properties["AppVersion"] = Application.ProductVersion;
            GlobalContext.Properties["AppName"] = Application.ProductName;
            // Enables TLS 1.0, 1.1 and 1.2 for outgoing connections that go through
            // ServicePointManager, such as WebClient downloads.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls
                   | SecurityProtocolType.Tls11
                   | SecurityProtocolType.Tls12;

            XmlConfigurator.Configure();
            // Logs exceptions that escape any thread; this does not stop the process from
            // terminating.
            AppDomain.CurrentDomain.UnhandledException += (s, e) => log.Fatal("Unhandled Exception", e.ExceptionObject as Exception);

            log.Debug("");
            log.Debug("Program started at " + DateTime.Now.ToLongDateString() + " / " + DateTime.Now.ToLongTimeString());
            log.Debug("");

            // AutoFlush writes each Trace line immediately, so TraceFilter output is not lost if
            // the process ends abruptly.
            Trace.AutoFlush = true;

            // Constructing Settings loads the registry values and creates the key with defaults on
            // first run.
            var settings = new Settings();
            log.Debug("Read Settings from " + settings.RegKey);

            log.Debug("Init Parameters");
            var parameters = StartupParameters.FromParameters();

            // A Host stored in the registry overrides the one from the startup parameters.
            if (!String.IsNullOrEmpty(settings.Host)) parameters.Host = settings.Host;

            log.Debug("Init Localemanager");
            // German is the base culture, and language packs are loaded from the Langs folder.
            LocaleManager.Global = new LangpackLocaleManager(new
                   System.Globalization.CultureInfo("de-DE"), AppData.LangPath);

            log.Debug("Init Webbrowser");
            // The registry value must be named after the executable file, such as "Plugin.exe",
            // for the emulation mode to apply to this process.
            string appName = Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName);
            SetBrowserFeatureControlKey("FEATURE_BROWSER_EMULATION", appName, GetBrowserEmulationMode());

            // This check runs after the browser setup, so the registry value is written even when
            // the vendor check exits here.
            if (String.IsNullOrEmpty(parameters.Vendor))
            {
                log.Debug("Vendor Key not found. Quit Application!");
                return (int)StartupParameters.ExitCode.VendorNotFound;
            }




            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            var cefSettings = new CefSettings();
            // The CEF cache goes to a "CEF" folder under the user's local application data.
            cefSettings.CachePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "\\CEF";

            // Initialized here, before the controller opens any browser form.
            Cef.Initialize(cefSettings);



            try
            {
                var controller = new PluginController(parameters, settings);
                return controller.Main();
            }
            catch (Exception ex)
            {
                log.Fatal("Fehler in Plugin Controller", ex);
                if (ex.InnerException != null)
                {
                    RemoteException exception = null;
                    try
                    {
                        // The inner exception's message is tried as a JSON server error. A message
                        // that is not valid JSON throws JsonException, which is ignored so the
                        // generic message below is used.
                        exception = JsonConvert.DeserializeObject<RemoteException>(ex.InnerException.Message);
                    }
                    catch (JsonException)
                    {
                    }
                    // Only a parsed error with a non-empty ExceptionMessage shows its type and
                    // message; anything else falls through.
                    if (exception != null && !String.IsNullOrEmpty(exception.ExceptionMessage))
                    {
                        MessageBox.Show(exception.ExceptionType + " " + exception.ExceptionMessage);
                        return (int)StartupParameters.ExitCode.Exception;
                    }
                }
                MessageBox.Show(Texts.Format("Fehler in Plugin Controller: {0}", ex.Message));
                return (int)StartupParameters.ExitCode.Exception;
            }
        }
    }
}
