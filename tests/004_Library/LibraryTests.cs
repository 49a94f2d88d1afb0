/*
 * Exercises the SELTARIX.Library helpers through xUnit facts. Each fact feeds small literal inputs
 * into one area and asserts the exact output: console, OData and C#-like expression parsers,
 * templates, markup, formulas, phone numbers, fuzzy text, money, validation, collections,
 * progress, workers, images, EPS, XML, web, OS helpers and logging. The nested Shell and Person
 * types are the objects that parsed commands and filters are invoked or evaluated against. Facts
 * share little state: L25 adds to the static ContextLog.Filters list and removes its filter in a
 * finally block, while L13 and L24 delete the temp file and registry key they create.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml;
using SELTARIX.Library;
using SELTARIX.Library.Classes;
using SELTARIX.Library.Extensions;
using SELTARIX.Library.Logging;
using SELTARIX.Library.Markup;
using SELTARIX.Library.Tokens;
using Xunit;

namespace Prideren.Tests.Library
{
    public class LibraryTests
    {
        /// <summary>
        /// Target object for the console parser: parsed commands are expected to resolve to its
        /// public methods by name.
        /// </summary>
        public class Shell
        {
            /// <summary>
            /// For name "Eva" this returns "HALLO EVA" when loud is true and "Hallo Eva" when
            /// false, which are exactly the two results L1 expects.
            /// </summary>
            public string Greet(string name, bool loud = false) { return loud ? ("HALLO " + name).ToUpper() : "Hallo " + name; }
        }

        /// <summary>
        /// Object the OData filters and C#-like expressions are evaluated against; Age is a long,
        /// so numeric literals in those filters are compared with a long value.
        /// </summary>
        public class Person
        {
            public string Name { get; set; }
            public long Age { get; set; }
            /// <summary>
            /// Lets L9 build the nested member path "Partner.Name" from a lambda.
            /// </summary>
            public Person Partner { get; set; }
        }

        [Fact]
        public void L1_Console_commands()
        {
            var shell = new Shell();
            // The command text says "greet" while the method is Greet, so the test expects
            // case-insensitive method lookup; the quoted text binds to name and "-loud" sets the
            // optional bool.
            var command = new ConsoleExpressionParser().Parse("greet \"Eva\" -loud");
            Assert.Equal("HALLO EVA", command.Invoke(shell));
            // Without the switch, the optional parameter keeps its default false.
            Assert.Equal("Hallo Eva", new ConsoleExpressionParser().Parse("greet \"Eva\"").Invoke(shell));
            // Usage text is built from the shell object and is expected to start with the method
            // name followed by its parameter in angle brackets.
            Assert.StartsWith("greet <name>", command.Usage(shell).UsageInfo);
            // a bracketed argument with a syntax error is a parse error
            Assert.Throws<Exception>(() => new ConsoleExpressionParser().Parse("greet (a = b)"));
        }

        [Fact]
        public void L2_OData_filters()
        {
            var parser = new ODataExpressionParser();
            // "gt" is strict: Age 31 passes and Age 30 fails, as the next two asserts check.
            var filter = parser.Parse("Name eq 'Eva' and Age gt 30");
            Assert.True(filter.Matches(new Person { Name = "Eva", Age = 31 }));
            Assert.False(filter.Matches(new Person { Name = "Eva", Age = 30 }));
            // every node once: one property node per property
            Assert.Equal("Age", filter.GetProperty("Age").Name);
            // Name and Age each occur once in the filter, so exactly two property operand nodes
            // are expected.
            Assert.Equal(2, filter.Get<ODataExpressionParser.PropertyOperandNode>().Count());
            string error;
            // TryParse reports the outcome through its return value and the error out parameter
            // instead of throwing.
            Assert.True(parser.TryParse("Age le 3 or Name ne 'x'", out error));
            // and binds tighter than or; a bracket with a syntax error is a parse error
            Assert.True(parser.Parse("Age eq 31 or Name eq 'Udo' and Age eq 1").Matches(new Person { Name = "Eva", Age = 31 }));
            // "(Age eq)" lacks its right operand.
            Assert.False(parser.TryParse("Age gt 3 and (Age eq)", out error));
        }

        [Fact]
        public void L3_CSharp_like_expressions()
        {
            // Evaluate returns an object, so the results are compared with boxed true and false.
            var expression = new StringExpressionParser().Parse("Age > 30 && Name == \"Eva\"");
            Assert.Equal(true, expression.Evaluate(new Person { Name = "Eva", Age = 31 }));
            Assert.Equal(false, expression.Evaluate(new Person { Name = "Udo", Age = 31 }));
            Assert.True(expression.HasProperty("Age"));
            // a call without arguments; a bracket with a syntax error
            Assert.False(new StringExpressionParser().Parse("Count() > 1").HasProperty("Age"));
            Assert.Throws<Exception>(() => new StringExpressionParser().Parse("Age > 3 && (Age = 3)"));
            // && binds tighter than ||
            Assert.Equal(true, new StringExpressionParser().Parse("Age > 30 || Name == \"Udo\" && Age < 3").Evaluate(new Person { Name = "Eva", Age = 31 }));
        }

        [Fact]
        public void L4_Templates()
        {
            // In this template {name} is a placeholder, {-hidden} is expected to vanish, and "//
            // Notiz" together with its line break is a comment. That is why the output keeps the
            // two spaces around {-hidden} and runs straight on into "Zeile 2".
            var document = new Tokenizer().Parse("Hallo {name}! {-hidden} // Notiz\nZeile 2");
            Assert.Equal("name", document.Items.OfType<Placeholder>().First().Name);
            document.Set("name", "Eva");
            Assert.Equal("Hallo Eva!  Zeile 2", document.ToString());
            // Text after the comma is read as a name=value parameter, and the value keeps its
            // dots.
            var placeholder = new Tokenizer().Parse("{date,format=dd.MM.}").Items.OfType<Placeholder>().Single();
            Assert.Equal("format", placeholder.Params.Single().Name);
            Assert.Equal("dd.MM.", placeholder.Params.Single().Value);
            // a handler that cancels only comments keeps the rest; a nested placeholder counts in the outer one
            var tokenizer = new Tokenizer();
            // AddItem is raised for each parsed item; setting Cancel drops only that item, so the
            // placeholder survives while the comment is removed.
            tokenizer.AddItem += (s, item, e) => e.Cancel = item is Comment;
            var kept = tokenizer.Parse("Hallo {name} // Notiz");
            Assert.Equal("name", kept.Items.OfType<Placeholder>().Single().Name);
            Assert.Empty(kept.Items.OfType<Comment>());
            // "{f,a,{b}}" is 9 characters, so Length spans the whole outer placeholder, and Single
            // shows the nested {b} is not a separate item.
            Assert.Equal(9, new Tokenizer().Parse("{f,a,{b}} x").Items.OfType<Placeholder>().Single().Length);

            var replacer = new ReplaceDictionaryParser();
            // Source words are given one per line.
            replacer.AddSource("colours", "Rot\nBlau", null);
            replacer.Replace = (word, source) => "[" + word + "]";
            // Both "Rot" and lowercase "blau" are wrapped, so matching ignores case while the
            // Replace callback receives the word as it appears in the text.
            Assert.Equal("Ein Haus in [Rot], [blau].", replacer.Parse("Ein Haus in Rot, blau."));
        }

        [Fact]
        public void L5_Markup()
        {
            // Asterisks mark bold, "\r\n" a line break, and "|Name|Wert|" a table row with two
            // cells.
            var document = new MarkupParser().Parse("Ein *fetter* Text\r\n|Name|Wert|");
            // HtmlScriptWriter renders table cells as bare text with no separator, giving
            // "NameWert", while HtmlWriter in the next assert emits full td elements.
            Assert.Equal("Ein <b>fetter</b> Text<br/>NameWert", new HtmlScriptWriter().Execute(document));
            Assert.Contains("<td style=\"text-align:left\" colspan=\"1\">Name</td>", new HtmlWriter().Execute(document));
            // The plain-text writer shows bold text in upper case.
            Assert.StartsWith("Ein FETTER Text", new SELTARIX.Library.Markup.TextWriter().Execute(document));
            // The expected result is ten characters, so Truncate counts the visible text and not
            // the asterisks.
            Assert.Equal("Ein fetter", new SELTARIX.Library.Markup.TextWriter().Execute(MarkupParser.Truncate("Ein *fetter* Text", 10)).Trim());
            // "<" and "&" in the source are HTML-escaped.
            Assert.Equal("Preis &lt; 5 &amp; mehr", new HtmlScriptWriter().Execute(new MarkupParser().Parse("Preis < 5 & mehr")));
            // "breit" is not a number; the test only checks that the numeric height is still read
            // as 50.
            Assert.Equal(50, new MarkupParser().Parse("!bild.png|width=breit,height=50!").AllElements.OfType<Picture>().Single().Height);

            var built = new SELTARIX.Library.Markup.Document();
            // The headline level, the title and a jagged row array are passed; true signals the
            // elements were added.
            Assert.True(built.Elements.AddHeadlineAndTable(1, "Preise", new object[][] { new object[] { "Brot", "2 €" } }));
            string builtHtml = new HtmlWriter().Execute(built);
            Assert.Contains("Preise", builtHtml);
            Assert.Contains("text-align:left", builtHtml);
            // This overload takes a two-dimensional array with a null cell; in mobile layout the
            // cells are expected to be separated by <br /> tags, so the value 3 sits between two
            // breaks.
            Assert.True(built.Elements.AddHeadlineAndTable(1, "Mobil", new object[,] { { "Stück", 3 }, { "Rest", null } }, mobile: true));
            Assert.Contains("<br />3<br />", new HtmlWriter().Execute(built));
        }

        [Fact]
        public void L6_Formulas()
        {
            // Multiplication binds first, so 2+3*4 = 2+12 = 14, while the brackets give 5*4 = 20.
            Assert.Equal(14.0, FormelNode.Loesen("2+3*4"));
            Assert.Equal(20.0, FormelNode.Loesen("(2+3)*4"));
        }

        [Fact]
        public void L7_Phone_numbers()
        {
            var parser = new PhoneParser();
            // A national number with a leading 0 is expected to get country code 0049 and an area
            // code without the zero.
            Assert.True(parser.Parse("030 1234567"));
            Assert.Equal(new[] { "0049", "30", "1234567" }, new[] { parser.CountryCode, parser.AreaCode, parser.Telephone });
            Assert.True(new PhoneParser().Parse("0049 30 12345678"));
            // The leading 0 becomes +49 and the slash is dropped.
            Assert.Equal("+491711234567", "0171/1234567".ToDialInternational());
            // ToPhone inserts "(0)" after the country code for display.
            Assert.Equal("+49 (0) 89/12345678", Strings.ToPhone("+49 89/12345678"));
            // One of the split forms is expected to be the national number without spaces.
            Assert.Contains("0301234567", Strings.SplitPhones("+49 30 1234567"));
        }

        [Fact]
        public void L8_Fuzzy_text()
        {
            // Three edits: k to s, e to i, and an inserted g.
            Assert.Equal(3, LevenshteinDistance.Execute("kitten", "sitting"));
            string word;
            // Match returns the distance to the closest word in the sentence and outputs that
            // word; "huas" is two substitutions away from "haus".
            Assert.Equal(2, LevenshteinMatch.Match("haus", "ein grosses huas steht", out word));
            Assert.Equal("huas", word);
            // The dictionary is newline-separated; "tish" is one insertion away from "tisch".
            Assert.Equal("tisch", new Spelling("tisch\nstuhl\nlampe").Correct("tish"));
            // The German singularizer is expected to remove the umlaut plural as well as the
            // ending.
            Assert.Equal("Baum", Singularizer.CreateForCulture(new System.Globalization.CultureInfo("de-DE")).Singularize("Bäume"));
        }

        [Fact]
        public void L9_Text_and_date_helpers()
        {
            Assert.Equal("a, b", Strings.strCombine("a", "b", ", "));
            // The null entry is skipped, so no double comma appears.
            Assert.Equal("a,b", Strings.strListCombine(new[] { "a", null, "b" }, ","));
            // Every word but the last keeps its trailing space.
            Assert.Equal(new[] { "Hallo ", "Welt" }, Strings.SplitWordsForDraw("Hallo Welt"));
            Assert.Equal("x;y", new[] { "x", "y" }.ListStringCombine(m => m, ";"));
            Assert.Equal("abc", "  abc ".cutRandStr());
            // The comma is read as the decimal separator regardless of the current culture.
            Assert.Equal(1.5, ConvertEx.ToDoubleFromDeDE("1,5"));
            // The lambda's member chain is rendered as a dotted path.
            Assert.Equal("Partner.Name", Expressions.GetFullSortName<Person, string>(m => m.Partner.Name));
            Assert.True(new DateTime(2024, 5, 3).InRange(new DateTime(2024, 5, 1), new DateTime(2024, 5, 31)));
            // Only the time of day is removed.
            Assert.Equal(new DateTime(2024, 5, 3), new DateTime(2024, 5, 3, 17, 4, 0).ToOnlyDate());
            Assert.Equal("LAMPE", SearchValueBuilder.FromString("Lampe"));
        }

        [Fact]
        public void L10_Money()
        {
            var euro = new Currency("EUR", 1);
            // German format: dot as thousands separator, comma as decimal separator, trailing euro
            // sign.
            Assert.Equal(1234.5, new Amount(0, euro).Parse("1.234,50 €").Value);
            Assert.Equal(12.5, new Amount(0, euro).Parse("12,50 €").Value);
            Assert.Equal(15.0, (new Amount(10, euro) + new Amount(5, euro)).Value);
            // At 19 percent, 119 / 1.19 = 100; the precision of 6 digits tolerates floating-point
            // error.
            Assert.Equal(100.0, new Amount(119, euro).WithoutTax(true, 19).Value, 6);
            Assert.Equal(new Amount(5, new Currency("£"), false).ToValueString(), new Amount(5, new Currency("£"), false).ToString());
            Assert.Equal(12.45, SELTARIX.Library.Double.RoundCommercial(12.34));
            Assert.Equal(4.45, SELTARIX.Library.Double.RoundCommercial(4.10));
            // The lookup returns the same Currency instance that was added, not an equal one.
            Assert.Same(euro, new Currencys { new Currency("USD", 1.1), euro }.FindCurrencyByName("EUR"));
            Assert.Contains("10", new UsePrice(euro, 1, 10, null, null).PriceToString(false));
        }

        [Fact]
        public void L11_Countries()
        {
            var countries = new CountriesList();
            // The list is expected to be filled on construction.
            Assert.Equal("Deutschland", countries.Single(m => m.ISO == "DE").Name);
            Assert.Equal(Constants.CountryRussianFederation, Constants.GetCountryID(Constants.LanguageRussian));
        }

        [Fact]
        public void L12_Validation()
        {
            // A fresh dictionary has no errors.
            IValidationDictionary validation = new ValidationDictionary();
            Assert.True(validation.IsValid);
            // Twelve characters exceed the limit of 10 and record an error; "kurz" fits and adds
            // nothing, so ToString shows a single entry with field, lengths and id 7.
            validation.CheckLength(7, "Name", "123456789012", 10);
            validation.CheckLength(7, "Ort", "kurz", 10);
            Assert.False(validation.IsValid);
            Assert.Equal("Name: To long: 12/10 - id: 7", validation.ToString());
            var basic = new BasicValidationDictionary();
            // Assign copies the recorded errors into the other dictionary, where Get(0) is the
            // first.
            validation.Assign(basic);
            Assert.Equal("Name", basic.Get(0).Key);
        }

        [Fact]
        public void L13_Collections()
        {
            var keys = new KeyList();
            keys.Add("b", "Beta");
            keys.Add("a", "Alpha");
            Assert.True(keys.Contains("a"));
            // ToString keeps insertion order rather than key order and writes each entry as
            // value/key.
            Assert.Equal("Beta/b, Alpha/a", keys.ToString());
            string file = System.IO.Path.GetTempFileName();
            new KeyStringList { "Beta", "Alpha" }.SaveToFile(file);
            // Each entry is written as a line ending in CRLF, including the last.
            Assert.Equal("Beta\r\nAlpha\r\n", System.IO.File.ReadAllText(file));
            System.IO.File.Delete(file);
            Assert.Equal("1, 2", new KeyLongList(1, 2).ToString());

            var target = new List<Person> { new Person { Name = "alt" }, new Person { Name = "bleibt" } };
            var added = new List<string>();
            // Source and target are paired with the match function: the unmatched target "alt"
            // goes to the remove callback, the unmatched source "neu" goes to the add callback,
            // and the matched "bleibt" is left alone.
            CollectionUpdater.Update(new List<Person> { new Person { Name = "bleibt" }, new Person { Name = "neu" } }, target,
                (from, to) => from.Name == to.Name, (to) => target.Remove(to), (from) => added.Add(from.Name));
            Assert.Equal(new[] { "bleibt" }, target.Select(m => m.Name));
            Assert.Equal(new[] { "neu" }, added);
            // Equality is decided by the named property alone.
            Assert.True(new PropertyComparer<Person>("Name").Equals(new Person { Name = "x" }, new Person { Name = "x" }));
        }

        [Fact]
        public void L14_Progress()
        {
            var worker = new CombinedProgressWorker();
            var seen = new List<double>();
            worker.Changed += (s, e) => seen.Add(worker.Percent);
            // With two steps, each is expected to own half of the range; step 2 of 4 segments in
            // the first step is 50% of 50%, which is why 25 appears among the reported values.
            worker.Add(p => new SegmentedProgress(p, 4).Progress(2));
            worker.Add(p => { });
            worker.Run();
            // After Run, every step counts as complete.
            Assert.Equal(100.0, worker.Percent);
            Assert.Contains(25.0, seen);

            string result = null;
            // Do returns true, and Done receives the resolved value and an aborted flag; the check
            // straight after Resolve expects Done to have run synchronously.
            new Deferred<string, string>().Do((data, progress) => true).Done((r, aborted) => result = r).Resolve("fertig");
            Assert.Equal("fertig", result);
        }

        [Fact]
        public void L15_Workers()
        {
            int sum = 0;
            var worker = new MultiThreadedWorker(3);
            // With count 10 the index range 0..9 is split over three threads; each index must be
            // visited exactly once for the sum to be 0+1+…+9 = 45, and Interlocked keeps the
            // parallel additions consistent.
            Assert.True(worker.Execute(info => { for (int i = info.StartIndex; i < info.EndIndex; i++) { System.Threading.Interlocked.Add(ref sum, i); info.StepDone(i); } return true; },
                () => null, log => true, 10));
            Assert.Equal(45, sum);
            int calls = 0;
            // With 20 items the callback is expected to run once per item, giving 20 calls.
            Assert.True(new MultiThreadedWorker().ExecuteAuto(64, info => { System.Threading.Interlocked.Increment(ref calls); return true; }, () => null, log => true, 20));
            Assert.Equal(20, calls);
            int forks = 0;
            // Both fork delegates are expected to run within the five-second limit.
            Assert.True(new ForkWorker().Execute(TimeSpan.FromSeconds(5), () => null, f => { System.Threading.Interlocked.Increment(ref forks); return true; }, f => { System.Threading.Interlocked.Increment(ref forks); return true; }));
            Assert.Equal(2, forks);
            int tries = 0;
            // The first two attempts throw and the third returns "ok", within the allowed five
            // attempts.
            Assert.Equal("ok", Retry<string>.Execute(() => { if (++tries < 3) throw new Exception("busy"); return "ok"; }, 5, 1));
            // Catch swallows the exception and returns the default value, null.
            Assert.Null(Try.Catch<string>(() => throw new Exception()));
            var center = new MessagingCenter();
            string got = null;
            // Subscribers are keyed by sender type and message name, and Send with the same pair
            // reaches the handler synchronously.
            center.Subscribe<LibraryTests, string>("saved", s => got = s);
            center.Send<LibraryTests>("saved", "Eva");
            Assert.Equal("Eva", got);
        }

        [Fact]
        public void L16_Images()
        {
            var xml = new XmlDocument();
            // The red rectangle with id "r" fills the top half, and the mirror element draws it
            // again into the bottom half by referring to it as <r/>.
            xml.LoadXml("<bitmap width='40' height='20'><rectangle id='r' x='0' y='0' width='40' height='10' brush='Red' pen='Red'/>" +
                "<mirror x='0' y='10' width='40' height='10'><r/></mirror><text caption='A' x='0' y='0' width='40' height='10'/></bitmap>");
            Bitmap bitmap = new BitmapFactory(null, new Dictionary<string, XmlElement>(), new Dictionary<string, ImageInfo>()).Execute(xml.DocumentElement);
            Assert.Equal(new Size(40, 20), bitmap.Size);
            // Pixel (30,5) lies in the original rectangle and (30,15) in its mirrored copy.
            Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(30, 5).ToArgb());
            Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(30, 15).ToArgb());
            xml.LoadXml("<bitmap width='20' height='20'><rectangle width='20' height='20' brush='Gray'/>" +
                "<light ambient='Black'><point x='10' y='10' inner-radius='3' outer-radius='8' color='White'/></light></bitmap>");
            bitmap = new BitmapFactory(null, new Dictionary<string, XmlElement>(), new Dictionary<string, ImageInfo>()).Execute(xml.DocumentElement);
            // The white point light has inner radius 3 and outer radius 8 at (10,10); corner (1,1)
            // is about 12.7 pixels away, beyond the outer radius, so only the black ambient
            // reaches it.
            Assert.True(bitmap.GetPixel(10, 10).R > 200 && bitmap.GetPixel(1, 1).R < 10);

            var sharp = new Bitmap(9, 9);
            // A single opaque white pixel on an otherwise transparent bitmap.
            sharp.SetPixel(4, 4, Color.White);
            var blurred = (Bitmap)Graphic.Blur(sharp, 3);
            // Blurring spreads alpha: the centre loses some opacity and its neighbour gains some.
            Assert.True(blurred.GetPixel(4, 4).A < 255 && blurred.GetPixel(5, 4).A > 0);
            Assert.Equal(new Size(20, 10), Graphic.Rescale(bitmap, 20, 10).Size);
            // Identical colours have distance 0.
            Assert.Equal(0, SELTARIX.Library.ColorSpaces.ColorSpaces.ColorDistance(Color.Red, Color.FromArgb(255, 0, 0)));
        }

        [Fact]
        public void L17_EPS_files()
        {
            // Each builder call returns the file, so the drawing is chained and serialised at the
            // end.
            string eps = new SELTARIX.Library.EPS.EPSFile { Title = "Box" }.SetColor(Color.Red).Rectangle(new Rectangle(10, 10, 20, 30)).ClosePath().Fill().ToEPSString();
            Assert.StartsWith("%!PS-Adobe-3.0 EPSF-3.0", eps);
            // For the rectangle at (10,10) with size 20×30 the box ends one past the edges:
            // 10+20+1 = 31 and 10+30+1 = 41.
            Assert.Contains("%%BoundingBox: 10 10 31 41", eps);
            Assert.Contains("fill", eps);
        }

        [Fact]
        public void L18_XML()
        {
            string xml = XML.SerializeObject(new Person { Name = "Eva", Age = 31 }, System.Text.Encoding.UTF8);
            Assert.Contains("<Name>Eva</Name>", xml);
            Assert.StartsWith("<?xml", xml, StringComparison.Ordinal);
            // The XML is read without a target type, and only a non-null result is checked.
            var element = XML.DeserializeAnonym("<?xml version=\"1.0\" encoding=\"utf-8\"?><Person><Name>Eva</Name></Person>");
            Assert.NotNull(element);
            var exporter = new FileZillaServerExporter();
            exporter.AddServer("Kunde", "127.0.0.1", "user", "geheim", "/www");
            // GetXml returns a stream, which is read to the end as text.
            string sites = new System.IO.StreamReader(exporter.GetXml()).ReadToEnd();
            Assert.Contains("<Host>127.0.0.1</Host>", sites);
        }

        [Fact]
        public void L19_Web_helpers()
        {
            // The existing query is parsed into Parameters, so the new value is appended after
            // seite=1 and the space is escaped as %20.
            var uri = new Web.UriBuilderEx(new Uri("http://127.0.0.1/liste?seite=1"));
            uri.Parameters["suche"] = "a b";
            Assert.Equal("http://127.0.0.1/liste?seite=1&suche=a%20b", uri.ToUri().AbsoluteUri);
            Assert.True(Web.IsCrawler("Mozilla/5.0 (compatible; Googlebot/2.1; +http://www.google.com/bot.html)"));
            Assert.False(Web.IsCrawler("Mozilla/5.0 (X11; Linux x86_64) Firefox/120.0"));
            var data = new DataUri(new byte[] { 1, 2, 3 });
            // Round trip: the string form of a DataUri parses back to the same bytes.
            Assert.Equal(new byte[] { 1, 2, 3 }, new DataUri(data.ToString()).Data);

            var request = new RestSharp.RestRequest("items", RestSharp.Method.POST);
            request.AddHeader("Accept", "application/json");
            // WriteCurl renders the request as a curl command line with its method and headers.
            string curl = request.WriteCurl(new RestSharp.RestClient("http://127.0.0.1:1"));
            Assert.StartsWith("curl --request POST -H \"Accept: application/json\"", curl);

            // query string encrypted with AES, key from the password
            string cipher = encrypt("id=7&name=Eva", "geheim");
            // Parameter "q" carries the ciphertext; the collection is expected to decrypt it with
            // the password and expose its pairs next to the plain "x".
            var query = new CryptedNameValueCollection(new System.Collections.Specialized.NameValueCollection { { "q", cipher }, { "x", "1" } }, "q", "geheim");
            Assert.Equal(new[] { "7", "Eva", "1" }, new[] { query["id"], query["name"], query["x"] });
        }

        /// <summary>
        /// Builds the payload as base64 of 16 bytes of salt, 16 bytes of IV and the AES ciphertext,
        /// with the key derived by PBKDF2 over 10000 iterations. The fixed Random seeds make the
        /// output repeatable, and the test relies on CryptedNameValueCollection reading this
        /// layout.
        /// </summary>
        static string encrypt(string text, string password)
        {
            byte[] salt = new byte[16], iv = new byte[16];
            new Random(1).NextBytes(salt);
            new Random(2).NextBytes(iv);
            using (var kdf = new System.Security.Cryptography.Rfc2898DeriveBytes(password, salt, 10000))
            using (var aes = System.Security.Cryptography.Aes.Create())
            {
                byte[] plain = System.Text.Encoding.UTF8.GetBytes(text);
                // The 32-byte key selects AES-256; Aes.Create defaults to CBC with PKCS7 padding.
                byte[] cipher = aes.CreateEncryptor(kdf.GetBytes(32), iv).TransformFinalBlock(plain, 0, plain.Length);
                return Convert.ToBase64String(salt.Concat(iv).Concat(cipher).ToArray());
            }
        }

        [Fact]
        public void L24_OS_helpers()
        {
            // A GUID in the key name keeps parallel or repeated runs from sharing registry data.
            var store = new Win32KeyStore("Software\\PriderenTests\\Library" + Guid.NewGuid().ToString("N"));
            store.Open("sub").SetValue("farbe", "rot");
            Assert.Equal("rot", store.Open("sub").GetValue("farbe", null));
            store.Delete();
            // The CSIDL value for PERSONAL is expected to resolve to the same folder as the .NET
            // Personal folder.
            Assert.Equal(Environment.GetFolderPath(Environment.SpecialFolder.Personal), SpecialFolders.GetFolderPath(SpecialFolders.CSIDL.PERSONAL));
            var me = System.Diagnostics.Process.GetCurrentProcess();
            Assert.NotNull(me.ParentProcess());
            Assert.NotNull(ProcessHelper.FindProcess(me.ProcessName));
            // TempDir is static and must be set before any CachedFile is constructed.
            CachedFile.TempDir = System.IO.Path.GetTempPath();
            var cached = new CachedFile("lib", "bild.png");
            cached.AddKeyIfNotNull("w", 10);
            Assert.EndsWith(".png", cached.FileName);
            // The first file added key "w" and the second did not, so their names must differ.
            Assert.NotEqual(cached.FileName, new CachedFile("lib", "bild.png").FileName);
            Assert.Throws<InvalidOperationException>(() => AppSettings.Get("NoSuchSetting"));
        }

        /// <summary>
        /// Records the level and message of each log call it sees and returns a rewritten message.
        /// </summary>
        class RewriteFilter : ContextLog.Filter
        {
            public List<string> Seen = new List<string>();
            public override object Execute(log4net.Core.Level level, object message, Exception exception = null)
            {
                Seen.Add(level + " " + message);
                return "[x] " + message;
            }
        }

        class ListLogger : SELTARIX.Library.Logging.ILogger
        {
            public List<string> Lines = new List<string>();
            /// <summary>
            /// Returns itself, so lines written to the child land in the same list.
            /// </summary>
            public ILogger CreateChildLogger(object context, string s) { Lines.Add("child " + s); return this; }
            public void LogInfo(string s) { }
            public void LogVar(string name, object value) { Lines.Add(name + "=" + value); }
            public void LogException(Exception e) { }
            public void Dispose() { }
        }

        [Fact]
        public void L25_Logging()
        {
            var filter = new RewriteFilter();
            // Filters is a static list, so the filter is removed in finally to keep it from
            // affecting later tests.
            ContextLog.Filters.Add(filter);
            try
            {
                var log = new ContextLog(typeof(LibraryTests));
                log.Debug("start");
                log.Error("kaputt", null);
                log.Fatal("still", new Exception(), false);
                // Only the debug and error calls are expected, so the Fatal call made with false
                // is expected to bypass the filters.
                Assert.Equal(new[] { "DEBUG start", "ERROR kaputt" }, filter.Seen);
            }
            finally { ContextLog.Filters.Remove(filter); }

            var logger = new ListLogger();
            // Creating the child records "child copy", and the variable written through it records
            // "a=1".
            Logger.LogVar(Logger.CreateChildLogger(logger, name: "copy"), "a", 1);
            // A null value is expected to write nothing, and a null logger in the next call is
            // expected to be ignored without throwing.
            Logger.LogVarIfNotNull(logger, "b", null);
            Logger.LogVar(null, "c", 2);
            Assert.Equal(new[] { "child copy", "a=1" }, logger.Lines);
        }
    }
}
