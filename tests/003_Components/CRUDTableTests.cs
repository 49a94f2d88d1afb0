/*
 * Drives a CRUDTable in a shown form through two xUnit facts, with a plain list of Person records
 * as the data the table's handlers read and change. Calls such as Create, Edit or a toolbar click
 * block while the table's modal window is open. onModal answers that window from Application.Idle
 * with scripted steps. A failing step is parked in the static failure field and rethrown by check
 * once the blocking call returns. Helpers walk the control tree to find data rows, their cells and
 * context menus. Each fact resets failure first and collects ExceptionHandler reports in a list to
 * assert on.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using SELTARIX.Components.Args;
using SELTARIX.Components.Classes;
using SELTARIX.Components.Components;
using SELTARIX.Components.Forms;
using Xunit;
using static SELTARIX.Components.Classes.Types;
using ComboBox = System.Windows.Forms.ComboBox;

namespace Prideren.Tests.Components
{
    public class CRUDTableTests
    {
        /// <summary>
        /// Holds the exception of the last failed modal step; it is static because the idle handler
        /// runs after onModal has returned, and each fact sets it to null before its first step.
        /// </summary>
        static Exception failure;

        // Runs steps on the next modal window that matches, once it is up; a failure closes it
        // and is thrown by check().
        static void onModal(Func<Form, bool> match, Action<Form> steps)
        {
            // Declared before it is assigned so the lambda can refer to itself when it
            // unsubscribes.
            EventHandler idle = null;
            idle = (s, e) =>
            {
                // Idle is raised many times, so the handler just returns until a visible form
                // passes match, which happens once the blocking call's modal loop has shown its
                // window.
                var form = Application.OpenForms.Cast<Form>().FirstOrDefault(m => m.Visible && match(m));
                if (form == null) return;
                // Unsubscribes before running the steps, so the handler does not run again when
                // the steps pump messages or open another modal window; this is what lets a step
                // register a nested onModal, as the export step does.
                Application.Idle -= idle;
                // On failure, setting DialogResult to Abort ends the modal loop, so the blocking
                // call returns instead of hanging, and check then throws.
                try { steps(form); }
                catch (Exception x) { failure = x; form.DialogResult = DialogResult.Abort; }
            };
            // Must be registered before the call that opens the window, because that call does not
            // return until the window closes.
            Application.Idle += idle;
        }

        static void check()
        {
            // Wraps the step's exception as the inner exception, so its own stack trace is kept.
            if (failure != null) throw new Exception("modal step failed", failure);
        }

        /// <summary>
        /// Lists c itself and then every descendant, depth first.
        /// </summary>
        internal static IEnumerable<Control> all(Control c) => new[] { c }.Concat(c.Controls.Cast<Control>().SelectMany(all));

        /// <summary>
        /// Leaves out the header row and rows with a null Tag, and sorts by Top so the result
        /// follows the on-screen order rather than the order of the Controls collections.
        /// </summary>
        internal static List<CRUDTableRow> rows(CRUDTable table) => all(table).OfType<CRUDTableRow>().Where(r => !r.Header && r.Tag != null).OrderBy(r => r.Top).ToList();

        /// <summary>
        /// The first subitem of a ListViewItem carries the item's Text, so with the ListItem
        /// handler below a row gives for example {"Person 3", "23"}.
        /// </summary>
        static string[] cells(CRUDTableRow row) => row.Item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(m => m.Text).ToArray();

        internal static string[] names(CRUDTable table) => rows(table).Select(r => r.Item.Text).ToArray();

        /// <summary>
        /// Single throws when no row or more than one row has that name, so each name asserted on
        /// must be unique on the current page.
        /// </summary>
        internal static CRUDTableRow row(CRUDTable table, string name) => rows(table).Single(r => r.Item.Text == name);

        // The caller's edit form: a FormDialog holding an InputTable bound to Person. A create
        // starts from the copy it is given, or from a new Person.
        static FormDialog personDialog()
        {
            var dialog = new FormDialog { Text = "Person" };
            var table = new InputTable { Dock = DockStyle.Fill };
            table.Inputs.Add(new InputField { Name = "Name", Text = "Name", InputType = InputType.TextBox }.Bind<Person, string>(p => p.Name, (p, v) => p.Name = v));
            table.Inputs.Add(new InputField { Name = "Age", Text = "Alter", InputType = InputType.TextBox }.Bind<Person, int>(p => p.Age, (p, v) => p.Age = v));
            dialog.Controls.Add(table);
            // BringToFront gives the Fill-docked table the front z-order, so it is docked last and
            // takes only the space the dialog's other docked controls leave.
            table.BringToFront();
            // Realize is called after both inputs are added, the same order personTable uses.
            table.Realize();
            dialog.UpdateVar += (object s, UpdateDirection d, ref object[] data, UpdateVarArgs a) =>
            {
                // On a create the table passes no record, so a new Person is put in place; data is
                // passed by ref, so the table receives that object and later hands it to
                // CreateData.
                if (data[0] == null) data = new object[] { new Person() };
                // Clear is turned into Read, so the dialog shows the record it was given, such as
                // a copy made by CopyData, instead of emptying the fields.
                table.UpdateVar(d == UpdateDirection.Clear ? UpdateDirection.Read : d, data[0], a);
            };
            return dialog;
        }

        static Control input(Form form, string name)
        {
            var table = all(form).OfType<InputTable>().Single();
            // The InputTable indexer maps an InputField to the control it built for that field.
            return (Control)table[table.Inputs.First(m => m.Name == name)];
        }

        // Types into the open dialog's inputs and confirms it.
        static void fill(Form form, string name, string age)
        {
            input(form, "Name").Text = name;
            // Age is typed as text and converted to int by the field's binding when the dialog
            // writes the record.
            input(form, "Age").Text = age;
            ((FormDialog)form).ButtonOK.PerformClick();
        }

        internal static void menu(CRUDTable table, string name, string entry)
        {
            var r = row(table, name);
            // The selection is set first because the menu entries act on the selected records.
            table.SelectedDatas = new[] { r.Tag };
            // The strip is shown as a right click would show it; it is closed again before the
            // click, so no open menu is left while the entry's modal window runs.
            r.ContextMenuStrip.Show(r, new Point(5, 5));
            var item = r.ContextMenuStrip.Items.Cast<ToolStripItem>().Single(m => m.Text == entry);
            r.ContextMenuStrip.Close();
            item.PerformClick();
        }

        /// <summary>
        /// The message box form is matched by its type name, since its type is not referenced here.
        /// </summary>
        internal static bool isMessageBox(Form f) => f.GetType().Name == "MessageBoxForm";

        [Fact]
        public void C3_CRUDTable()
        {
            failure = null;
            // Builds 25 people, Person 1 to 25, aged 21 to 45; with PageSize 10 that gives three
            // pages of 10, 10 and 5.
            var people = Enumerable.Range(1, 25).Select(i => new Person { Name = "Person " + i, Age = 20 + i }).ToList();
            var calls = new List<string>();
            var errors = new List<string>();
            // Sends reported errors to a list, which must stay empty up to the export check.
            ExceptionHandler.HandleErrorHandler = (s, e, fatal) => errors.Add(s);
            // Uses a unique temp file name so runs do not clash; the file is deleted at the end.
            var file = Path.Combine(Path.GetTempPath(), "crudtable-" + Guid.NewGuid() + ".csv");

            using (var form = new Form { Size = new Size(900, 700) })
            {
                var table = new CRUDTable { Dock = DockStyle.Fill, PageSize = 10, ShowSearch = true };
                table.Columns.Add("Name", 200);
                table.Columns.Add("Alter", 80);
                // Filters by substring and then pages; a null Search lists everyone, and "Person
                // 2" matches Person 2 and Person 20 to 25, which makes the seven names expected
                // below.
                table.PopulateList += (s, a) => a.Items = new PaginatedList<Person>(people.Where(p => a.Search == null || p.Name.Contains(a.Search)).ToList(), a.PageIndex, a.PageSize);
                // Clears the subitems first so that listing the same item again does not append a
                // second age column.
                table.ListItem += (s, item, data, e) => { item.SubItems.Clear(); item.Text = ((Person)data).Name; item.SubItems.Add(((Person)data).Age.ToString()); };
                table.CreateDialog += (s, data, mode, a) => a.Dialog = personDialog();
                table.CreateData += (s, data, a) => { people.Add((Person)data); a.Success = true; };
                // Only records the call; the dialog has already written into the same Person, so
                // the row shows the new values.
                table.UpdateData += (s, data, a) => { calls.Add("update " + ((Person)data[0]).Name); a.Success = true; };
                // The returned copy becomes the record of the create dialog, which shows it
                // through the Clear-to-Read mapping in personDialog.
                table.CopyData += (s, data, a) => new Person { Name = ((Person)data).Name + " Kopie", Age = ((Person)data).Age };
                table.ViewData += (s, data, a) => { calls.Add("view " + ((Person)data[0]).Name); a.Success = true; };
                table.DeleteData += (s, data, a) => { data.Cast<Person>().ToList().ForEach(p => people.Remove(p)); a.Success = true; };
                form.Controls.Add(table);
                form.Show();

                // Lists the first page with the columns ListItem gives, then pages and searches.
                table.Populate(0, null, false);
                Assert.Equal(Enumerable.Range(1, 10).Select(i => "Person " + i), names(table));
                Assert.Equal(new[] { "Person 3", "23" }, cells(row(table, "Person 3")));
                table.NextPage();
                Assert.Equal(Enumerable.Range(11, 10).Select(i => "Person " + i), names(table));
                // After one NextPage the index is 1, and TotalCount counts all 25 records, not
                // just those on the page.
                Assert.Equal(new[] { 1, 25 }, new[] { table.GetPaginatedList().PageIndex, table.GetPaginatedList().TotalCount });
                table.Populate(0, "Person 2", false);
                Assert.Equal(new[] { "Person 2" }.Concat(Enumerable.Range(20, 6).Select(i => "Person " + i)), names(table));
                // Returns to the unfiltered first page so the rows used below, Person 1 to 5, are
                // listed.
                table.Populate(0, null, false);

                // Creates through the dialog: the new record is saved, shown and selected.
                onModal(f => f is FormDialog, f => fill(f, "Neu", "40"));
                // Create blocks while the dialog is open and returns true once OK has saved the
                // record.
                Assert.True(table.Create());
                check();
                var created = people.Last();
                Assert.Equal(new[] { "Neu", "40" }, cells(row(table, "Neu")));
                // Same compares references: the selection is the very Person that CreateData
                // appended.
                Assert.Same(created, table.SelectedData);

                // Edits with the row's pencil button.
                onModal(f => f is FormDialog, f => fill(f, "Anna", "21"));
                ((ToolStrip)row(table, "Person 1").Controls[0]).Items["update"].PerformClick();
                check();
                Assert.Equal(new[] { "Anna", "21" }, cells(row(table, "Anna")));
                // Only the edit of Person 1, now named Anna, has reached UpdateData.
                Assert.Equal(new[] { "update Anna" }, calls);

                // Copies and views through the row's context menu.
                onModal(f => f is FormDialog, f => fill(f, input(f, "Name").Text, "22"));
                menu(table, "Person 2", "Kopieren");
                check();
                Assert.Equal(new[] { "Person 2 Kopie", "22" }, cells(row(table, "Person 2 Kopie")));
                // No modal window is registered here; ViewData only records the call.
                menu(table, "Person 3", "Ansehen");
                Assert.Equal("view Person 3", calls.Last());

                // Deletes with the row's cross button, after the question.
                onModal(isMessageBox, f => f.DialogResult = DialogResult.Yes);
                ((ToolStrip)row(table, "Person 4").Controls[0]).Items["delete"].PerformClick();
                check();
                Assert.DoesNotContain("Person 4", names(table));
                Assert.DoesNotContain(people, p => p.Name == "Person 4");

                // Exports the rows shown as tab separated text.
                onModal(f => f.GetType().Name == "DialogForm", f =>
                {
                    // The file name box is found as an editable combo box of exactly the WinForms
                    // type; the step then saves and registers a nested handler for the message box
                    // that follows.
                    all(f).OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = file;
                    all(f).OfType<Button>().First(b => b.Text == "Save").PerformClick();
                    onModal(isMessageBox, m => m.Close());
                });
                menu(table, "Person 5", "Exportieren");
                check();
                var lines = File.ReadAllLines(file);
                // The first line is the column titles joined by a tab.
                Assert.Equal("Name\tAlter", lines[0]);
                Assert.Contains("Anna\t21", lines);
                Assert.Contains("Neu\t40", lines);
                // The file holds the header plus one line per listed row.
                Assert.Equal(names(table).Length + 1, lines.Length);
                Assert.Empty(errors);

                // Loading all records stops at the handler's last page when fewer are left than
                // last shown.
                people.RemoveRange(0, 5);
                // Removing the first five people (Anna, Person 2, 3, 5 and 6) leaves 21 records,
                // Person 7 to 25, Neu and the copy; at 10 per page the last page holds just 1.
                Assert.Equal(people, table.GetPopulateItems<Person>());
            }
            // Resets the static error handler so later tests do not report into this list.
            ExceptionHandler.HandleErrorHandler = null;
            File.Delete(file);
        }

        // Rules the jobs rest on: the placeholder of an empty list, an aborted edit undoes, a
        // failing delete or one BeginMode cancels keeps the rows.
        [Fact]
        public void CRUDTable_rules()
        {
            failure = null;
            var people = new List<Person>();
            var calls = new List<string>();
            var errors = new List<string>();
            ExceptionHandler.HandleErrorHandler = (s, e, fatal) => errors.Add(s);

            using (var form = new Form { Size = new Size(900, 700) })
            {
                var table = new CRUDTable { Dock = DockStyle.Fill };
                table.Columns.Add("Name", 200);
                // Returns the whole list unpaged, as a copy.
                table.PopulateList += (s, a) => a.Items = people.ToList();
                table.ListItem += (s, item, data, e) => item.Text = ((Person)data).Name;
                table.CreateDialog += (s, data, mode, a) => a.Dialog = personDialog();
                table.UpdateData += (s, data, a) => { calls.Add("update"); a.Success = true; };
                table.UndoData += (s, data, a) => { calls.Add("undo " + ((Person)data[0]).Name); a.Success = true; };
                // Every delete that reaches this handler fails; the table reports the error text,
                // which the assertion below expects as "Fehler beim Löschen: gesperrt".
                table.DeleteData += (s, data, a) => { calls.Add("delete"); a.Error = "gesperrt"; };
                // Cancels deleting B before DeleteData runs, so only the delete of A is recorded.
                table.BeginMode += (s, mode, data, a) => a.Cancel = mode == CRUDMode.Delete && ((Person)data[0]).Name == "B";
                form.Controls.Add(table);
                form.Show();

                table.Populate(0, null, false);
                Assert.True(table.Empty);
                // An empty list shows one placeholder row, which rows leaves out.
                Assert.Equal("<Keine Einträge gefunden>", all(table).OfType<CRUDTableRow>().Single(r => r.Empty).Item.Text);
                var a1 = new Person { Name = "A" };
                var b = new Person { Name = "B" };
                table.Add(a1);
                table.Add(b);
                Assert.False(table.Empty);
                Assert.Equal(new[] { "A", "B" }, names(table));
                Assert.DoesNotContain(all(table).OfType<CRUDTableRow>(), r => r.Empty);

                onModal(f => f is FormDialog, f => ((FormDialog)f).ButtonAbort.PerformClick());
                table.Edit(new object[] { a1 });
                check();
                // Aborting the dialog calls UndoData for the record and never UpdateData.
                Assert.Equal(new[] { "undo A" }, calls);

                Assert.False(table.Delete(new object[] { b }, false));
                Assert.False(table.Delete(new object[] { a1 }, false));
                Assert.Equal(new[] { "undo A", "delete" }, calls);
                Assert.Equal(new[] { "Fehler beim Löschen: gesperrt" }, errors);
                Assert.Equal(new[] { "A", "B" }, names(table));

                // A refresh that ends after a populate has started leaves the populate's worker.
                var gates = new[] { new System.Threading.ManualResetEvent(false), new System.Threading.ManualResetEvent(false) };
                var waits = 0;
                // This handler runs after the first one; the first populate waits on gates[0], and
                // the second and every later one wait on gates[1] because Math.Min caps the count
                // at 2; Interlocked is used because the handlers run on worker threads.
                table.PopulateList += (s, a) => gates[Math.Min(System.Threading.Interlocked.Increment(ref waits), 2) - 1].WaitOne();
                Assert.True(table.SilentRepopulate());
                // Pumps messages until the first refresh's worker is blocked on its gate.
                for (var end = DateTime.Now.AddSeconds(5); waits < 1 && DateTime.Now < end;) Application.DoEvents();
                table.Populate(0, null, true);
                for (var end = DateTime.Now.AddSeconds(5); waits < 2 && DateTime.Now < end;) Application.DoEvents();
                gates[0].Set();
                // Releases the first refresh and gives it time to end while the populate's worker
                // is still blocked.
                System.Threading.Thread.Sleep(500);
                var again = table.SilentRepopulate();
                gates[1].Set();
                for (var end = DateTime.Now.AddSeconds(1); DateTime.Now < end;) Application.DoEvents();
                // The second refresh must not have started, because the populate's worker was
                // still running.
                Assert.False(again);

                // A refresh that fails, here on records without a primary key, lets the next one
                // start; Clear removes the rows.
                people.Add(a1);
                table.Populate(0, null, false);
                Assert.True(table.SilentRepopulate());
                // Gives the failing refresh time to end.
                for (var end = DateTime.Now.AddSeconds(1); DateTime.Now < end;) Application.DoEvents();
                // True shows the failed refresh did not leave the table marked as busy.
                Assert.True(table.SilentRepopulate());
                table.Clear();
                Assert.Empty(names(table));
            }
            ExceptionHandler.HandleErrorHandler = null;
        }
    }
}
