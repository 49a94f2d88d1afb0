/*
 * Opens the plug-in's browser form on a page served by a local HttpListener. The page's script
 * calls the external object to set the title, navigation, close button and splash, then navigates
 * away. A WinForms timer polls the open browser forms, reads the form's state once the title
 * appears, sends a key shortcut, and closes the form through its close button so the Navigate call
 * can finish. The assertions then check the collected state, that at most one window opened, and
 * that the outside path was never fetched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using CefSharp;
using TELSALIA.Prideren.Plugin;
using TELSALIA.Prideren.Plugin.Classes;
using Xunit;

namespace Prideren.Tests.Plugin
{
    public class P8BrowserTests
    {
        [Fact]
        public void P8_Browser_external_calls_and_controls()
        {
            // Binding port 0 lets the system pick a free port. The probe is stopped so the
            // HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var host = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            var requested = new List<string>();
            var listener = new HttpListener();
            listener.Prefixes.Add(host);
            listener.Start();
            listener.BeginGetContext(function, null);
            // Serves the same page for every request, records each path under a lock, and re-arms
            // itself for the next request.
            void function(IAsyncResult ar)
            {
                var context = listener.EndGetContext(ar);
                lock (requested) requested.Add(context.Request.Url.AbsolutePath);
                var page = Encoding.UTF8.GetBytes("<html><body><script>external.SetTitle('Titel'); external.SetNavigation(true); "
                    + "external.SetButtonClose(true); external.ShowSplash('Bitte warten'); external.HideSplash(); "
                    + "location.href='" + host + "outside';</script></body></html>");
                context.Response.OutputStream.Write(page, 0, page.Length);
                context.Response.Close();
                listener.BeginGetContext(function, null);
            }

            var controller = new PluginController(StartupParameters.FromParameters(new[] { "vendor=ACME" }), new Settings());
            string title = null;
            bool navigation = false, closeButton = false, addressBar = false;
            int windows = 0;
            var timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                var forms = Application.OpenForms.OfType<FormBrowser>().ToList();
                windows = Math.Max(windows, forms.Count);
                // More than one browser form means an extra window was opened. The timer then
                // closes them all and stops, and windows keeps the highest count for the
                // assertion.
                if (forms.Count > 1) { timer.Stop(); forms.ForEach(f => f.Close()); return; }
                var form = controller.Browser;
                // Waits until the page's script has set the title.
                if (form == null || form.Text != "Titel") return;
                timer.Stop();
                title = form.Text;
                navigation = form.Navigation;
                closeButton = form.ShowCloseButton;
                bool shortcut = false;
                // Sends key code 0x78 with Alt held as a raw key-down. The test then expects the
                // tbAddress box to be visible.
                new FormBrowser.CustomKeyboardHandler(form, controller).OnPreKeyEvent(form.WebBrowser, null, KeyType.RawKeyDown, 0x78, 0, CefEventFlags.AltDown, false, ref shortcut);
                addressBar = form.Controls.Find("tbAddress", true)[0].Visible;
                ((Button)form.Controls.Find("btnClose", true)[0]).PerformClick();
            };
            timer.Start();

            try
            {
                Assert.True(FormBrowser.Navigate(controller, null, host + "plugin/page", "Lade...", null));
                // a wildcard new-window map opens no window for the form's own start page
                timer.Start();
                // The timer had stopped after the first run, so it is restarted first. With the
                // wildcard map the test expects no second browser form.
                Assert.True(FormBrowser.Navigate(controller, null, host + "plugin/page", "Lade...", new Dictionary<string, string> { { "*", "Lade..." } }));
                Assert.Equal(1, windows);
            }
            finally
            {
                timer.Dispose();
                listener.Close();
            }
            Assert.Equal("Titel", title);
            Assert.True(navigation);
            Assert.True(closeButton);
            Assert.True(addressBar);
            lock (requested) Assert.DoesNotContain("/outside", requested);
        }
    }
}
