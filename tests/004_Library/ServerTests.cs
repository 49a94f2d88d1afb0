/*
 * Runs FTP and SMTP client tests against servers.py, which is started as a child process on a free
 * loopback port. start picks the port, launches the script with PORT replaced, drains its output
 * and polls until the port accepts connections. Each test kills the process and deletes its temp
 * folders in finally. L21 also creates a self-signed certificate with openssl and swaps the static
 * GMail.Server and the process-wide certificate validation callback, restoring both afterwards.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using SELTARIX.Library;
using Xunit;

namespace Prideren.Tests.Library
{
    /// <summary>
    /// L20/L21 against servers this test starts on 127.0.0.1 (Debian: python3-pyftpdlib,
    /// python3-aiosmtpd, openssl).
    /// </summary>
    public class ServerTests
    {
        const string Host = "127.0.0.1";
        const string Python = "/usr/bin/python3";

        /// <summary>
        /// CallerFilePath fills in the compile-time path of this source file, so servers.py is
        /// found beside the source rather than in the output folder.
        /// </summary>
        static string sourceFile([CallerFilePath] string path = null) { return path; }

        /// <summary>
        /// Starts servers.py beside this file on a free port below 32768 (GMail's Port is a short).
        /// </summary>
        static Process start(string args, out int port)
        {
            // Starts at a random port in 20000–31999 and steps upward until a listener can bind;
            // the probe listener is stopped at once so the script can take the port.
            for (port = new Random().Next(20000, 32000); ; port++)
            {
                var listener = new TcpListener(System.Net.IPAddress.Loopback, port);
                try { listener.Start(); listener.Stop(); break; }
                catch (SocketException) { }
            }
            string script = Path.Combine(Path.GetDirectoryName(sourceFile()), "servers.py");
            // Every "PORT" in the argument string is replaced by the chosen port number.
            var process = Process.Start(new ProcessStartInfo(Python, script + " " + args.Replace("PORT", port.ToString())) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            // The asynchronous reads with empty handlers keep draining both redirected pipes, so
            // the child does not block on a full buffer.
            process.OutputDataReceived += (s, e) => { };
            process.ErrorDataReceived += (s, e) => { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            // Polls up to 100 times at 100 ms, about ten seconds, and stops early if the script
            // has exited.
            for (int i = 0; i < 100; i++)
            {
                try { using (new TcpClient(Host, port)) return process; }
                catch (SocketException) { if (process.HasExited) break; System.Threading.Thread.Sleep(100); }
            }
            throw new Exception("servers.py " + args + " did not start");
        }

        static string tempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "lib-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void L20_FTP_client()
        {
            string root = tempDir(), local = tempDir();
            int port;
            var server = start($"ftp PORT ftpuser geheim {root}", out port);
            try
            {
                var ftp = new FTP(Host + ":" + port, "ftpuser", "geheim", true);
                File.WriteAllText(Path.Combine(local, "a.txt"), "Hallo FTP");
                string error = null;
                // The local file stays open for reading during the upload, so the upload has to
                // work while another handle holds the file.
                using (File.OpenRead(Path.Combine(local, "a.txt")))
                    Assert.True(ftp.UploadFile(Path.Combine(local, "a.txt"), "a.txt", ref error), error);
                Assert.True(ftp.FileExists("a.txt", ref error));
                Assert.False(ftp.FileExists("b.txt", ref error));
                // "Hallo FTP" is 9 bytes.
                Assert.Equal(9, ftp.FileSize("a.txt"));
                Assert.Equal(new[] { "a.txt" }, ftp.GetContentInfo());
                ftp.DownloadFile("a.txt", Path.Combine(local, "b.txt"));
                Assert.Equal("Hallo FTP", File.ReadAllText(Path.Combine(local, "b.txt")));
                Assert.Equal("Hallo FTP", ftp.DownloadString("a.txt"));
            }
            finally
            {
                server.Kill();
                server.WaitForExit(5000);
                Directory.Delete(root, true);
                Directory.Delete(local, true);
            }
        }

        [Fact]
        public void L20_FTP_folders_and_listings()
        {
            string root = tempDir(), local = tempDir();
            int port;
            var server = start($"ftp PORT ftpuser geheim {root}", out port);
            try
            {
                var ftp = new FTP(Host + ":" + port, "ftpuser", "geheim", true);
                Directory.CreateDirectory(Path.Combine(local, "data"));
                File.WriteAllText(Path.Combine(local, "a"), "A");
                File.WriteAllText(Path.Combine(local, "data", "b.txt"), "B");
                string error = null;
                // Uploads the local folder recursively, creating "site" and "site/data" on the
                // server.
                Assert.True(ftp.UploadDirectory(local, "site", true, ref error), error);
                Assert.Equal("A", File.ReadAllText(Path.Combine(root, "site", "a")));
                Assert.Equal("B", File.ReadAllText(Path.Combine(root, "site", "data", "b.txt")));
                // "site/a" is a file, so a folder cannot be created below it; the server answers
                // 550, which is returned through error.
                Assert.False(ftp.UploadDirectory(local, "site/a/x", false, ref error));
                Assert.StartsWith("The remote server returned an error: (550)", error);

                // "data" is the folder, not the file "a" that its line also ends with
                string site = "ftp://" + Host + ":" + port + "/site/";
                // ListTree descends into folders and returns the full URLs of files only.
                Assert.Equal(new[] { site + "a", site + "data/b.txt" }, ftp.ListTree("site/"));

                // a name with a line break gives an empty line in the listing
                Directory.CreateDirectory(Path.Combine(root, "liste"));
                // The file name ends in a line break, which the Linux file system allows.
                File.WriteAllText(Path.Combine(root, "liste", "x\n"), "");
                File.WriteAllText(Path.Combine(root, "liste", "y"), "");
                // The listing is expected to contain only "x" and "y", so empty lines are skipped.
                Assert.Equal(new[] { "x", "y" }, ftp.GetContentInfo("liste"));
            }
            finally
            {
                server.Kill();
                server.WaitForExit(5000);
                Directory.Delete(root, true);
                Directory.Delete(local, true);
            }
        }

        [Fact]
        public void L21_Mail()
        {
            string dir = tempDir(), maildir = Path.Combine(dir, "mail");
            // Creates a one-day self-signed certificate and key for CN localhost, waiting for
            // openssl to finish before the server needs them.
            Process.Start(new ProcessStartInfo("openssl", $"req -x509 -newkey rsa:2048 -nodes -subj /CN=localhost -days 1 -keyout {dir}/key.pem -out {dir}/cert.pem") { UseShellExecute = false, RedirectStandardError = true }).WaitForExit();
            int port;
            var server = start($"smtp PORT mailuser geheim {maildir} {dir}/cert.pem {dir}/key.pem", out port);
            string oldServer = GMail.Server;
            var oldCheck = System.Net.ServicePointManager.ServerCertificateValidationCallback;
            // The server's certificate is self-signed, so every certificate is accepted; the
            // previous callback is restored in finally.
            System.Net.ServicePointManager.ServerCertificateValidationCallback = (s, c, ch, e) => true;
            try
            {
                GMail.Server = Host;
                // The constructor takes the port as a short, so the port must fit in a short.
                var mail = new GMail("shop@example.org", "Shop", "Bestellung", "<b>Danke</b>", (short)port, "mailuser", "geheim");
                mail.AddRecipientTo("kunde@example.org");
                Assert.True(mail.Send(), mail.Error);
                // The server stores each received message as a file in the "new" subfolder, and
                // Single expects exactly one.
                string message = File.ReadAllText(Directory.GetFiles(Path.Combine(maildir, "new")).Single());
                Assert.Contains("Subject: Bestellung", message);
                Assert.Contains("kunde@example.org", message);

                var wrong = new GMail("shop@example.org", "Shop", "x", "y", (short)port, "mailuser", "falsch");
                wrong.AddRecipientTo("kunde@example.org");
                Assert.False(wrong.Send());
                // 535 is the SMTP reply code for failed authentication.
                Assert.Contains("535", wrong.Error);
            }
            finally
            {
                GMail.Server = oldServer;
                System.Net.ServicePointManager.ServerCertificateValidationCallback = oldCheck;
                server.Kill();
                server.WaitForExit(5000);
                Directory.Delete(dir, true);
            }
        }
    }
}
