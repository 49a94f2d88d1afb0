// Example of the Components part: an edit dialog (FormDialog) around an InputTable built from
// InputFields bound to an object. It reads the object into the inputs; OK writes them back (an
// age below 0 is refused and listed), Abbruch leaves it; Ctrl+F filters the fields, a change
// marks the title with "*". With the argument "auto" it edits and writes by itself.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SELTARIX.Components.Args;
using SELTARIX.Components.Classes;
using SELTARIX.Components.Collections;
using SELTARIX.Components.Components;
using SELTARIX.Components.Forms;
using static SELTARIX.Components.Classes.Types;

class Person
{
    public string Name { get; set; } = "Anna";
    public bool Active { get; set; } = true;
    public DayOfWeek Day { get; set; } = DayOfWeek.Monday;
    public long? OwnerId { get; set; } = 7;
    public DateTime Birthday { get; set; } = new DateTime(1990, 5, 17);
    public int Age { get; set; } = 34;

    public override string ToString() => $"{Name}, active {Active}, {Day}, owner {OwnerId}, born {Birthday:d}, age {Age}";
}

static class Program
{
    [STAThread]
    static void Main(string[] args)
    {
        var person = new Person();
        var form = new FormDialog { Text = "Person", Size = new Size(480, 400) };
        var table = new InputTable { Dock = DockStyle.Fill };
        var details = table.Groups.Add("details", "Details", null, glyph: "user");
        table.Inputs.Add(new InputField { Name = "Name", Text = "Name", InputType = InputType.TextBox, Width = 200 }.Bind<Person, string>(p => p.Name, (p, v) => p.Name = v));
        table.Inputs.Add(new InputField { Name = "Active", Text = "Aktiv", InputType = InputType.CheckBox }.Bind<Person, bool>(p => p.Active, (p, v) => p.Active = v));
        table.Inputs.Add(new InputField { Name = "Day", Text = "Tag", InputType = InputType.ComboBox, DropDownStyle = ComboBoxStyle.DropDownList }.Bind<Person, DayOfWeek>(p => p.Day, (p, v) => p.Day = v));
        table.Inputs.Add(new InputField { Name = "Owner", Text = "Besitzer", InputType = InputType.DropDown, Width = 200, Hint = "... wählt die Nummer 9",
            ButtonClicked = (s, c, f, e) => { ((DropDownControl)c).Value = 9L; c.Text = "9"; } }.Bind<Person, long?>(p => p.OwnerId, (p, v) => p.OwnerId = v));
        table.Inputs.Add(new InputField { Name = "Birthday", Text = "Geburtstag", InputType = InputType.DateTimePicker, Group = details }.Bind<Person, DateTime>(p => p.Birthday, (p, v) => p.Birthday = v));
        table.Inputs.Add(new InputField { Name = "Age", Text = "Alter", InputType = InputType.TextBox, Group = details }.Bind<Person, int>(p => p.Age, (p, v) => p.Age = v)
            .Constraint(c => c.Add(new InputConstraint(v => (int)v >= 0, "Das Alter darf nicht negativ sein."))));

        form.Controls.Add(table);
        table.BringToFront();
        table.Realize();
        form.UpdateVar += (object s, UpdateDirection d, ref object[] data, UpdateVarArgs a) => table.UpdateVar(d, data[0], a);
        Console.WriteLine("read:    " + person);

        if (args.Contains("auto"))
        {
            // The list of refused inputs is printed and closed.
            var closer = new Timer { Interval = 200 };
            closer.Tick += (s, e) => Application.OpenForms.OfType<FormUpdateVarErrors>().ToList().ForEach(f => { Console.WriteLine("refused: " + string.Join("; ", f.Errors.Cast<string>())); f.Close(); });
            form.Shown += (s, e) =>
            {
                closer.Start();
                ((Control)table[table.Inputs.First(m => m.Name == "Age")]).Text = "-3";
                form.ButtonOK.PerformClick();
                ((Control)table[table.Inputs.First(m => m.Name == "Age")]).Text = "35";
                ((Control)table[table.Inputs.First(m => m.Name == "Name")]).Text = "Berta";
                ((DropDownControl)table[table.Inputs.First(m => m.Name == "Owner")]).Browse();
                Console.WriteLine("modified: " + form.Text);
                table.Filter = true;
                table.FilterTextBox.Text = "alter";
                Console.WriteLine("filter 'alter' shows: " + string.Join(", ", table.Inputs.Where(m => ((Control)m.Control).Parent is InputTableRow r && r.VisibleInt).Select(m => m.Name)));
                form.ButtonOK.PerformClick();
            };
        }
        Console.WriteLine(form.Execute(CRUDMode.Update, new object[] { person }) != null ? "written: " + person : "aborted");
    }
}
