// Example of the Components part: an edit dialog (FormDialog) around an InputTable built from
// InputFields bound to an object. It reads the object into the inputs; OK writes them back (an
// age below 0 is refused and listed), Abbruch leaves it; Ctrl+F filters the fields, a change
// marks the title with "*". Then a CRUDTable lists persons. With the argument "auto" it edits,
// writes, creates and deletes by itself.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SELTARIX.Components.Args;
using SELTARIX.Components.Classes;
using SELTARIX.Components.Collections;
using SELTARIX.Components.Components;
using SELTARIX.Components.Forms;
using static SELTARIX.Components.Classes.Types;

/// <summary>
/// These defaults are the values the edit dialog shows when it first reads the person.
/// </summary>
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
    /// <summary>
    /// WinForms needs a single-threaded apartment on its UI thread.
    /// </summary>
    [STAThread]
    static void Main(string[] args)
    {
        var person = new Person();
        var form = new FormDialog { Text = "Person", Size = new Size(480, 400) };
        var table = new InputTable { Dock = DockStyle.Fill };
        // The group returned here is given to the Birthday and Age fields; the other fields have
        // no Group.
        var details = table.Groups.Add("details", "Details", null, glyph: "user");
        // Bind takes a getter used when reading the object into the input and a setter used when
        // writing the input back, typed to the property.
        table.Inputs.Add(new InputField { Name = "Name", Text = "Name", InputType = InputType.TextBox, Width = 200 }.Bind<Person, string>(p => p.Name, (p, v) => p.Name = v));
        table.Inputs.Add(new InputField { Name = "Active", Text = "Aktiv", InputType = InputType.CheckBox }.Bind<Person, bool>(p => p.Active, (p, v) => p.Active = v));
        table.Inputs.Add(new InputField { Name = "Day", Text = "Tag", InputType = InputType.ComboBox, DropDownStyle = ComboBoxStyle.DropDownList }.Bind<Person, DayOfWeek>(p => p.Day, (p, v) => p.Day = v));
        // The button handler stores 9L, a boxed long, which matches the long? type the field is
        // bound to.
        table.Inputs.Add(new InputField { Name = "Owner", Text = "Besitzer", InputType = InputType.DropDown, Width = 200, Hint = "... wählt die Nummer 9",
            ButtonClicked = (s, c, f, e) => { ((DropDownControl)c).Value = 9L; c.Text = "9"; } }.Bind<Person, long?>(p => p.OwnerId, (p, v) => p.OwnerId = v));
        table.Inputs.Add(new InputField { Name = "Birthday", Text = "Geburtstag", InputType = InputType.DateTimePicker, Group = details }.Bind<Person, DateTime>(p => p.Birthday, (p, v) => p.Birthday = v));
        // The constraint's test casts the value to int, the type the field is bound to; an input
        // of -3 fails it with this message.
        table.Inputs.Add(new InputField { Name = "Age", Text = "Alter", InputType = InputType.TextBox, Group = details }.Bind<Person, int>(p => p.Age, (p, v) => p.Age = v)
            .Constraint(c => c.Add(new InputConstraint(v => (int)v >= 0, "Das Alter darf nicht negativ sein."))));

        form.Controls.Add(table);
        table.BringToFront();
        table.Realize();
        // The data array is the one given to Execute below, so data[0] is the person; the table
        // reads it or writes into it depending on the direction.
        form.UpdateVar += (object s, UpdateDirection d, ref object[] data, UpdateVarArgs a) => table.UpdateVar(d, data[0], a);
        Console.WriteLine("read:    " + person);

        if (args.Contains("auto"))
        {
            // The list of refused inputs is printed and closed.
            var closer = new Timer { Interval = 200 };
            // Only visible lists are handled; setting DialogResult closes a form that is shown
            // modally.
            closer.Tick += (s, e) => Application.OpenForms.OfType<FormUpdateVarErrors>().Where(f => f.Visible).ToList().ForEach(f => { Console.WriteLine("refused: " + string.Join("; ", f.Errors.Cast<string>())); f.DialogResult = DialogResult.OK; });
            form.Shown += (s, e) =>
            {
                closer.Start();
                ((Control)table[table.Inputs.First(m => m.Name == "Age")]).Text = "-3";
                // The first OK click is made with the age at -3.
                form.ButtonOK.PerformClick();
                ((Control)table[table.Inputs.First(m => m.Name == "Age")]).Text = "35";
                ((Control)table[table.Inputs.First(m => m.Name == "Name")]).Text = "Berta";
                ((DropDownControl)table[table.Inputs.First(m => m.Name == "Owner")]).Browse();
                Console.WriteLine("modified: " + form.Text);
                table.Filter = true;
                table.FilterTextBox.Text = "alter";
                // A field counts as shown only when its control sits in an InputTableRow whose
                // VisibleInt is true.
                Console.WriteLine("filter 'alter' shows: " + string.Join(", ", table.Inputs.Where(m => ((Control)m.Control).Parent is InputTableRow r && r.VisibleInt).Select(m => m.Name)));
                // The second OK click is made with the age at 35 and the name Berta.
                form.ButtonOK.PerformClick();
            };
        }
        // A non-null result from Execute is taken as OK, and then the person holds the written
        // values.
        Console.WriteLine(form.Execute(CRUDMode.Update, new object[] { person }) != null ? "written: " + person : "aborted");
        // The list follows whether the dialog was confirmed or aborted.
        showList(person, args.Contains("auto"));
    }

    // A CRUDTable of persons: search, pages, create/edit (a FormDialog for name and age), copy,
    // view and delete from each row's buttons and context menu, CSV export. With "auto" it
    // creates and deletes a row by itself and closes.
    static void showList(Person first, bool auto)
    {
        // The edited person comes first, so people[1] is Carl.
        var people = new List<Person> { first, new Person { Name = "Carl", Age = 51 }, new Person { Name = "Dora", Age = 27 } };
        var form = new Form { Text = "Personen", Size = new Size(640, 400) };
        var list = new CRUDTable { Dock = DockStyle.Fill, ShowSearch = true, PageSize = 10 };
        list.Columns.Add("Name", 200);
        list.Columns.Add("Alter", 80);
        // A null search lists everyone; otherwise the name must contain the text, and Contains is
        // case-sensitive, so "ar" keeps Carl but "carl" finds no one. The matches are then cut
        // into the requested page.
        list.PopulateList += (s, a) => a.Items = new PaginatedList<Person>(people.Where(p => a.Search == null || p.Name.Contains(a.Search)).ToList(), a.PageIndex, a.PageSize);
        // The sub-items are cleared first, so listing the same item again does not add a second
        // age column.
        list.ListItem += (s, item, data, e) => { item.SubItems.Clear(); item.Text = ((Person)data).Name; item.SubItems.Add(((Person)data).Age.ToString()); };
        // A new dialog is built for every request.
        list.CreateDialog += (s, data, mode, a) =>
        {
            var dialog = new FormDialog { Text = "Person", Size = new Size(400, 200) };
            var table = new InputTable { Dock = DockStyle.Fill };
            table.Inputs.Add(new InputField { Name = "Name", Text = "Name", InputType = InputType.TextBox, Width = 200 }.Bind<Person, string>(p => p.Name, (p, v) => p.Name = v));
            table.Inputs.Add(new InputField { Name = "Age", Text = "Alter", InputType = InputType.TextBox }.Bind<Person, int>(p => p.Age, (p, v) => p.Age = v));
            dialog.Controls.Add(table);
            table.BringToFront();
            table.Realize();
            // A new person (or the copy) is shown to start with.
            dialog.UpdateVar += (object o, UpdateDirection d, ref object[] rec, UpdateVarArgs u) =>
            {
                // When there is no record (for example, on create), a new Person is put in its
                // place; because rec is passed by ref, the caller sees the new array.
                if (rec[0] == null) rec = new object[] { new Person() };
                // Clear is handled like Read, so the inputs show the record's values instead of
                // being emptied.
                table.UpdateVar(d == UpdateDirection.Clear ? UpdateDirection.Read : d, rec[0], u);
            };
            a.Dialog = dialog;
        };
        // Success tells the table that the call worked.
        list.CreateData += (s, data, a) => { people.Add((Person)data); a.Success = true; };
        // Only success is reported here; no separate store is updated.
        list.UpdateData += (s, data, a) => a.Success = true;
        // The copy is a new Person whose name ends in " (Kopie)"; it is what the create dialog
        // shows first.
        list.CopyData += (s, data, a) => new Person { Name = ((Person)data).Name + " (Kopie)", Age = ((Person)data).Age };
        list.ViewData += (s, data, a) => MessageBox.Show(string.Join(Environment.NewLine, data));
        list.DeleteData += (s, data, a) => { foreach (Person p in data) people.Remove(p); a.Success = true; };
        form.Controls.Add(list);
        form.Shown += (s, e) =>
        {
            // Lists page 0 with no search text.
            list.Populate(0, null, false);
            if (!auto)
                return;
            // idle is declared before it is assigned so that the lambda can refer to itself when
            // it unsubscribes.
            EventHandler idle = null;
            idle = (o, i) =>
            {
                var dialog = Application.OpenForms.OfType<FormDialog>().FirstOrDefault();
                if (dialog == null) return;
                // The handler unsubscribes before filling in the dialog, so it runs only once.
                Application.Idle -= idle;
                var table = dialog.Controls.OfType<InputTable>().First();
                ((Control)table[table.Inputs.First(m => m.Name == "Name")]).Text = "Emil";
                ((Control)table[table.Inputs.First(m => m.Name == "Age")]).Text = "19";
                dialog.ButtonOK.PerformClick();
            };
            // The handler is subscribed before Create opens the dialog; Idle is raised from
            // whatever message loop is running, including the dialog's.
            Application.Idle += idle;
            list.Create();
            // people[1] is Carl, so Carl is deleted and the created Emil stays.
            list.Delete(new object[] { people[1] }, false);
            Console.WriteLine("list:    " + string.Join(" | ", list.Datas));
            // Closing the form inside Shown makes Application.Run return.
            form.Close();
        };
        Application.Run(form);
    }
}
