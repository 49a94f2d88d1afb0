/*
 * Exercises the input controls and InputTable with a Person record: fields bound to properties
 * read values into controls, write them back with conversion and constraints, clear them, and
 * filter rows by label text. Person and Kind are declared here and are also used by the CRUDTable
 * and control tests. personTable builds a realized table with fields for all seven Person
 * properties in a shown form, and control<T> finds the control made for a named field. Other facts
 * call UpdateVar on single controls with getter and setter delegates, and check how GlyphImageList
 * reuses images by glyph, colour and brush.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SELTARIX.Components.Args;
using SELTARIX.Components.Classes;
using SELTARIX.Components.Classes.FontAwesome;
using SELTARIX.Components.Collections;
using SELTARIX.Components.Components;
using Xunit;
using static SELTARIX.Components.Classes.Types;
using TextBox = SELTARIX.Components.Components.TextBox;
using ComboBox = SELTARIX.Components.Components.ComboBox;
using RadioButton = SELTARIX.Components.Components.RadioButton;

namespace Prideren.Tests.Components
{
    public enum Kind { Private, Business }

    public class Person
    {
        public string Name { get; set; }
        public bool Active { get; set; }
        public Kind Kind { get; set; }
        /// <summary>
        /// Nullable so a drop-down field can write null when it is cleared.
        /// </summary>
        public long? OwnerId { get; set; }
        public DateTime Birthday { get; set; }
        public int Age { get; set; }
        public string Note { get; set; }
    }

    public class ComponentsTests
    {
        // A form as a caller builds it: fields bound to Person, one group, a constraint, a
        // nullable field and a drop-down whose button picks a value.
        static InputTable personTable(Form form)
        {
            var table = new InputTable { Dock = DockStyle.Fill };
            var details = table.Groups.Add("details", "Details", null);
            table.Inputs.Add(new InputField { Name = "Name", Text = "Name", InputType = InputType.TextBox }.Bind<Person, string>(p => p.Name, (p, v) => p.Name = v));
            table.Inputs.Add(new InputField { Name = "Active", Text = "Aktiv", InputType = InputType.CheckBox }.Bind<Person, bool>(p => p.Active, (p, v) => p.Active = v));
            table.Inputs.Add(new InputField { Name = "Kind", Text = "Art", InputType = InputType.ComboBox, DropDownStyle = ComboBoxStyle.DropDownList }.Bind<Person, Kind>(p => p.Kind, (p, v) => p.Kind = v));
            // Clicking the drop-down's button sets its value to 9, which Browse triggers below and
            // the later Write stores in OwnerId.
            table.Inputs.Add(new InputField { Name = "Owner", Text = "Besitzer", InputType = InputType.DropDown, ButtonClicked = (s, c, f, e) => ((DropDownControl)c).Value = 9L }.Bind<Person, long?>(p => p.OwnerId, (p, v) => p.OwnerId = v));
            table.Inputs.Add(new InputField { Name = "Birthday", Text = "Geburtstag", InputType = InputType.DateTimePicker, Group = details }.Bind<Person, DateTime>(p => p.Birthday, (p, v) => p.Birthday = v));
            table.Inputs.Add(new InputField { Name = "Age", Text = "Alter", InputType = InputType.TextBox, Group = details }.Bind<Person, int>(p => p.Age, (p, v) => p.Age = v)
                .Constraint(c => c.Add(new InputConstraint(v => (int)v >= 0, "Das Alter ist negativ."))));
            // A nullable field starts disabled while its value is null and is enabled through its
            // row's selector.
            table.Inputs.Add(new InputField { Name = "Note", Text = "Notiz", InputType = InputType.TextBox, Nullable = true }.Bind<Person, string>(p => p.Note, (p, v) => p.Note = v));
            form.Controls.Add(table);
            // Realize runs after all inputs are added and before Show; DoEvents then lets the
            // shown form finish its pending messages.
            table.Realize();
            form.Show();
            Application.DoEvents();
            return table;
        }

        static T control<T>(InputTable table, string name) where T : Control
        {
            // Throws when no field has the name, or when the control is not of type T.
            return (T)table[table.Inputs.First(m => m.Name == name)];
        }

        [Fact]
        public void C1_InputTable()
        {
            using (var form = new Form { Size = new Size(500, 500) })
            {
                var table = personTable(form);
                var person = new Person { Name = "Anna", Active = true, Kind = Kind.Business, OwnerId = 7, Birthday = new DateTime(1990, 5, 17), Age = 34 };
                Assert.True(table.UpdateVar(UpdateDirection.Read, person, new UpdateVarArgs()));
                Assert.Equal("Anna", control<TextBox>(table, "Name").Text);
                Assert.True(control<CheckBox>(table, "Active").Checked);
                Assert.Equal(Kind.Business, control<ComboBox>(table, "Kind").SelectedItem);
                // With no display formatter the owner id shows as its plain number.
                Assert.Equal("7", control<DropDownControl>(table, "Owner").Text);
                Assert.Equal(new DateTime(1990, 5, 17), control<DateTimePicker>(table, "Birthday").Value);
                Assert.Equal("34", control<TextBox>(table, "Age").Text);
                var note = control<TextBox>(table, "Note");
                // Note is null on the record, so its field stays disabled after the read.
                Assert.False(note.Enabled);

                control<TextBox>(table, "Name").Text = "Berta";
                control<CheckBox>(table, "Active").Checked = false;
                control<ComboBox>(table, "Kind").SelectedItem = Kind.Private;
                control<DropDownControl>(table, "Owner").Browse();
                control<DateTimePicker>(table, "Birthday").Value = new DateTime(2000, 1, 2);
                control<TextBox>(table, "Age").Text = "40";
                ((InputTableControlRow)note.Parent).NullableSelector.PerformClick();
                Assert.True(note.Enabled);
                note.Text = "hallo";
                // Writes all fields back: "40" converts to 40, and the owner comes from Browse as
                // 9.
                Assert.True(table.UpdateVar(UpdateDirection.Write, person, new UpdateVarArgs()));
                Assert.Equal(new object[] { "Berta", false, Kind.Private, (long?)9, new DateTime(2000, 1, 2), 40, "hallo" },
                    new object[] { person.Name, person.Active, person.Kind, person.OwnerId, person.Birthday, person.Age, person.Note });

                // The constraint refuses a negative age: reported on its control, not written.
                var age = control<TextBox>(table, "Age");
                age.Text = "-1";
                var args = new UpdateVarArgs();
                Assert.False(table.UpdateVar(UpdateDirection.Write, person, args));
                // A refused write leaves the property unchanged, here still 40.
                Assert.Equal(40, person.Age);
                Assert.Equal(age, args.Errors.Single().Control);
                // The error is shown both in the args, tied to the control, and on the control's
                // row.
                Assert.True(((InputTableRow)age.Parent).Error);

                // The filter box narrows the rows to the matching fields, also inside a group.
                var nameRow = (InputTableRow)control<TextBox>(table, "Name").Parent;
                var birthdayRow = (InputTableRow)control<DateTimePicker>(table, "Birthday").Parent;
                table.Filter = true;
                // "geburt" matches the label "Geburtstag" regardless of case, so the Name row
                // hides while the Birthday row and its group row stay visible.
                table.FilterTextBox.Text = "geburt";
                Assert.False(nameRow.VisibleInt);
                Assert.True(birthdayRow.VisibleInt && ((InputTableRow)birthdayRow.Parent).VisibleInt);
                // The group row is taller than the bottom of the visible Birthday row inside it,
                // so that row is not cut off.
                Assert.True(birthdayRow.Parent.Height > birthdayRow.Bottom);
                table.Filter = false;
                Assert.True(nameRow.VisibleInt);
            }
        }

        [Fact]
        public void InputTable_write_reports_values_that_do_not_convert_and_clear_empties()
        {
            using (var form = new Form())
            {
                var table = personTable(form);
                var person = new Person { Name = "Anna", Birthday = DateTime.Today, Age = 3, Note = "n" };
                table.UpdateVar(UpdateDirection.Read, person, new UpdateVarArgs());
                // "drei" does not convert to int, so the write fails with an error naming the
                // field's label "Alter".
                control<TextBox>(table, "Age").Text = "drei";
                var args = new UpdateVarArgs();
                Assert.False(table.UpdateVar(UpdateDirection.Write, person, args));
                Assert.Contains("Alter", args.Errors.Single().Text);
                Assert.Equal(3, person.Age);

                // Clear with null data empties the fields; the nullable Note goes back to disabled
                // and counts as empty.
                table.UpdateVar(UpdateDirection.Clear, null, new UpdateVarArgs());
                Assert.Equal("", control<TextBox>(table, "Name").Text);
                Assert.False(control<TextBox>(table, "Note").Enabled);
                Assert.True(table.IsEmpty(table[table.Inputs.First(m => m.Name == "Note")]));
            }
        }

        [Fact]
        public void C6_Input_controls()
        {
            using (var form = new Form())
            {
                // TextBox with a selector: a null value ticks it, typing clears it.
                var selector = new MultiNullableSelect();
                // Only fields listed in FieldNames are tracked, so "Other" reads false below.
                selector.FieldNames.Add("Text");
                var textBox = new TextBox { NullableSelector = selector };
                int modified = 0;
                textBox.Modified += (s, a) => modified++;
                string text = "x";
                // Reading null ticks the selector; the write that follows then writes null over
                // "x".
                textBox.UpdateVar(UpdateDirection.Read, () => null, null, null);
                textBox.UpdateVar(UpdateDirection.Write, null, v => text = v, null);
                Assert.True(selector["Text"] && !selector["Other"]);
                Assert.Null(text);
                // Typing unticks the selector and raises Modified, so the next write gives "abc".
                textBox.Text = "abc";
                textBox.UpdateVar(UpdateDirection.Write, null, v => text = v, null);
                Assert.Equal("abc", text);
                Assert.False(selector.IsNull);
                Assert.True(modified > 0);

                var combo = new ComboBox();
                var radio = new RadioButton();
                var dropDown = new DropDownControl();
                var markup = new MarkupDropDownControl();
                form.Controls.AddRange(new Control[] { combo, radio, dropDown, markup });
                form.Show();
                Kind? kind = null;
                bool? check = null;
                long? id = null, markupId = null;
                // A combo for an enum is filled with its values, here the two Kind members.
                combo.UpdateVar<Kind>(UpdateDirection.Read, () => (Kind?)Kind.Business, (Kind? v) => kind = v, null);
                radio.UpdateVar(UpdateDirection.Read, () => (bool?)true, v => check = v, null);
                // The formatter only shapes the text shown, "Nr. 5"; a write gives back the raw id
                // 5.
                dropDown.UpdateVar(UpdateDirection.Read, () => 5L, v => id = v, n => "Nr. " + n, null);
                markup.UpdateVar(UpdateDirection.Read, () => 6L, v => markupId = v, n => "**" + n + "**", null);
                Assert.Equal(2, combo.Items.Count);
                Assert.True(radio.Checked);
                Assert.Equal("Nr. 5", dropDown.Text);
                Assert.Equal("**6**", markup.Text);
                // Each write returns the value selected by the read, not the getter's null, giving
                // Business, true, 5 and 6.
                combo.UpdateVar<Kind>(UpdateDirection.Write, () => null, (Kind? v) => kind = v, null);
                radio.UpdateVar(UpdateDirection.Write, () => null, v => check = v, null);
                dropDown.UpdateVar(UpdateDirection.Write, null, v => id = v, null, null);
                markup.UpdateVar(UpdateDirection.Write, null, v => markupId = v, null, null);
                Assert.Equal(new object[] { Kind.Business, true, 5L, 6L }, new object[] { kind, check, id, markupId });

                // A text that no item holds falls back to the first item; a cleared drop-down writes null.
                var names = new ComboBox();
                names.Items.AddRange(new object[] { "A", "B" });
                form.Controls.Add(names);
                string name = null;
                names.UpdateVar(UpdateDirection.Read, () => "B", v => name = v, null);
                // "X" is not among the items, so the read falls back to the first item and the
                // write gives "A".
                names.UpdateVar(UpdateDirection.Read, () => "X", v => name = v, null);
                names.UpdateVar(UpdateDirection.Write, () => null, v => name = v, null);
                Assert.Equal("A", name);
                // After Clear, both drop-downs write null.
                dropDown.UpdateVar(UpdateDirection.Clear, null, null, null, null);
                dropDown.UpdateVar(UpdateDirection.Write, null, v => id = v, null, null);
                markup.UpdateVar(UpdateDirection.Clear, null, null, null, null);
                markup.UpdateVar(UpdateDirection.Write, null, v => markupId = v, null, null);
                Assert.Equal(new long?[] { null, null }, new[] { id, markupId });
            }
        }

        [Fact]
        public void C11_Glyph_images()
        {
            var pencil = (Bitmap)fa.GetImage("pencil", 16, FontStyle.Regular, Color.Black);
            // Scans every pixel, index i giving x = i % width and y = i / width, and is true when
            // any pixel has nonzero alpha.
            bool drawn(Bitmap b) => Enumerable.Range(0, b.Width * b.Height).Any(i => b.GetPixel(i % b.Width, i / b.Width).A > 0);
            Assert.True(drawn(pencil));
            // An unknown glyph name gives a fully transparent image rather than throwing.
            Assert.False(drawn((Bitmap)fa.GetImage("no_such_glyph", 16, FontStyle.Regular, Color.Black)));
            // Hyphen and underscore forms of a name give the same glyph.
            Assert.Equal(fa.GetChar("window-close"), fa.GetChar("window_close"));

            var list = new GlyphImageList(16);
            int first = list.GetGlyph("pencil", Color.Red);
            // Asking again with the same name and colour returns the same index, so images are
            // reused.
            Assert.Equal(first, list.GetGlyph("pencil", Color.Red));
            Assert.NotEqual(first, list.GetGlyph("times", Color.Red));
            Assert.True(drawn((Bitmap)list.GetImage("times", Color.Red)));
            // Another brush is another image; a solid brush of the same colour is the same one.
            int red = list.GetGlyph("pencil", Brushes.Red, "A", Brushes.Black);
            Assert.NotEqual(red, list.GetGlyph("pencil", Brushes.Blue, "A", Brushes.Black));
            Assert.NotEqual(red, list.GetGlyph("pencil", Brushes.Red, "A", Brushes.Blue));
            // A new SolidBrush of the same colour gives the same index as Brushes.Red.
            Assert.Equal(red, list.GetGlyph("pencil", new SolidBrush(Color.Red), "A", Brushes.Black));
        }
    }
}
