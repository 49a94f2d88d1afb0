/*
 * Tests SELTARIX.Locale: translation at run time through a language-pack folder, LangPack saving,
 * loading and lookups, and extraction of translatable texts from C#, Razor, ASPX, XML and
 * string-resource files. It also covers a condenser for verbatim strings and a C# source writer.
 * The helpers create a unique temp folder, write files as UTF-8 without a byte order mark, and run
 * a parser after asserting that Execute succeeded. T1 swaps the static LocaleManager.Global and
 * restores it in finally.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using SELTARIX.Locale;
using Xunit;

namespace Prideren.Tests.Locale
{
    public class LocaleTests
    {
        static string dir()
        {
            var d = Path.Combine(Path.GetTempPath(), "loc-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(d);
            return d;
        }

        static string write(string folder, string name, string text)
        {
            var f = Path.Combine(folder, name);
            // UTF8Encoding(false) writes no byte order mark, so parsers see the text from its
            // first character.
            File.WriteAllText(f, text, new UTF8Encoding(false));
            return f;
        }

        static SourceTexts parse(ISourceParser parser)
        {
            Assert.True(parser.Execute());
            return parser.Texts;
        }

        enum Salutation
        {
            /// <summary>
            /// Two attributes on one field, told apart by Quantifier; T1 expects only the default
            /// one to be translated.
            /// </summary>
            [Texts.Description("Company")]
            [Texts.Description("Companies", Quantifier = TextQuantifier.Multiple)]
            Firm
        }

        /// <summary>
        /// Entries are either &lt;text&gt; elements or elements named after an id, each with its
        /// original; "Empty" has an empty translation.
        /// </summary>
        const string Pack = @"<langPack application=""T"" culture=""de-DE"">
  <!-- a comment -->
  <text original=""Save"">Speichern</text>
  <App.Form.ok.Text original=""OK"">Jawohl</App.Form.ok.Text>
  <text original=""{0} files"">{0} Dateien</text>
  <text original=""Company"">Firma</text>
  <text original=""Empty""></text>
</langPack>";

        [Fact]
        public void T1_Translate_at_run_time()
        {
            var old = LocaleManager.Global;
            try
            {
                var folder = dir();
                write(folder, "de.xml", Pack);
                // The pack is expected to be found in the folder as de.xml for the de-DE culture.
                LocaleManager.Global = new LangpackLocaleManager(new CultureInfo("de-DE"), folder);
                Assert.Equal("Speichern", Texts._("Save"));
                // The entry is found through its id element.
                Assert.Equal("Jawohl", Texts._("App.Form.ok.Text", "OK"));
                Assert.Equal("3 Dateien", Texts.Format("{0} files", 3));
                // The id App.Form.count is not in the pack, so the lookup falls back to the
                // original "{0} files", whose translation is then formatted with 2.
                Assert.Equal("2 Dateien", Texts.FormatContext("App.Form.count", "{0} files", 2));
                // Texts with no translation come back unchanged.
                Assert.Equal("Not there", Texts._("Not there"));
                var attrs = typeof(Salutation).GetField("Firm").GetCustomAttributes(typeof(Texts.DescriptionAttribute), false).Cast<Texts.DescriptionAttribute>().ToList();
                // The default description "Company" is translated through Global, while
                // "Companies" has no entry and stays as written.
                Assert.Equal("Firma", attrs.Single(a => a.Quantifier == TextQuantifier.None).Description);
                Assert.Equal("Companies", attrs.Single(a => a.Quantifier == TextQuantifier.Multiple).Description);
            }
            finally { LocaleManager.Global = old; }
        }

        [Fact]
        public void LocaleManager_falls_back_to_the_text_as_written()
        {
            var folder = dir();
            write(folder, "de.xml", Pack);
            var de = new LangpackLocaleManager(new CultureInfo("de-DE"), folder);
            // An unknown id falls back to a lookup by original.
            Assert.Equal("Speichern", de.Translate("Unknown.id", "Save"));
            // An empty translation gives null, and here Translate itself returns null where
            // Texts._ returned the input.
            Assert.Null(de.Translate(null, "Empty"));
            // There is no French pack in the folder, and the next line's folder does not exist, so
            // both return null.
            Assert.Null(new LangpackLocaleManager(new CultureInfo("fr-FR"), folder).Translate(null, "Save"));
            Assert.Null(new LangpackLocaleManager(new CultureInfo("de-DE"), Path.Combine(folder, "missing")).Translate("App.Form.ok.Text", "OK"));
        }

        [Fact]
        public void T2_Language_packs()
        {
            var folder = dir();
            var pack = new LangPack { CultureInfo = new CultureInfo("de-DE"), CountryName = "Deutschland", LanguageName = "Deutsch" };
            pack.Add(new LangText { Id = "A.b.Text", Original = "Open", Translation = "Öffnen" });
            pack.Add(new LangText { Original = "Close", Translation = "Schließen" });
            // Deprecated entries are hidden from FindText but still found by original.
            pack.Add(new LangText { Id = "A.old", Original = "Old", Translation = "Alt", Deprecated = true });
            Assert.True(pack.SaveToFile(Path.Combine(folder, "de.xml")));

            var packs = new LangPacks { new LangPack(), new LangPack(Path.Combine(folder, "de.xml")) };
            // A culture name in different letter case still matches de-DE, and the empty LangPack
            // in the list is passed over.
            var loaded = packs.FindCulture("DE-de");
            Assert.Equal("Deutschland", loaded.CountryName);
            Assert.Equal("Deutsch", loaded.LanguageName);
            Assert.Equal("Öffnen", loaded.FindText("A.b.Text").Translation);
            Assert.Null(loaded.FindText("A.old"));
            Assert.Equal("Alt", loaded.FindOriginal("Old").Translation);
            // Only texts without an id are searched, and "Open" has one.
            Assert.Null(loaded.FindOriginalWithoutId("Open"));
            Assert.Equal("Schließen", loaded.FindOriginalWithoutId_CaseInsensitive("CLOSE").Translation);
            Assert.Equal("A.b.Text", loaded.FindOriginal_CaseInsensitive("open").Id);
            Assert.Null(packs.FindCulture("en-US"));
            // saving a pack whose texts were never read keeps them in the file
            Assert.True(new LangPack(Path.Combine(folder, "de.xml")).Save());
            // Saving the reloaded pack kept all three texts, including the deprecated one.
            Assert.Equal(3, new LangPack(Path.Combine(folder, "de.xml"), false).Texts.Count);
        }

        [Fact]
        public void T3_Extract_texts_from_CSharp_and_Razor()
        {
            var folder = dir();
            // Three calls: _ with an original only, _ with an id and an original, and Format; the
            // line comment after the first becomes its Comment.
            var cs = write(folder, "Form.cs", @"namespace A
{
    class B
    {
        void M()
        {
            var s = SELTARIX.Locale.Texts._(""Hinzufügen""); // add button
            var t = SELTARIX.Locale.Texts._(""A.B.title"", ""Titel"");
            var f = SELTARIX.Locale.Texts.Format(""{0} Stück"", n);
        }
    }
}
");
            var texts = parse(new SourceFileParser(cs));
            Assert.Equal(new[] { "Hinzufügen", "Titel", "{0} Stück" }, texts.Select(t => t.Original));
            Assert.Equal("add button", texts[0].Comment);
            Assert.Equal("A.B.title", texts[1].Id);

            var razor = write(folder, "Index.cshtml", "<h1>@SELTARIX.Locale.Texts._(\"Willkommen\")</h1>\n<p>@SELTARIX.Locale.Texts._(\"Tschüss\")</p>\n");
            Assert.Equal(new[] { "Willkommen", "Tschüss" }, parse(new RazorSourceFileParser(razor)).Select(t => t.Original));

            // //NOTX makes the parser skip the file, while //TRANSLATIONS: sets
            // TranslationsNamespace.
            var skipped = write(folder, "Gen.cs", "//NOTX\n//TRANSLATIONS:My.Texts\nvar s = SELTARIX.Locale.Texts._(\"x\");\n");
            var p = new SourceFileParser(skipped);
            Assert.Empty(parse(p));
            Assert.True(p.NoTx);
            Assert.Equal("My.Texts", p.TranslationsNamespace);
        }

        [Fact]
        public void Parser_reads_joined_and_escaped_strings()
        {
            var f = write(dir(), "S.cs", "a = SELTARIX.Locale.Texts._(\"a\" + \"b\");\n"
                + "b = SELTARIX.Locale.Texts._(@\"He said \"\"hi\"\" ok\");\n"
                + "c = SELTARIX.Locale.Texts._(\"x \\\"q\\\"\\ty\");\n"
                + "d = SELTARIX.Locale.Texts._(\"\");\n");
            // Expects joined literals, verbatim strings with doubled quotes, the escapes \" and
            // \t, and an empty string each to yield their runtime text.
            Assert.Equal(new[] { "ab", "He said \"hi\" ok", "x \"q\"\ty", "" }, parse(new SourceFileParser(f)).Select(t => t.Original));
        }

        [Fact]
        public void T4_Extract_texts_from_views()
        {
            // Both the "<%=" and the bare "<%" block forms are read.
            var f = write(dir(), "View.aspx", "<%@ Page Language=\"C#\" %>\n<h1><%= SELTARIX.Locale.Texts._(\"Kopf\") %></h1>\n<p><%SELTARIX.Locale.Texts._(\"Ohne Abstand\")%></p>\n");
            Assert.Equal(new[] { "Kopf", "Ohne Abstand" }, parse(new ViewFileParser(f)).Select(t => t.Original));
        }

        [Fact]
        public async Task View_with_unclosed_block_ends()
        {
            var p = new ViewFileParser(write(dir(), "Bad.aspx", "<p><% var x = 1;"));
            // By default a parse error is thrown.
            Assert.Throws<Exception>(() => p.Execute());
            p.ThrowException = false;
            // With ThrowException off, Execute must still finish; the race against a ten-second
            // delay turns an endless loop into a failed assert instead of a hung run.
            var run = Task.Run(() => p.Execute());
            Assert.Same(run, await Task.WhenAny(run, Task.Delay(10000)));
            Assert.Equal("Unexpected end of string", p.LastError);
        }

        [Fact]
        public void T5_Extract_texts_from_XML_files_and_string_resources()
        {
            var folder = dir();
            // Only listed nodes and attributes count: "Caption" matches "caption" despite its
            // case, the nested button is found, and the label is skipped.
            var x = new XmlFileParser(write(folder, "form.xml", "<form><button text=\"Speichern\" Caption=\"Save\"/><label text=\"no\"/><g><button text=\"Tief\"/></g></form>"));
            x.Nodes.Add("button");
            x.Attributes.Add("text");
            x.Attributes.Add("caption");
            x.AttributeIds["caption"] = "btn";
            // The caption entry gets its AttributeIds prefix plus the value in lower case,
            // "btn.save", while the text attributes get no id.
            Assert.Equal(new[] { "|Speichern", "btn.save|Save", "|Tief" }, parse(x).Select(t => t.Id + "|" + t.Original));

            var s = parse(new XmlStringsFileParser(write(folder, "strings.xml", "<resources><string name=\"app_name\">Meine App</string><string name=\"empty\"></string></resources>")));
            // Each string resource gets the id "xml.strings." plus its name and keeps the name as
            // Tag; the empty string is skipped.
            Assert.Equal("xml.strings.app_name|Meine App|app_name", string.Join(";", s.Select(t => t.Id + "|" + t.Original + "|" + t.Tag)));
        }

        [Fact]
        public void T6_Condense_verbatim_strings()
        {
            var f = write(dir(), "Sql.cs", "var sql = @\"SELECT a,\r\n      b   FROM t -- all\r\n    WHERE x = \"\"y\"\"\";\r\nvar mail = \"user@\"; var c = '\"'; var z = @\"k  \r\n l\";\r\n");
            // Inside verbatim strings, runs of spaces and line breaks collapse to one space and
            // the "-- all" comment is removed up to its line end. Normal strings such as "user@"
            // and the char literal '"' are left alone.
            Assert.Equal("var sql = @\"SELECT a, b FROM t WHERE x = \"\"y\"\"\";\r\nvar mail = \"user@\"; var c = '\"'; var z = @\"k l\";\r\n", new SourceFileCondenser(f).Execute());
            // a "--" comment ends at the closing quote on its own line
            f = write(dir(), "Dash.cs", "var at = \"@\"; var q = @\"a -- b \"\"c\"\"\"; x();\r\n");
            // The "--" comment removes the rest of the verbatim string, including the doubled
            // quotes and the space before it.
            Assert.Equal("var at = \"@\"; var q = @\"a\"; x();\r\n", new SourceFileCondenser(f).Execute());
        }

        [Fact]
        public void T7_Write_CSharp_source()
        {
            var ns = new SourceNamespace("Demo");
            var person = new SourceClass("Person");
            var name = new SourceProperty("string", "Name", SourceModifier.Public);
            person.Properties.Add(name);
            person.Properties.Add(new SourceProperty("int", "Age", SourceModifier.Protected));
            person.Commands.Add(new SourceComment("defaults"));
            person.Commands.Add(new SourcePropertySetter(name, new SourceCustom("\"Anna\"")));
            ns.Classes.Add(person);
            var sb = new StringBuilder();
            // Writes with an empty indent; the class's Commands become the body of a generated
            // constructor.
            ns.addToSource(sb, "");
            var v = new SourceVariable("int", "count", "3");
            v.addDeclarationToSource(sb.Append("// "));
            v.addToSource(null, sb.Append(" = "));
            Assert.Equal("namespace Demo\n{\n\tpublic class Person\n\t{\n\t\tpublic string Name {get;set;}\n\t\tprotected int Age {get;set;}\n"
                + "\t\tpublic Person()\n\t\t{\n\t\t\t // defaults\n\t\t\tName = \"Anna\";\n\t\t}\n\t}\n\n}\n// int count = 3", sb.ToString().Replace("\r\n", "\n"));
            // IsString is true only for the type "string".
            Assert.True(v.IsString == false && new SourceVariable("string", "s").IsString);
        }
    }
}
