/*
 * Checks the library's non-visual helpers with direct asserts: three expression parsers (console,
 * string and OData syntax) evaluated against the nested Item model, a word replacer driven by a
 * source, holiday and calendar-week rules, string formatting helpers, the markup element tree with
 * its table builders, and amount parsing with an expression-keyed property list. Item gives the
 * parsers a method, strings, an enum, numbers and a list to reach by name. Each test builds its
 * own objects.
 */
using System;
using System.Linq;
using SELTARIX.Library;
using SELTARIX.Library.Classes;
using SELTARIX.Library.Markup;
using Xunit;

namespace Prideren.Tests.Library
{
    public class LibraryParserTextMoneyTests
    {
        public enum State { Open, Closed }

        public class Item
        {
            public int Add(int a, int b) { return a + b; }
            public string Name { get; set; }
            public string Pattern { get; set; }
            public State Status { get; set; }
            public long Stock { get; set; }
            public int Qty { get; set; }
            public System.Collections.IList Tags { get; set; }
        }

        [Fact]
        public void Expression_parsers_and_replace_dictionary()
        {
            var item = new Item();
            // The lower-case command "add" resolves to the Add method, and the two literal words
            // become its int arguments.
            Assert.Equal(5, new ConsoleExpressionParser().Parse("add 2 3").Invoke(item));
            var call = new ConsoleExpressionParser.MethodOperandNode(null, "Add", new ConsoleExpressionParser.LiteralOperandNode(2), new ConsoleExpressionParser.LiteralOperandNode(3));
            // Building the call node directly with literal operands yields a long result, 5L,
            // unlike the parsed command above.
            Assert.Equal(5L, call.Execute(new ConsoleExpressionParser.EvalArgs(item)));
            // A call without arguments has only itself among its nodes.
            Assert.Single(new ConsoleExpressionParser.MethodOperandNode(null, "Add").AllNodes);
            // Usage on an unknown command throws, and the message names the unknown word.
            Assert.Contains("nothing", Assert.Throws<Exception>(() => new ConsoleExpressionParser().Parse("nothing").Usage(item)).Message);

            // a pattern taken from the model: each model with its own
            var like = new ConsoleExpressionParser.OperatorLikeNode { Operand1 = new ConsoleExpressionParser.PropertyOperandNode("Name"), Operand2 = new ConsoleExpressionParser.PropertyOperandNode("Pattern") };
            Assert.Equal(true, like.Execute(new ConsoleExpressionParser.EvalArgs(new Item { Name = "Eva", Pattern = "^E" })));
            Assert.Equal(true, like.Execute(new ConsoleExpressionParser.EvalArgs(new Item { Name = "Udo", Pattern = "^U" })));
            var strings = new StringExpressionParser();
            var likeExpression = strings.Parse("Name ~~ Pattern");
            Assert.Equal(true, likeExpression.Evaluate(new Item { Name = "Eva", Pattern = "^E" }));
            Assert.Equal(true, likeExpression.Evaluate(new Item { Name = "Udo", Pattern = "^U" }));

            // An enum property is compared with a string literal by name, so an Open item makes !=
            // false.
            Assert.Equal(false, strings.Parse("Status != \"Open\"").Evaluate(new Item { Status = State.Open }));

            string error;
            var odata = new ODataExpressionParser();
            // "gx" is not an operator, and TryParse reports it through a non-empty error instead
            // of throwing; the next lines do the same for an unclosed quote and for a single = in
            // the string syntax.
            Assert.False(odata.TryParse("Stock gx 3", out error));
            Assert.False(string.IsNullOrEmpty(error));
            Assert.True(odata.TryParse("Stock gt 3", out error));
            Assert.False(odata.TryParse("Name eq 'Bad", out error));
            Assert.False(strings.TryParse("Stock = 3", out error));
            Assert.False(string.IsNullOrEmpty(error));
            Assert.True(strings.TryParse("Stock == 3", out error));
            // Validate checks the expression against a model instance and returns the same kind of
            // error text.
            Assert.False(odata.Validate(new Item(), "Stock gx 3", out error));
            Assert.False(string.IsNullOrEmpty(error));
            Assert.False(strings.Validate(new Item(), "Stock = 3", out error));
            Assert.False(string.IsNullOrEmpty(error));

            // int parameters, overloaded methods, int and null elements in contains
            var eva = new Item { Name = "Eva", Tags = new System.Collections.ArrayList { null, 2 } };
            Assert.Equal(true, strings.Parse("Add(2, 3) == 5 && Name.ToString() == \"Eva\" && Tags contains 2").Evaluate(eva));
            Assert.True(odata.Parse("Add(2, 3) eq 5 and Name.ToString() eq 'Eva'").Matches(eva));
            Assert.Equal("Eva", new ConsoleExpressionParser.MethodOperandNode(new ConsoleExpressionParser.PropertyOperandNode("Name"), "ToString").Execute(new ConsoleExpressionParser.EvalArgs(eva)));
            Assert.Equal(true, new ConsoleExpressionParser.OperatorContainsNode { Operand1 = new ConsoleExpressionParser.PropertyOperandNode("Tags"), Operand2 = new ConsoleExpressionParser.LiteralOperandNode(2) }.Execute(new ConsoleExpressionParser.EvalArgs(eva)));
            Assert.Equal(true, new ODataExpressionParser.OperatorContainsNode { Operand1 = new ODataExpressionParser.PropertyOperandNode("Tags"), Operand2 = new ODataExpressionParser.LiteralOperandNode(2) }.Execute(new ODataExpressionParser.EvalArgs(eva)));
            // validating empty lists, arrays and non-generic collections leaves them empty
            foreach (var tags in new System.Collections.IList[] { new System.Collections.Generic.List<object>(), new object[0], new System.Collections.ArrayList() })
            {
                // Covers a generic list, a zero-length array and an ArrayList. Each list must
                // still be empty after both validations.
                Assert.True(strings.Validate(new Item { Tags = tags }, "Tags contains 2", out error) && odata.Validate(new Item { Tags = tags }, "Tags/any()", out error));
                Assert.Empty(tags);
            }
            // a validated expression evaluates later models without the validation's padding
            var stringsExpression = strings.Parse("Tags contains 0");
            var odataExpression = odata.Parse("Tags/any()");
            Assert.True(strings.Validate(eva, stringsExpression, out error) && odata.Validate(eva, odataExpression, out error));
            // The expression was validated against a model holding 2, yet on an empty list
            // contains 0 must still be false and any() must be false.
            Assert.Equal(false, stringsExpression.Evaluate(new Item { Tags = new System.Collections.Generic.List<int>() }));
            Assert.False(odataExpression.Matches(new Item { Tags = new System.Collections.Generic.List<int>() }));

            var replacer = new ReplaceDictionaryParser();
            replacer.AddSource("cities", "Berlin", null);
            // The callback receives each word found in a source and returns its replacement; the
            // other words pass through unchanged.
            replacer.Replace = (word, source) => "[" + word + "]";
            Assert.Equal("In [Berlin] ist es warm.", replacer.Parse("In Berlin ist es warm."));
        }

        [Fact]
        public void Date_rules()
        {
            // Karfreitag 18 Apr 2025, Ostermontag 21 Apr 2025
            Assert.Equal(new DateTime(2025, 4, 22), DateUtils.NextWorkDayNoHoliday("de", new DateTime(2025, 4, 18)));
            Assert.Null(DateUtils.GetHoliday("de", new DateTime(2024, 4, 7)));
            Assert.Equal("Karfreitag", DateUtils.GetHoliday("de", new DateTime(2031, 4, 11)));
            Assert.Null(DateUtils.GetHoliday("de", new DateTime(2031, 3, 20)));
            Assert.Equal("Christi Himmelfahrt", DateUtils.GetHoliday("de", new DateTime(2032, 5, 6)));
            Assert.Equal("Gründonnerstag", DateUtils.GetHoliday("de", new DateTime(2032, 3, 25)));
            Assert.Equal("Buß- und Bettag(2)", DateUtils.GetHoliday("de", new DateTime(2030, 11, 20)));
            // Both helpers return the Monday that starts calendar week 10.
            Assert.Equal(new DateTime(2024, 3, 4), DateUtils.CreateByCalendarweek(2024, 10));
            Assert.Equal(new DateTime(2024, 3, 4), DateUtils.FirstDayOfWeek(2024, 10));
            Assert.Equal(new DateTime(2021, 1, 4), DateUtils.GetFirstWeekDay(2021, 1));
            // The first day of week 1 can fall in the previous year, as it does here.
            Assert.Equal(new DateTime(2019, 12, 30), DateUtils.GetFirstWeekDay(2020, 1));
            // A time just before midday maps to a span starting at midnight of the same day.
            Assert.Equal(new DateTime(2024, 5, 3, 0, 0, 0), DateUtils.DateSpan.FromInterval(DateUtils.Interval.Daily2Times, new DateTime(2024, 5, 3, 11, 59, 59, 500)).FromDate);
        }

        [Fact]
        public void String_helpers()
        {
            // The result keeps only the path and query, and it joins the new parameter with & when
            // a query exists and with ? otherwise.
            Assert.Equal("/shop?q=tisch&p=2", Strings.MakeURLWithParameters(new Uri("http://127.0.0.1/shop?q=tisch"), "p=2"));
            Assert.Equal("/shop?p=2", Strings.MakeURLWithParameters(new Uri("http://127.0.0.1/shop"), "p=2"));
            Assert.Equal("100", Strings.CutZahlStr("100"));
            // Only the very first character is raised, and a leading space leaves the text
            // unchanged.
            Assert.Equal(" Hallo", Strings.MakeFirstCharUpper(" hallo"));
            string nl = Environment.NewLine;
            // Each line gets its first letter raised, an empty line stays empty, and the result
            // ends with a line break.
            Assert.Equal("Eins" + nl + nl + "Zwei" + nl, Strings.MakeFirstLetterUpper("eins" + nl + nl + "zwei"));
            // With no lower bound, only the upper value and its unit appear.
            Assert.Equal("5 cm", Strings.Range(null, "5", "cm"));
            Assert.Equal("03.04 - 29.04", Strings.RecurrentDateRange(new DateTime(2024, 4, 3), new DateTime(2024, 4, 29)));
            Assert.False(Strings.ComparePhone("0301 0049 12", "030 112"));
        }

        [Fact]
        public void Markup_tables()
        {
            var document = new Document();
            document.Elements.AddSpan(new Text { Value = "x" });
            // AddSpan wraps the text in a Span, and Find searches the descendants, where the text
            // is reached.
            Assert.IsType<Span>(document.Elements.Single());
            Assert.Single(document.Elements.Find(typeof(Element)).OfType<Text>());

            var elements = new ElementCollection();
            // Two elements laid out in two columns fill one row.
            Assert.Single(elements.AddTable(new Element[] { new Text { Value = "a" }, new Text { Value = "b" } }, 2).Elements);

            var cell = new Document();
            var table = elements.CreateTable(new object[][] { new object[] { "Name", cell } }, firstColBold: false, firstRowBold: true, removeEmpty: false);
            // With removeEmpty false, the empty cell document is kept as the second column's
            // content.
            Assert.Single(table.Elements[0].Elements[1].Elements);
            Assert.Equal("content", (table.HtmlAttributes as j<string>)?.@class);

            // The header factory returns null, each item becomes one row through the mapper, and
            // the separator is appended as the last row.
            var list = elements.AddTable(() => null, m => new object[] { m }, new[] { "a" }, separator: new object[] { "-" });
            var separator = list.Elements.Last();
            Assert.Equal("-", ((Text)((TableCol)separator.Elements.Single()).Elements.Single()).Value);
        }

        [Fact]
        public void Amount_and_property_list()
        {
            var euro = new Amount(0, new Currency("EUR", 1));
            // A number followed by the currency symbol or code is recognised; 7,50 with a comma
            // parses as 7.5.
            Assert.Equal(12.0, euro.Parse("Rabatt 12 €").Value);
            Assert.Equal(7.5, euro.Parse("Netto 7,50 EUR").Value);
            // Without a currency after it, the number is not taken and Parse returns null.
            Assert.Null(euro.Parse("19,99"));
            var properties = new PropertyList<Item>();
            properties.Add(m => m.Qty, 5);
            Assert.Equal(5, properties.GetValueOrDefault(m => m.Qty, 0));
            // The copy constructor keeps the values added under each property expression.
            Assert.Equal(5, new PropertyList<Item>(properties).GetValueOrDefault(m => m.Qty, 0));
        }
    }
}
