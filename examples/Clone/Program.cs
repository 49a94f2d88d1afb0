/*
 * Demonstrates the TELSALIA.Clone attributes on an order with two lines. Main first prints the
 * order and then a deep clone of it. Next it copies the order into DTO classes with CopyHelper,
 * edits the DTO, copies it back into the same order object and prints the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TELSALIA.Clone.Attributes;
using TELSALIA.Clone.Classes;

namespace CloneExample
{
    [Cloneable]
    public class Order : Cloneable
    {
        [Clone(CloneBehaviour.PrimaryKey)] public long OrderID { get; set; }
        [Clone(CloneBehaviour.Copy)] public string Name { get; set; }
        [Clone(CloneBehaviour.Copy)] public long? ClonedFromID { get; set; }
        [Clone(CloneBehaviour.Clone)] public List<Line> Lines { get; set; } = new List<Line>();
    }

    [Cloneable]
    public class Line : Cloneable
    {
        [Clone(CloneBehaviour.PrimaryKey)] public long LineID { get; set; }
        [Clone(CloneBehaviour.Copy)] public string Text { get; set; }
    }

    /// <summary>
    /// LineDto and OrderDto repeat the property names of Line and Order, but have no attributes and
    /// no ClonedFromID.
    /// </summary>
    public class LineDto
    {
        public long LineID { get; set; }
        public string Text { get; set; }
    }

    public class OrderDto
    {
        public long OrderID { get; set; }
        public string Name { get; set; }
        public List<LineDto> Lines { get; set; }
    }

    class Program
    {
        static void Print(string title, Order o)
        {
            // ClonedFromID is null on the original order, and a null format argument prints as
            // empty text.
            Console.WriteLine("{0}: #{1} {2} (cloned from {3}) [{4}]", title, o.OrderID, o.Name, o.ClonedFromID,
                string.Join(", ", o.Lines.Select(m => m.LineID + " " + m.Text)));
        }

        static void Main()
        {
            // The collection initializer Lines = { ... } adds to the list created by the property
            // initializer; it does not replace that list.
            var order = new Order { OrderID = 5, Name = "Schilder", Lines = { new Line { LineID = 1, Text = "Rose" }, new Line { LineID = 2, Text = "Tulpe" } } };
            Print("order", order);

            // Deep clone: new lines, no keys, the copy remembers where it came from.
            var copy = (Order)order.Clone(new CloneOptions());
            Print("clone", copy);

            // Copy to another shape, edit it, write it back: lines are merged by ID (a new line
            // gets no key: PrimaryKey properties are not written back).
            var dto = (OrderDto)new CopyHelper(order, new OrderDto()).FromSource();
            dto.Name = "Schilder 2";
            // RemoveAt(1) drops the Tulpe line (ID 2), and the added Nelke line carries ID 3,
            // which the order does not have yet.
            dto.Lines.RemoveAt(1);
            dto.Lines.Add(new LineDto { LineID = 3, Text = "Nelke" });
            // The same order object is passed again, so it is the one changed and printed
            // afterwards.
            new CopyHelper(order, dto).ToSource();
            Print("written back", order);
        }
    }
}
