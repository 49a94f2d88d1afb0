/*
 * Tests how the plugin program starts and reads its parameters. RepoRoot and Start run the
 * repository's bash start script on the executable built beside the tests. Each run gets HOME
 * pointed at a fresh temporary folder, so the log and registry folders it creates can be inspected
 * there. One test checks exit codes for a missing vendor and a missing action, the single log
 * file, the registry folder, and that a host saved through Settings loads back. The other tests
 * call PluginController and StartupParameters directly, without a process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using TELSALIA.Prideren.Plugin;
using TELSALIA.Prideren.Plugin.Classes;
using Xunit;

namespace Prideren.Tests.Plugin
{
    public class P1StartTests
    {
        /// <summary>
        /// Walks up from the test output folder until it reaches a folder holding Prideren.sln.
        /// This relies on the tests running somewhere below the solution folder.
        /// </summary>
        internal static string RepoRoot()
        {
            var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "Prideren.sln"))) dir = dir.Parent;
            return dir.FullName;
        }

        /// <summary>Runs the start script on the exe built beside the tests, with its own HOME.</summary>
        internal static int Start(string home, params string[] args)
        {
            // Each argument is wrapped in single quotes, so values with spaces or semicolons reach
            // the script as one word.
            var psi = new ProcessStartInfo("bash", "\"" + Path.Combine(RepoRoot(), "stubs", "prideren.sh") + "\" " + string.Join(" ", args.Select(a => "'" + a + "'")))
            {
                UseShellExecute = false,
            };
            // Overriding HOME keeps the run's log and registry folders inside the test's own
            // folder.
            psi.EnvironmentVariables["HOME"] = home;
            // Points the script at the executable in the test output folder.
            psi.EnvironmentVariables["PRIDEREN_EXE"] = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TELSALIA.Prideren.Plugin.exe");
            using (var p = Process.Start(psi))
            {
                // Allows two minutes (120000 ms) and fails the test if the program is still
                // running.
                Assert.True(p.WaitForExit(120000), "program did not end");
                return p.ExitCode;
            }
        }

        [Fact]
        public void P1_Start_exit_codes_and_log()
        {
            var home = Path.Combine(Path.GetTempPath(), "p1-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(home);

            // Without a vendor the run ends with VendorNotFound even though an action is given.
            // With a vendor but no action it ends with NoAction.
            Assert.Equal((int)StartupParameters.ExitCode.VendorNotFound, Start(home, "action=wizard"));
            Assert.Equal((int)StartupParameters.ExitCode.NoAction, Start(home, "vendor=ACME"));

            // Both runs share this HOME, yet exactly one log file is expected.
            var logs = Directory.GetFiles(Path.Combine(home, ".local", "share", "TELSALIA.Prideren.Plugin", "Log"), "*.log");
            Assert.Contains("Program started", File.ReadAllText(Assert.Single(logs)));
            Assert.True(Directory.Exists(Path.Combine(home, ".mono", "registry", "CurrentUser", "software", "prilefen", "prideren", "plugin")));

            // a saved host is read back
            var key = @"Software\PriderenTests\Plugin" + Guid.NewGuid().ToString("N");
            var saved = new Settings { RegKey = key, Host = "http://127.0.0.1:5123/" };
            saved.Save();
            var loaded = new Settings { RegKey = key };
            loaded.Load();
            Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(key);
            Assert.Equal("http://127.0.0.1:5123/", loaded.Host);
        }

        [Fact]
        public void P1_Controller_without_action_is_NoAction()
        {
            // Main returns the same NoAction code as the command-line run, without any process or
            // script.
            var parameters = StartupParameters.FromParameters(new[] { "vendor=ACME" });
            Assert.Equal((int)StartupParameters.ExitCode.NoAction, new PluginController(parameters, new Settings()).Main());
        }

        [Fact]
        public void P1_StartupParameters_from_a_full_command_line()
        {
            // Keys may start with "/" or "-". A flag without "=" such as -forcelogin lands in Keys
            // as ForceLogin. Output may repeat, with semicolon-separated type, file, width and
            // height. field.X fills CreateSignageArgs.Fields["X"].
            var p = StartupParameters.FromParameters(new[] {
                "host=http://127.0.0.1:5123/", "/vendor=ACME", "action=wizard", "projectid=-42", "recreate=1", "silent=1",
                "name=Rosa canina", "-forcelogin", "output=pdf;/out/s.pdf", "output=Thumbnail;/out/t.png;200;150",
                "template=label-a6", "width=105.5", "height=148", "field.Title=Rosa" });

            Assert.Equal("http://127.0.0.1:5123/", p.Host);
            Assert.Equal("ACME", p.Vendor);
            Assert.Equal("wizard", p.Action);
            Assert.Equal(-42, p.ProjectID);
            Assert.True(p.Recreate);
            Assert.True(p.Silent);
            Assert.Equal("Rosa canina", p.Name);
            Assert.True(p.Keys.ContainsKey("ForceLogin"));
            Assert.Equal(2, p.Outputs.Count);
            // The type text "Thumbnail" maps to OutputType.Thumbnail. In "200;150" the second
            // number is the height.
            Assert.Equal(OutputType.Thumbnail, p.Outputs[1].Type);
            Assert.Equal("/out/t.png", p.Outputs[1].Filename);
            Assert.Equal(150, p.Outputs[1].Height);
            Assert.Equal("label-a6", p.CreateSignageArgs.Template);
            Assert.Equal(105.5, p.CreateSignageArgs.WidthMm);
            Assert.Equal("Rosa", p.CreateSignageArgs.Fields["Title"]);
        }
    }
}
