/*
 * Runs SELTARIX.Library on three in-memory customers. A filter string, taken from the first
 * argument or a default, is parsed once and tested against each customer. Each matching customer
 * gets a letter printed from the same template. At the end, a markup table of all customers is
 * converted to HTML and printed.
 */
using System;
using System.Linq;
using SELTARIX.Library;
using SELTARIX.Library.Markup;
using SELTARIX.Library.Tokens;

namespace LibraryExample
{
    public class Customer
    {
        public string Name { get; set; }
        public string City { get; set; }
        public long Orders { get; set; }
        public string Phone { get; set; }
    }

    /// <summary>
    /// Picks customers with an OData filter, writes each a letter from a template with its phone
    /// number in international form and the total parsed from German text, and shows a markup
    /// table as HTML.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var customers = new[]
            {
                new Customer { Name = "Eva Berg", City = "Berlin", Orders = 12, Phone = "030 1234567" },
                new Customer { Name = "Udo Hahn", City = "Bonn", Orders = 2, Phone = "0228/987654" },
                new Customer { Name = "Ida Kern", City = "Berlin", Orders = 5, Phone = "+49 171 5550123" },
            };
            // With the default filter, Eva Berg (Berlin, 12) and Ida Kern (Berlin, 5) match, while
            // Udo Hahn (Bonn) does not.
            string filter = args.Length > 0 ? args[0] : "City eq 'Berlin' and Orders gt 3";
            var expression = new ODataExpressionParser().Parse(filter);
            // The total is parsed once and is the same in every letter.
            var total = new Amount(0, new Currency("EUR")).Parse("Summe: 1.234,50 €");

            foreach (var customer in customers.Where(m => expression.Matches(m)))
            {
                // The template is parsed anew for each customer, so every letter starts with no
                // values set.
                var letter = new Tokenizer().Parse("Hallo {name}, wir rufen Sie unter {phone} an. Offen: {total}");
                letter.Set("name", customer.Name);
                letter.Set("phone", customer.Phone.ToDialInternational());
                letter.Set("total", total.ToString(2));
                Console.WriteLine(letter);
            }

            // The first line is a heading, the || line is the header row, and each customer
            // becomes one row such as "|Eva Berg|12|".
            var table = new MarkupParser().Parse("*Kunden*\r\n||Name||Bestellungen||\r\n" +
                string.Join("\r\n", customers.Select(m => "|" + m.Name + "|" + m.Orders + "|")));
            Console.WriteLine(new HtmlWriter().Execute(table));
        }
    }
}
