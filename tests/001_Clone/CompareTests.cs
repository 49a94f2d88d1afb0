/*
 * Checks property comparison between two objects. Only properties marked CompareInfo take part.
 * CompareWith returns 0 when they all match and 1 when any differs. Its out text names each
 * differing property by its Description, and differences inside list items follow the list's name
 * in parentheses.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using TELSALIA.Clone.Attributes;
using TELSALIA.Clone.Classes;
using Xunit;

namespace Prideren.Tests.Cloning
{
    [Cloneable, Compareable]
    public class Cart : Cloneable
    {
        /// <summary>
        /// The Description text, not the property name, is what the out text reports for a
        /// differing property.
        /// </summary>
        [CompareInfo, Description("Name")] public string Name { get; set; }
        [CompareInfo, Description("Posten")] public List<CartLine> Lines { get; set; } = new List<CartLine>();
        [CompareInfo, Description("Codes")] public List<int> Codes { get; set; } = new List<int>();
    }

    [Cloneable, Compareable]
    public class CartLine : Cloneable, IComparable
    {
        /// <summary>
        /// CartLineID has no CompareInfo and is never reported itself. CompareTo orders lines by
        /// it, and the tests expect lines with equal IDs to be paired for comparison.
        /// </summary>
        public long CartLineID { get; set; }
        [CompareInfo, Description("Menge")] public int Qty { get; set; }
        [CompareInfo, Description("Text")] public string Text { get; set; }
        public int CompareTo(object other) => CartLineID.CompareTo(((CartLine)other).CartLineID);
    }

    public class CompareTests
    {
        [Fact]
        public void Clone_compare()
        {
            // an item that only the second list holds
            var one = new Cart { Lines = { new CartLine { CartLineID = 1 } } };
            // The second cart has an extra line with ID 2. Only the list's own name is reported,
            // with nothing in parentheses.
            Assert.Equal(1, one.CompareWith(new Cart { Lines = { new CartLine { CartLineID = 1 }, new CartLine { CartLineID = 2 } } }, out var extra));
            Assert.Equal("Posten", extra);

            // a null source against a set target
            Assert.Equal(1, new Cart().CompareWith(new Cart { Name = "B" }, out var name));
            Assert.Equal("Name", name);

            // the differences of every nested item
            var two = new Cart { Lines = { new CartLine { CartLineID = 1, Qty = 1 }, new CartLine { CartLineID = 2, Text = "a" } } };
            Assert.Equal(1, two.CompareWith(new Cart { Lines = { new CartLine { CartLineID = 1, Qty = 5 }, new CartLine { CartLineID = 2, Text = "b" } } }, out var both));
            Assert.Equal("Posten(Menge, Text)", both);

            // a list of plain values
            Assert.Equal(0, new Cart { Codes = { 1, 2 } }.CompareWith(new Cart { Codes = { 1, 2 } }));
            Assert.Equal(1, new Cart { Codes = { 1 } }.CompareWith(new Cart { Codes = { 1, 2 } }));
        }
    }
}
