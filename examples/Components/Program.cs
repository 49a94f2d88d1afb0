// Example of the Components part: an edit form built by an InputTable from InputFields bound to
// an object. It reads the object into the inputs; OK writes them back (an age below 0 is
// refused) and prints the object. With the argument "auto" it edits and writes by itself.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SELTARIX.Components.Args;
using SELTARIX.Components.Classes;
using SELTARIX.Components.Collections;
using SELTARIX.Components.Components;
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
        var form = new Form { Text = "Person", Size = new Size(480, 360) };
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
        table.Filter = true;

        var ok = new Button { Text = "OK", Dock = DockStyle.Bottom };
        ok.Click += (s, e) =>
        {
            var result = new UpdateVarArgs();
            if (table.UpdateVar(UpdateDirection.Write, person, result))
                Console.WriteLine("written: " + person);
            else
                Console.WriteLine("refused: " + string.Join("; ", result.Errors.Select(m => m.Text)));
        };
        form.Controls.Add(table);
        form.Controls.Add(ok);
        table.Realize();
        table.UpdateVar(UpdateDirection.Read, person, new UpdateVarArgs());
        Console.WriteLine("read:    " + person);

        if (args.Contains("auto"))
        {
            form.Shown += (s, e) =>
            {
                ((Control)table[table.Inputs.First(m => m.Name == "Age")]).Text = "-3";
                ok.PerformClick();
                ((Control)table[table.Inputs.First(m => m.Name == "Age")]).Text = "35";
                ((Control)table[table.Inputs.First(m => m.Name == "Name")]).Text = "Berta";
                ((DropDownControl)table[table.Inputs.First(m => m.Name == "Owner")]).Browse();
                ok.PerformClick();
                table.FilterTextBox.Text = "alter";
                Console.WriteLine("filter 'alter' shows: " + string.Join(", ", table.Inputs.Where(m => ((Control)m.Control).Parent is InputTableRow r && r.VisibleInt).Select(m => m.Name)));
                form.Close();
            };
        }
        Application.Run(form);
    }
}
