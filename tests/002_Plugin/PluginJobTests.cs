/*
 * Runs the plugin program end to end against a local service process. ServiceFixture starts that
 * process once per test class on a free port and waits for its first output line. It offers Call
 * for JSON requests, including the test endpoints that set behaviour and return the request log,
 * and kills the process when disposed. Each test gets a fresh temporary folder used both as HOME
 * and for output files, and begins by resetting the service so it does not abort. Run starts the
 * program through the start script with the service host added. Tests check exit codes, output
 * files, status JSON and request paths.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json.Linq;
using TELSALIA.Prideren.Plugin.Classes;
using Xunit;

namespace Prideren.Tests.Plugin
{
    /// <summary>The service stand-in, started once for the program's job tests.</summary>
    public sealed class ServiceFixture : IDisposable
    {
        /// <summary>
        /// Kept so Dispose can end the process.
        /// </summary>
        private readonly Process server;
        public string Host { get; }

        public ServiceFixture()
        {
            // Port 0 makes the system choose a free port, which is released again for the service
            // to bind.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Host = $"http://127.0.0.1:{port}/";
            // Runs the service under mono with the port as its only argument. Standard output is
            // redirected so the constructor can wait on it.
            server = Process.Start(new ProcessStartInfo("mono", $"\"{Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PriderenService.exe")}\" {port}")
            { UseShellExecute = false, RedirectStandardOutput = true });
            // Blocks until the service prints its first line, which marks it as ready before any
            // test calls it.
            server.StandardOutput.ReadLine();
        }

        /// <summary>
        /// GET downloads from Host plus path. Any other method uploads json, or "{}" when none is
        /// given. WebClient throws on an error status, so a failing call fails the test.
        /// </summary>
        public string Call(string method, string path, string json = null)
        {
            using (var client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                return method == "GET" ? client.DownloadString(Host + path) : client.UploadString(Host + path, method, json ?? "{}");
            }
        }

        public void Dispose()
        {
            // Every test in the class shares this one process until the fixture is disposed.
            server.Kill();
        }
    }

    public class PluginJobTests : IClassFixture<ServiceFixture>
    {
        private readonly ServiceFixture service;
        /// <summary>
        /// xUnit builds a new class instance per test, so each test gets its own folder.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "prideren-" + Guid.NewGuid().ToString("N"));

        public PluginJobTests(ServiceFixture service)
        {
            this.service = service;
            Directory.CreateDirectory(dir);
            // The service is shared, and P2 turns abort on, so each test first switches it back
            // off.
            service.Call("POST", "test/behaviour", "{\"abort\":false}");
        }

        /// <summary>
        /// Runs the start command against the service stand-in. Message boxes (centred, no window manager
        /// under Xvfb) get a click at the screen's centre, which focuses them, and then Return.
        /// </summary>
        private int Run(params string[] args)
        {
            // The service host is appended after the caller's arguments, so every run talks to the
            // fixture's service.
            var psi = new ProcessStartInfo("bash", "\"" + Path.Combine(P1StartTests.RepoRoot(), "stubs", "prideren.sh") + "\" "
                + string.Join(" ", args.Concat(new[] { "host=" + service.Host }).Select(a => "'" + a + "'"))) { UseShellExecute = false };
            psi.EnvironmentVariables["HOME"] = dir;
            psi.EnvironmentVariables["PRIDEREN_EXE"] = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TELSALIA.Prideren.Plugin.exe");
            using (var p = Process.Start(psi))
            {
                // Polls every half second for up to two minutes.
                var end = DateTime.Now.AddMinutes(2);
                while (!p.WaitForExit(500))
                {
                    Assert.True(DateTime.Now < end, "program did not end");
                    // Sent every half second while the program runs, whether or not a box is open.
                    // The ?. covers Process.Start returning null.
                    Process.Start(new ProcessStartInfo("xdotool", "mousemove --polar 0 0 click 1 key Return") { UseShellExecute = false })?.WaitForExit();
                }
                return p.ExitCode;
            }
        }

        private string Out(string name) => Path.Combine(dir, name);

        /// <summary>
        /// Parses a status output the program wrote into the test folder.
        /// </summary>
        private JObject Status(string file) => JObject.Parse(File.ReadAllText(Out(file)));

        [Fact]
        public void P2_Login_userdata_and_closed_window()
        {
            // The userdata action logs in first. That login shows in the service log as a login
            // request carrying the vendor.
            Assert.Equal((int)StartupParameters.ExitCode.Success, Run("vendor=ACME", "action=userdata"));
            Assert.Contains("/plugin/login?vendor=ACME", service.Call("GET", "test/log"));

            // Once the service is told to abort, a wizard run is expected to end with UserAbort.
            service.Call("POST", "test/behaviour", "{\"abort\":true}");
            Assert.Equal((int)StartupParameters.ExitCode.UserAbort, Run("vendor=ACME", "action=wizard"));
        }

        [Fact]
        public void P1_Unknown_action_after_login()
        {
            // An action name the program does not know ends the run with UnknownOption.
            Assert.Equal((int)StartupParameters.ExitCode.UnknownOption, Run("vendor=ACME", "action=dance"));
        }

        [Fact]
        public void P3_Wizard_new_signage_writes_outputs()
        {
            // Without a projectid, a new signage is built from template, size and the Title field.
            // Four outputs are asked for: a PDF, two thumbnails whose format follows the file
            // extension, and a status file.
            var code = Run("vendor=ACME", "action=wizard", "template=label", "width=105", "height=148", "field.Title=Rosa canina",
                "output=pdf;" + Out("s.pdf"), "output=thumbnail;" + Out("t.png") + ";200;150", "output=thumbnail;" + Out("t.jpg") + ";80;60",
                "output=status;" + Out("s.json"));

            Assert.Equal((int)StartupParameters.ExitCode.Success, code);
            // Code page 1252 maps every byte to one character, so the PDF header and the field
            // text can be searched as a string.
            var pdf = File.ReadAllText(Out("s.pdf"), Encoding.GetEncoding(1252));
            Assert.StartsWith("%PDF", pdf);
            Assert.Contains("Rosa canina", pdf);
            using (var png = Image.FromFile(Out("t.png")))
            using (var jpg = Image.FromFile(Out("t.jpg")))
            {
                // Only the PNG's size is checked: 200;150 gives 200 by 150 pixels.
                Assert.Equal(new Size(200, 150), png.Size);
                Assert.Equal(System.Drawing.Imaging.ImageFormat.Png, png.RawFormat);
                Assert.Equal(System.Drawing.Imaging.ImageFormat.Jpeg, jpg.RawFormat);
            }
            var status = Status("s.json");
            // A newly created signage is reported with a negative SignageID.
            Assert.True((long)status["SignageID"] < 0);
            Assert.Equal("Rosa canina", (string)status["Fields"]["Title"]);
        }

        [Fact]
        public void P4_Wizard_edit_by_signage_and_by_project()
        {
            // Seeds a signage for project 4711 on the service so there is one to edit.
            var seeded = JObject.Parse(service.Call("POST", "api/signages", "{\"Vendor\":\"ACME\",\"ProjectID\":4711,\"Name\":\"Projekt\"}"));
            var id = (long)seeded["SignageID"];

            // A positive projectid opens by project. The negated signage ID opens that signage
            // directly. Both status files report -id, and the log shows one edit request of each
            // kind.
            Assert.Equal(0, Run("vendor=ACME", "action=wizard", "projectid=4711", "output=status;" + Out("pd.json")));
            Assert.Equal(0, Run("vendor=ACME", "action=wizard", "projectid=-" + id, "output=status;" + Out("id.json")));

            Assert.Equal(-id, (long)Status("pd.json")["SignageID"]);
            Assert.Equal(-id, (long)Status("id.json")["SignageID"]);
            var log = service.Call("GET", "test/log");
            Assert.Contains("dialogs/edit?projectId=4711", log);
            Assert.Contains("/api/signages/" + id + "/dialogs/edit", log);
        }

        [Fact]
        public void P5_Wizard_recreate_silent_skips_the_editor()
        {
            var seeded = JObject.Parse(service.Call("POST", "api/signages", "{\"Vendor\":\"ACME\",\"ProjectID\":815,\"Name\":\"Alt\",\"Fields\":{\"Title\":\"Alt\"}}"));
            // Remembering the log length lets the later check look only at requests made by this
            // run.
            var before = service.Call("GET", "test/log").Length;

            Assert.Equal(0, Run("vendor=ACME", "action=wizard", "projectid=815", "recreate=1", "silent=1", "field.Title=Neu", "output=status;" + Out("r.json")));

            var status = Status("r.json");
            // Recreate yields a SignageID other than the seeded one, with Title taken from the
            // command line. Silent mode means no editor page is requested.
            Assert.NotEqual(-(long)seeded["SignageID"], (long)status["SignageID"]);
            Assert.Equal("Neu", (string)status["Fields"]["Title"]);
            var log = service.Call("GET", "test/log").Substring(before);
            Assert.Contains("dialogs/recreate?projectId=815", log);
            Assert.DoesNotContain("plugin/editor", log);
        }

        [Fact]
        public void P6_Selectphoto_copies_the_bought_picture()
        {
            // The picture output is given without an extension, and the program writes photo.png.
            // The log shows the details request for photo 1 carrying the name.
            Assert.Equal(0, Run("vendor=ACME", "action=selectphoto", "name=Rosa", "output=picture;" + Out("photo")));

            using (var picture = Image.FromFile(Out("photo.png")))
                Assert.Equal(System.Drawing.Imaging.ImageFormat.Png, picture.RawFormat);
            Assert.Contains("/plugin/photos/details/1?name=Rosa", service.Call("GET", "test/log"));
        }

        [Fact]
        public void P7_Order_print_and_project_dialogs()
        {
            // Each action opens its own page: ordersystem gives /plugin/ordersystem, printcenter
            // gives /plugin/printsystem, and printprojects gives /plugin/search.
            Assert.Equal(0, Run("vendor=ACME", "action=ordersystem"));
            Assert.Equal(0, Run("vendor=ACME", "action=printcenter"));
            Assert.Equal(0, Run("vendor=ACME", "action=printprojects"));
            var log = service.Call("GET", "test/log");
            Assert.Contains("/plugin/ordersystem", log);
            Assert.Contains("/plugin/printsystem", log);
            Assert.Contains("/plugin/search", log);
        }

        [Fact]
        public void P9_Service_error_ends_with_Exception()
        {
            // A signage ID the service is expected to reject ends the run with the Exception code.
            // The controller's error text is then written to the single log file.
            Assert.Equal((int)StartupParameters.ExitCode.Exception, Run("vendor=ACME", "action=wizard", "projectid=-987654"));
            var log = File.ReadAllText(Directory.GetFiles(Path.Combine(dir, ".local", "share", "TELSALIA.Prideren.Plugin", "Log"), "*.log").Single());
            Assert.Contains("Fehler in Plugin Controller", log);
        }
    }
}
