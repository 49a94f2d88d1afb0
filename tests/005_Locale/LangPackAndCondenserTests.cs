/*
 * Tests that a language pack reloads from disk, replacing its texts, and that the source condenser
 * reports an unclosed string on the console with a caret under the place of the error.
 */
using System;
using System.IO;
using System.Text;
using SELTARIX.Locale;
using Xunit;

namespace Prideren.Tests.Locale
{
    public class LangPackAndCondenserTests
    {
        /// <summary>
        /// Each call gets its own GUID-named folder and writes UTF-8 without a byte order mark.
        /// </summary>
        static string write(string name, string text)
        {
            var d = Path.Combine(Path.GetTempPath(), "loc-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(d);
            var f = Path.Combine(d, name);
            File.WriteAllText(f, text, new UTF8Encoding(false));
            return f;
        }

        [Fact]
        public void LangPack_reload()
        {
            var f = write("de.xml", @"<langPack culture=""de-DE""><text original=""Save"">Speichern</text><text original=""Old"">Alt</text></langPack>");
            var pack = new LangPack(f, false);
            Assert.Equal("Alt", pack.FindOriginal("Old").Translation);

            File.WriteAllText(f, @"<langPack culture=""de-DE""><text original=""Save"">Sichern</text></langPack>");
            // Load replaces the texts rather than merging, so only one entry remains and Old is
            // gone.
            Assert.True(pack.Load());
            Assert.Single(pack.Texts);
            Assert.Equal("Sichern", pack.FindOriginal_CaseInsensitive("SAVE").Translation);
            Assert.Null(pack.FindOriginal("Old"));
            Assert.Null(pack.FindOriginal_CaseInsensitive(null));
        }

        [Fact]
        public void Condenser_error_caret()
        {
            var f = write("Open.cs", "x = @\"ab");
            var console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            try
            {
                // Execute returns null on the error and prints its report to the console, which is
                // captured here and restored in finally.
                Assert.Null(new SourceFileCondenser(f).Execute());
            }
            finally { Console.SetOut(console); }
            // the caret stands under the end of the string, where its closing quote is missing
            Assert.Contains("Source: x = @\"ab" + Environment.NewLine + new string(' ', 16) + "^" + Environment.NewLine, output.ToString());
        }
    }
}
