/*
 * Drives one plugin session from the startup parameters. Main signs in through the browser when no
 * token is held, then dispatches the requested action. Each action opens a CORContextUOW with the
 * parameters and token and navigates FormBrowser to a server dialog URL. The wizard action then
 * fetches the resulting signage and writes every requested output file, while PictureBought copies
 * a purchased picture to the outputs. The token must arrive through SetToken during the login
 * navigation, or Main throws. The splash form is shared state reused across steps, and the Browser
 * setters run their work on the form's thread through Invoke.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Windows.Forms;
using TELSALIA.Prideren.Plugin.Args;
using TELSALIA.Prideren.Plugin.Classes;
using RestSharp;
using RestSharp.Serialization.Json;
using SELTARIX.Library.Logging;
using SELTARIX.Locale;
using static SELTARIX.Locale.Texts;
using Retry = SELTARIX.Library.Retry;

namespace TELSALIA.Prideren.Plugin
{
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Security.Permissions.PermissionSet(
        System.Security.Permissions.SecurityAction.Demand,
        Name = "FullTrust")]
    public class PluginController
    {
        /// <summary>
        /// Empty until SetToken runs; Main treats empty as not signed in.
        /// </summary>
        private string token;

        private StartupParameters parameters;

        private static ContextLog log = new ContextLog(typeof(PluginController));

        /// <summary>
        /// Created lazily by ShowSplash and kept for reuse; the copy constructor shares the same
        /// instance.
        /// </summary>
        private FormSplash splash;
        public FormBrowser Browser { get; set; }

        public Settings Settings { get; internal set; }

        // shitty code duplication. Without the duplication, 
        // the resulting imaged might have the wrong DPI
        private Image imageFromFileWithoutLock(Stream stream)
        {
            // Copying into a new Bitmap detaches the result from the stream. The source image is
            // disposed here, and the caller owns and must dispose the returned bitmap.
            var myImage = Image.FromStream(stream);
            var newImage = new Bitmap(myImage);
            newImage.SetResolution(myImage.HorizontalResolution, myImage.VerticalResolution);
            myImage.Dispose();
            return newImage;
        }

        private void performSelectPhoto_Output(CORContextUOW context, StartupParameters.Output output, string filename)
        {
            switch (output.Type)
            {
                case OutputType.Picture:
                    // The copy keeps the output's folder and base name but takes the downloaded
                    // file's extension. For example, output "pic.jpg" with a downloaded "x.png"
                    // becomes "pic.png".
                    var filenameDest = Path.Combine(Path.GetDirectoryName(output.Filename),
                                            Path.GetFileNameWithoutExtension(output.Filename) + Path.GetExtension(filename));
                    int counter = 0;
                    // File.Copy below does not overwrite, so taken names get a counter: "pic.png",
                    // then "pic_1.png", then "pic_2.png". The caller deletes only the exact output
                    // name, so with a different extension an older file can still be in the way.
                    while (File.Exists(filenameDest))
                    {
                        counter++;
                        filenameDest = Path.Combine(
                            Path.GetDirectoryName(output.Filename),
                            Path.GetFileNameWithoutExtension(output.Filename) + "_" + counter + Path.GetExtension(filename));
                    }

                    File.Copy(filename, filenameDest);
                    break;
                // These types only log and return without throwing, so the caller's retry does not
                // repeat them and they count as done.
                case OutputType.Pdf:
                case OutputType.Thumbnail:
                case OutputType.Status:
                    log.Error("Unknown/Unsupported output: " + output.Type, null);
                    break;
            }
        }

        private void performWizardAction_Output(CORContextUOW context, StartupParameters.Output output, Signage signage)
        {
            switch (output.Type)
            {
                case OutputType.Pdf:
                    // Requests the PDF with images capped at 150 DPI and streams it into the
                    // output file, which File.Create truncates if it exists.
                    using (var pdf = context.Signages.DownloadPdf(signage.SignageID, new DownloadPdfArgs
                    {
                        MaxImageDPI = 150
                    }))
                    {
                        using (var fs = File.Create(output.Filename))
                        {
                            pdf.CopyTo(fs);
                        }
                    }
                    break;
                case OutputType.Thumbnail:
                    string thumbnailHash = null;
                    using (var image = context.Signages.Thumbnail(signage.SignageID, output.Width, output.Height, out thumbnailHash))
                    using (var bmp = imageFromFileWithoutLock(image))
                    {
                        // Writes PNG only for a ".png" extension in any case; every other
                        // extension gets JPEG data.
                        bmp.Save(output.Filename, Path.GetExtension(output.Filename).ToLower() == ".png" ? System.Drawing.Imaging.ImageFormat.Png : System.Drawing.Imaging.ImageFormat.Jpeg);
                    }
                    break;
                case OutputType.Status:
                    // The ID is serialized negated and restored right after, so the signage object
                    // stays intact for later outputs and retries. For example, ID 42 is written as
                    // -42, the sign that performWizardAction's ProjectID uses to pick EditDialog
                    // and RecreateDialog.
                    signage.SignageID = -signage.SignageID;
                    var data = Newtonsoft.Json.JsonConvert.SerializeObject(signage);
                    signage.SignageID = -signage.SignageID;
                    File.WriteAllText(output.Filename, data);
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// Opens or creates a signage in the browser editor, then writes every requested output.
        /// Returns UserAbort when the browser step is cancelled or any output fails, and Success
        /// otherwise.
        /// </summary>
        private int performWizardAction()
        {
            Signage.Dialog dialog = null;

            using (var context = new CORContextUOW(parameters, token))
            {

                // Vorhandenes Projekt?
                if (parameters.ProjectID != null && parameters.ProjectID != 0)
                {

                    ShowSplash(SELTARIX.Locale.Texts._("Initialisiere Projekt.."));

                    // recreated
                    if (parameters.Recreate == true)
                    {
                        // A negative ProjectID selects RecreateDialog with its absolute value, and
                        // a positive one selects RecreateDialog_PD; for example, -17 calls
                        // RecreateDialog(17).
                        dialog = parameters.ProjectID <= 0 ? context.Signages.RecreateDialog(Math.Abs(parameters.ProjectID.Value), parameters.CreateSignageArgs) :
                            context.Signages.RecreateDialog_PD(parameters.ProjectID.Value, parameters.CreateSignageArgs);

                        // Direkt öffnen?
                        if (!parameters.Silent && !FormBrowser.Navigate(this, parameters.ParentWnd, dialog.Url, _("Lade Editor..."), null))
                        {
                            return (int)StartupParameters.ExitCode.UserAbort;
                        }
                    }
                    else
                    {
                        // Same sign rule as above: negative IDs go to EditDialog with the absolute
                        // value, positive ones to EditDialog_PD.
                        dialog = parameters.ProjectID <= 0 ? context.Signages.EditDialog(Math.Abs(parameters.ProjectID.Value)) :
                            context.Signages.EditDialog_PD(parameters.ProjectID.Value);

                        if (!FormBrowser.Navigate(this, parameters.ParentWnd, dialog.Url, _("Lade Editor..."), null))
                            return (int)StartupParameters.ExitCode.UserAbort;
                    }

                }

                // kein Bestellvorgang vorhanden
                else
                {

                    ShowSplash(SELTARIX.Locale.Texts._("Initialisiere Wizard.."));
                    // A null or zero ProjectID means a new signage is created from
                    // CreateSignageArgs.
                    dialog = context.Signages.CreateDialog(parameters.CreateSignageArgs);

                    if (!FormBrowser.Navigate(this, parameters.ParentWnd, dialog.Url, _("Lade Editor..."), null))
                        return (int)StartupParameters.ExitCode.UserAbort;

                    // eingabe erledigt..

                }

                var signageId = dialog.SignageID;

                ShowSplash(SELTARIX.Locale.Texts._("Erzeuge Ausgaben..."));
                // Fetched after the browser step, so the outputs use the signage as it stands at
                // that point.
                var signage = context.Signages.Get(dialog.SignageID);
                var c = new WebClient();

                foreach (var output in parameters.Outputs)
                {
                    try
                    {
                        // Old output files are removed first so a failed run does not leave a
                        // previous file looking like a new result.
                        if (File.Exists(output.Filename)) File.Delete(output.Filename);
                        Retry.ExecuteVoid(() => performWizardAction_Output(context, output, signage), 5, 1000);
                    }
                    catch (Exception ex)
                    {
                        // The first output that still fails ends the action with UserAbort and
                        // leaves later outputs unwritten. The splash stays up until Main's finally
                        // hides it.
                        log.Fatal(SELTARIX.Locale.Texts._("Fehler beim Erstellen des Output: ") + output.Filename, ex);
                        return (int)StartupParameters.ExitCode.UserAbort;
                    }
                }



                HideSplash();
            }

            return (int)StartupParameters.ExitCode.Success;
        }

        public StartupParameters Parameters
        {
            get
            {
                return this.parameters;
            }
        }

        /// <summary>
        /// The token starts empty, so Main will run the login step.
        /// </summary>
        public PluginController(StartupParameters parameters, Settings settings)
        {
            this.parameters = parameters;
            this.Settings = settings;
        }

        /// <summary>
        /// Copies the token and splash as well, so a copy skips login and reuses the same splash
        /// form.
        /// </summary>
        public PluginController(PluginController controller) : this(controller.parameters, controller.Settings)
        {
            this.token = controller.token;
            this.splash = controller.splash;
        }

        public void SetTitle(string text)
        {
            // Browser.Invoke runs the assignment on the thread that owns the form, so Browser must
            // be set before any of these setters is called.
            Browser.Invoke(new Action(() => Browser.Text = text));
        }

        public void SetNavigation(bool b)
        {
            Browser.Invoke(new Action(() => Browser.Navigation = b));
        }

        public void SetWindowSize(int width, int height, bool resizable)
        {
            Browser.Invoke(new Action(() =>
            {
                if (Browser == null) throw new Exception("No Browser active");
                // While Navigation is on, size requests are ignored.
                if (Browser.Navigation) return;
                Browser.SetWindowSize(width, height, resizable);
            }));

        }

        public void SetToken(string token)
        {
            this.token = token;
        }

        public void Finish(bool abort)
        {
            Browser.Invoke(new Action(() =>
            {
                if (Browser == null) throw new Exception("No Browser active");
                // Setting DialogResult on a form shown with ShowDialog closes it. This ends the
                // browser dialog with OK, or with Abort when abort is true.
                Browser.DialogResult = abort ? DialogResult.Abort : DialogResult.OK;
            }));


        }

        public void SetButtonClose(bool visible)
        {
            Browser.Invoke(new Action(() => Browser.ShowCloseButton = visible));
        }

        public void DownloadAnStart(string url)
        {
            var uri = new Uri(url);
            if (MessageBox.Show(_("Datei herunterladen und öffnen?") + Environment.NewLine + uri.AbsoluteUri,
                    _("Download"), MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
                return;
            var webClient = new WebClient();
            // GetTempFileName creates an empty .tmp file. Appending the URL's extension gives a
            // separate name the shell can open with the right program; for example, "tmp1A.tmp"
            // plus ".pdf" becomes "tmp1A.tmp.pdf".
            var tempFile = Path.GetTempFileName() + Path.GetExtension(uri.LocalPath);
            webClient.DownloadFile(url, tempFile);
            // Process.Start with a file path opens the file with the program associated with its
            // extension.
            System.Diagnostics.Process.Start(tempFile);
        }

        public void ShowSplash(string status)
        {
            // Created on first use and reused afterwards.
            if (splash == null)
                splash = new FormSplash();

            splash.Status = status;
            if (!splash.Visible)
                splash.Show(this.parameters.ParentWnd);
            // DoEvents lets the splash paint its new status even though the UI thread then blocks
            // in synchronous server calls.
            Application.DoEvents();
        }

        public void HideSplash()
        {
            // Only hides the splash; the form is kept for the next ShowSplash.
            if (splash != null && splash.Visible)
                splash.Hide();

            Application.DoEvents();
        }

        /// <summary>
        /// Downloads a purchased picture and copies it to every Picture output. Failures are logged
        /// and reported in a message box rather than thrown.
        /// </summary>
        public void PictureBought(string url)
        {
            using (var context = new CORContextUOW(this.parameters, this.token))
            {
                ShowSplash(_("Einkauf wird heruntergeladen..."));

                var webClient = new WebClient();
                var uri = new Uri(url);
                // Same temp naming as DownloadAnStart, so the extension passed on to the output
                // files comes from the URL path.
                var tempFile = Path.GetTempFileName() + Path.GetExtension(uri.LocalPath);
                webClient.DownloadFile(url, tempFile);

                foreach (var output in parameters.Outputs)
                {
                    try
                    {
                        if (File.Exists(output.Filename)) File.Delete(output.Filename);
                        Retry.ExecuteVoid(() => performSelectPhoto_Output(context, output, tempFile), 5, 1000);
                    }
                    catch (Exception ex)
                    {
                        // The first failing output hides the splash and stops the loop before the
                        // remaining outputs are written.
                        log.Fatal(SELTARIX.Locale.Texts._("Fehler beim Erstellen des Output: ") + output.Filename, ex);
                        HideSplash();
                        MessageBox.Show(SELTARIX.Locale.Texts._("Beim Herunterladen sind Fehler aufgetreten!"));
                        return;
                    }
                }

                HideSplash();

                MessageBox.Show(SELTARIX.Locale.Texts._("Bild wurde gekauft und an Ihr Programm übergeben!"));
            }
        }

        private int selectPhoto()
        {
            using (var context = new CORContextUOW(this.parameters, token))
            {
                var buttons = new Dictionary<string, string>();
                // Maps the "/photos/details" path to a localized button label for the browser; the
                // other dialogs pass an empty map.
                buttons.Add("/photos/details", _("Detailseite laden..."));

                var dialog = context.PlantPictures.Select(new SelectPlantPictureArgs(this.parameters.Name));

                if (!FormBrowser.Navigate(this, this.parameters.ParentWnd, dialog.Url, _("Lade Bildauswahl..."), buttons)) return (int)StartupParameters.ExitCode.UserAbort;
            }

            return (int)StartupParameters.ExitCode.Success;
        }

        private int orderSystem()
        {
            using (var context = new CORContextUOW(this.parameters, token))
            {
                var buttons = new Dictionary<string, string>();

                var dialog = context.Signages.OrderSystemDialog(new OrderSystemArgs());

                if (!FormBrowser.Navigate(this, this.parameters.ParentWnd, dialog.Url, _("Lade Bestellsystem..."), buttons)) return (int)StartupParameters.ExitCode.UserAbort;
            }

            return (int)StartupParameters.ExitCode.Success;
        }

        private int printSystem()
        {
            using (var context = new CORContextUOW(this.parameters, token))
            {
                var buttons = new Dictionary<string, string>();

                var dialog = context.Signages.PrintSystemDialog(new OrderSystemArgs());

                if (!FormBrowser.Navigate(this, this.parameters.ParentWnd, dialog.Url, _("Lade Drucksystem..."), buttons)) return (int)StartupParameters.ExitCode.UserAbort;
            }

            return (int)StartupParameters.ExitCode.Success;
        }

        private int printProjects()
        {
            using (var context = new CORContextUOW(this.parameters, token))
            {
                var buttons = new Dictionary<string, string>();

                // The project list is opened through SearchDialog with an empty OrderSystemArgs.
                var dialog = context.Signages.SearchDialog(new OrderSystemArgs());

                if (!FormBrowser.Navigate(this, this.parameters.ParentWnd, dialog.Url, _("Lade Projektverwaltung..."), buttons)) return (int)StartupParameters.ExitCode.UserAbort;
            }

            return (int)StartupParameters.ExitCode.Success;
        }

        /// <summary>
        /// Runs one session and returns an ExitCode value as int. The order is: action check,
        /// login, token check, dispatch.
        /// </summary>
        public int Main()
        {

            // NoAction is returned before any login or UI work.
            if (string.IsNullOrEmpty(this.parameters.Action)) return (int)StartupParameters.ExitCode.NoAction;

            // Login
            if (string.IsNullOrEmpty(this.token))
            {
                // This context only builds the login URL, so it is given the placeholder token
                // "--".
                var context = new CORContextUOW(this.parameters, "--");

                // A fresh login is forced for the "userdata" action or when the parameters carry a
                // "ForceLogin" key.
                bool forceLogin = parameters.Action == "userdata" || parameters.Keys.ContainsKey("ForceLogin");


                if (!FormBrowser.Navigate(this, this.parameters.ParentWnd, context.LoginUrl(forceLogin, this.parameters.Vendor, this.Settings.Provider), _("Anmeldung.."), null))
                    return (int)StartupParameters.ExitCode.UserAbort;

                // "userdata" needs only the login, so it ends here with Success.
                if (parameters.Action == "userdata") return (int)StartupParameters.ExitCode.Success;
            }

            // A successful navigation does not guarantee a token. If SetToken was never called,
            // this throws and Program.Main reports the error.
            if (string.IsNullOrEmpty(this.token)) throw new Exception("No token present");


            try
            {
                // Action names are matched exactly, with case.
                switch (this.parameters.Action)
                {
                    case "wizard": return performWizardAction();
                    case "selectphoto": return selectPhoto();
                    case "ordersystem": return orderSystem();
                    case "printcenter": return printSystem();
                    case "printprojects": return printProjects();
                    default:
                        log.Error("Unknown/Unsupported Action: " + this.parameters.Action + " Quit Application");
                        return (int)StartupParameters.ExitCode.UnknownOption;
                }
            }
            finally
            {
                // Runs on every return and exception, which also hides the splash left up by
                // performWizardAction's error path.
                this.HideSplash();
            }


        }
    }
}
