/*
 * Drives a modal FormDialog from inside its own message loop. execute queues the test steps on
 * Application.Idle, opens the dialog with Execute and rethrows any failure once Execute has
 * returned; waitFor pumps messages until a condition holds. The test wires an InputTable into the
 * dialog's UpdateVar event so the dialog reads and writes the person through the table, and a
 * timer closes the error list the dialog opens when a write is refused.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using SELTARIX.Components.Args;
using SELTARIX.Components.Classes;
using SELTARIX.Components.Collections;
using SELTARIX.Components.Components;
using SELTARIX.Components.Forms;
using Xunit;
using static SELTARIX.Components.Classes.Types;
using TextBox = SELTARIX.Components.Components.TextBox;
using ComboBox = SELTARIX.Components.Components.ComboBox;

namespace Prideren.Tests.Components
{
    public class FormDialogTests
    {
        // Runs steps once the modal dialog is up; a failure aborts the dialog and is thrown after it.
        static object[] execute(FormDialog dialog, object data, Action steps)
        {
            // Captured inside the idle handler so the failure can be rethrown after the dialog has
            // closed.
            Exception failure = null;
            EventHandler idle = null;
            // The handler removes itself first, so the steps run once, on the first idle after the
            // dialog's loop has started.
            idle = (s, e) =>
            {
                Application.Idle -= idle;
                // On failure the save prompt is switched off and Abort closes the dialog, so
                // Execute returns and the test cannot hang on an open dialog.
                try { steps(); }
                catch (Exception x) { failure = x; dialog.SaveRequest = false; dialog.DialogResult = DialogResult.Abort; }
            };
            Application.Idle += idle;
            // Execute blocks until the dialog closes; it returns the data after OK, and the abort
            // case expects null.
            var result = dialog.Execute(CRUDMode.Update, new[] { data });
            // Rethrows with the original stack trace kept.
            if (failure != null) ExceptionDispatchInfo.Capture(failure).Throw();
            return result;
        }

        static bool waitFor(Func<bool> condition)
        {
            // Pumps messages for up to five seconds so events posted by input or timers get
            // handled; the final call gives the result when the time runs out.
            for (var end = DateTime.Now.AddSeconds(5); !condition() && DateTime.Now < end; ) Application.DoEvents();
            return condition();
        }

        [Fact]
        public void C2_FormDialog()
        {
            var person = new Person { Name = "Anna", Active = true, Kind = Kind.Business, OwnerId = 7, Birthday = new DateTime(1990, 5, 17), Age = 34 };
            using (var dialog = new FormDialog { Text = "Person" })
            using (var closer = new Timer { Interval = 100 })
            {
                var table = new InputTable { Dock = DockStyle.Fill };
                // Same fields as personTable, without the group and the nullable note.
                table.Inputs.Add(new InputField { Name = "Name", Text = "Name", InputType = InputType.TextBox }.Bind<Person, string>(p => p.Name, (p, v) => p.Name = v));
                table.Inputs.Add(new InputField { Name = "Active", Text = "Aktiv", InputType = InputType.CheckBox }.Bind<Person, bool>(p => p.Active, (p, v) => p.Active = v));
                table.Inputs.Add(new InputField { Name = "Kind", Text = "Art", InputType = InputType.ComboBox, DropDownStyle = ComboBoxStyle.DropDownList }.Bind<Person, Kind>(p => p.Kind, (p, v) => p.Kind = v));
                table.Inputs.Add(new InputField { Name = "Owner", Text = "Besitzer", InputType = InputType.DropDown, ButtonClicked = (s, c, f, e) => ((DropDownControl)c).Value = 9L }.Bind<Person, long?>(p => p.OwnerId, (p, v) => p.OwnerId = v));
                table.Inputs.Add(new InputField { Name = "Birthday", Text = "Geburtstag", InputType = InputType.DateTimePicker }.Bind<Person, DateTime>(p => p.Birthday, (p, v) => p.Birthday = v));
                table.Inputs.Add(new InputField { Name = "Age", Text = "Alter", InputType = InputType.TextBox }.Bind<Person, int>(p => p.Age, (p, v) => p.Age = v)
                    .Constraint(c => c.Add(new InputConstraint(v => (int)v >= 0, "Das Alter ist negativ."))));
                dialog.Controls.Add(table);
                // BringToFront places the table so its Fill docking takes the room left by the
                // dialog's other docked controls.
                table.BringToFront();
                table.Realize();
                // The dialog's UpdateVar hands the first data object to the table, so Execute's
                // read and write go through the bound fields.
                dialog.UpdateVar += (object s, UpdateDirection d, ref object[] data, UpdateVarArgs a) => table.UpdateVar(d, data[0], a);
                Control control(string name) => (Control)table[table.Inputs.First(m => m.Name == name)];

                // The error list of a refused write is read and closed.
                string[] errors = null;
                // The error form is shown while PerformClick runs, so this timer, ticking every
                // 100 ms, closes any visible one with OK and keeps its messages for the assertion.
                closer.Tick += (s, e) => Application.OpenForms.OfType<FormUpdateVarErrors>().Where(f => f.Visible).ToList().ForEach(f => { errors = f.Errors.Cast<string>().ToArray(); f.DialogResult = DialogResult.OK; });
                closer.Start();

                var result = execute(dialog, person, () =>
                {
                    Assert.Equal(new object[] { "Anna", true, Kind.Business, "7", new DateTime(1990, 5, 17), "34" }, new object[] { control("Name").Text,
                        ((CheckBox)control("Active")).Checked, ((ComboBox)control("Kind")).SelectedItem, control("Owner").Text, ((DateTimePicker)control("Birthday")).Value, control("Age").Text });
                    // Reading the data does not count as a change.
                    Assert.False(dialog.Modified);

                    control("Name").Text = "Berta";
                    Assert.True(dialog.Modified);
                    // A change marks the caption with a trailing asterisk.
                    Assert.Equal("Person*", dialog.Text);
                    ((CheckBox)control("Active")).Checked = false;
                    ((ComboBox)control("Kind")).SelectedItem = Kind.Private;
                    ((DateTimePicker)control("Birthday")).Value = new DateTime(2000, 1, 2);

                    // Ctrl+F in the table shows the filter box; it narrows the rows.
                    control("Name").Focus();
                    // The key press goes through xdotool to the dialog's window handle, so the
                    // table's own key handling sees a real Ctrl+F.
                    Process.Start(new ProcessStartInfo("xdotool", "windowfocus " + dialog.Handle + " key ctrl+f") { UseShellExecute = false }).WaitForExit();
                    Assert.True(waitFor(() => table.Filter && table.FilterTextBox.Focused), "Ctrl+F");
                    table.FilterTextBox.Text = "geburt";
                    Assert.False(((InputTableRow)control("Name").Parent).VisibleInt);
                    Assert.True(((InputTableRow)control("Birthday").Parent).VisibleInt);
                    table.Filter = false;

                    // A shortcut item focuses its field.
                    dialog.GetShortcutItems("alt").Single().PerformClick();
                    // The alt shortcuts hold exactly one item here, which moves focus to Age;
                    // focus arrives through messages, hence the wait.
                    Assert.True(waitFor(() => control("Age").Focused), "shortcut");

                    // Browsing refocuses the drop-down later, so after the focus checks.
                    ((DropDownControl)control("Owner")).Browse();
                    // The constraint refuses a negative age: the errors are listed, the dialog stays.
                    control("Age").Text = "-1";
                    // OK starts a write; the refused constraint opens the error list, which the
                    // timer closes, and the dialog stays open with the person untouched.
                    dialog.ButtonOK.PerformClick();
                    Assert.Equal(new[] { "Das Alter ist negativ." }, errors);
                    Assert.True(dialog.Visible);
                    Assert.Equal(34, person.Age);

                    control("Age").Text = "40";
                    // With a valid age OK writes all fields and closes the dialog, which ends
                    // Execute.
                    dialog.ButtonOK.PerformClick();
                });
                // Execute returns the same object it was given, now written to.
                Assert.Same(person, result.Single());
                Assert.Equal(new object[] { "Berta", false, Kind.Private, (long?)9, new DateTime(2000, 1, 2), 40 },
                    new object[] { person.Name, person.Active, person.Kind, person.OwnerId, person.Birthday, person.Age });

                // Abort returns nothing and writes nothing; a new Execute starts unmodified.
                Assert.Null(execute(dialog, person, () =>
                {
                    // A second Execute reads again, which resets Modified and the caption.
                    Assert.False(dialog.Modified);
                    Assert.Equal("Person", dialog.Text);
                    control("Name").Text = "Carla";
                    // As in execute's failure path, the save request is switched off before Abort,
                    // so the changed name is dropped.
                    dialog.SaveRequest = false;
                    dialog.ButtonAbort.PerformClick();
                }));
                Assert.Equal("Berta", person.Name);
            }
        }
    }
}
