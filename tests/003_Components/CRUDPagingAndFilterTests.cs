/*
 * Drives CRUDTable and CRUDListView with real mouse clicks and key presses sent by an external
 * xdotool process, then pumps messages until the expected rows appear. A modal window such as a
 * confirmation box, the save dialog or the name dialog is answered by a timer callback. That
 * callback is queued with onModal before the action that opens the window. Failures inside it are
 * parked in the static failure field and rethrown by check(). The second test also reaches private
 * members of CRUDListView through reflection to fire the breadcrumb menu, the context menu and the
 * checkbox-list combo directly. The helpers all, rows, names, row, menu and isMessageBox come from
 * CRUDTableTests.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using SELTARIX.Components.Args;
using SELTARIX.Components.Classes;
using SELTARIX.Components.Components;
using SELTARIX.Components.Extensions;
using Xunit;
using ComboBox = System.Windows.Forms.ComboBox;
using static Prideren.Tests.Components.CRUDTableTests;

namespace Prideren.Tests.Components
{
    public class CRUDPagingAndFilterTests
    {
        /// <summary>
        /// Both tests in this class share this field, so each one resets it to null first. Without
        /// that reset, a failure left by an earlier test would make check() throw.
        /// </summary>
        static Exception failure;

        // Runs steps on the next modal window that matches, once it is up; a failure closes it
        // and is thrown by check(). A timer, as it also ticks in a modal loop opened by a key.
        static void onModal(Func<Form, bool> match, Action<Form> steps)
        {
            // Polls every 50 ms for the window and keeps ticking until a matching one is visible.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // Takes the first visible open form the predicate accepts, in the order of
                // Application.OpenForms.
                var form = Application.OpenForms.Cast<Form>().FirstOrDefault(m => m.Visible && match(m));
                if (form == null) return;
                // The timer is disposed before steps run. Steps can block inside a nested modal
                // loop, for example Save opening a message box, and a later tick would otherwise
                // run the same steps again.
                timer.Dispose();
                try { steps(form); }
                catch (Exception x) { failure = x; form.DialogResult = DialogResult.Abort; }
            };
            // Must start before the call that opens the window, because that call does not return
            // until the window closes.
            timer.Start();
        }

        static void check()
        {
            // The original exception becomes the InnerException, so its message and stack remain
            // in the test output.
            if (failure != null) throw new Exception("modal step failed", failure);
        }

        static bool waitFor(Func<bool> condition)
        {
            // DoEvents lets queued input, timer ticks and background loads run on this thread
            // while waiting. The loop gives up after 10 seconds of wall-clock time.
            for (var end = DateTime.Now.AddSeconds(10); !condition() && DateTime.Now < end; ) Application.DoEvents();
            // Evaluated once more, so a timeout returns false and the surrounding Assert.True
            // fails with its diagnostic message.
            return condition();
        }

        // Real input (xdotool): a click (or double-click) at a point of a control, or a key.
        static void click(Control control, Point at, int repeat = 1)
        {
            // Client coordinates of the control are turned into the screen coordinates that
            // xdotool expects.
            var screen = control.PointToScreen(at);
            // WaitForExit ensures the event has been sent before the test continues. The control
            // only reacts once messages are pumped, which is why a waitFor follows each click.
            // Repeat 2 gives a double-click, and button 1 is the left button.
            Process.Start("xdotool", "mousemove " + screen.X + " " + screen.Y + " click --repeat " + repeat + " 1").WaitForExit();
        }

        // The window gets the X focus first: there is no window manager under Xvfb.
        static void key(Form window, string name)
        {
            // The native window handle serves as the xdotool window id for both focusing and the
            // key.
            Process.Start("xdotool", "windowfocus " + window.Handle + " key " + name).WaitForExit();
        }

        /// <summary>
        /// Items without a Tag are left out, so only data rows are counted and compared.
        /// </summary>
        static string[] shown(CRUDListView list) => list.Wrapped().Items.Cast<ListViewItem>().Where(m => m.Tag != null).Select(m => m.Text).ToArray();

        // Saves the export through the save dialog into file and closes the closing message.
        static void saveAs(string file)
        {
            // Like every onModal call, this must be queued before the export is started.
            onModal(f => f.GetType().Name == "DialogForm", f =>
            {
                // The exact ComboBox type in DropDown style is taken as the editable file-name
                // box, and the full path is typed into it.
                all(f).OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = file;
                all(f).OfType<Button>().First(b => b.Text == "Save").PerformClick();
                // Queued from inside the dialog step, so it is armed before Save runs and can
                // close the message box that follows the save.
                onModal(isMessageBox, m => m.Close());
            });
        }

        [Fact]
        public void CRUDTable_input_and_paging()
        {
            failure = null;
            // Age is 50 - i, so age falls as the number rises: Person 1 is 49 and Person 25 is 25.
            // Sorting by age therefore reverses the order.
            var people = Enumerable.Range(1, 25).Select(i => new Person { Name = "Person " + i, Age = 50 - i }).ToList();
            var calls = new List<string>();
            var errors = new List<string>();
            // Every reported error is collected here; the test ends by asserting that none
            // occurred.
            ExceptionHandler.HandleErrorHandler = (s, e, fatal) => errors.Add(s);
            var file = Path.Combine(Path.GetTempPath(), "crud-export-" + Guid.NewGuid() + ".csv");

            // A fixed position at 0,0 keeps the window at a known place on the screen, so the
            // computed click points land on it.
            using (var form = new Form { Size = new Size(900, 700), StartPosition = FormStartPosition.Manual, Location = new Point(0, 0) })
            {
                // With 25 records and PageSize 10, the pages hold Persons 1–10, 11–20 and 21–25.
                var table = new CRUDTable { Dock = DockStyle.Fill, PageSize = 10 };
                table.Columns.Add("Name", 200);
                table.Columns.Add("Alter", 80);
                // Sorts by age only when the requested sort column is "Alter"; otherwise the list
                // order is kept. PaginatedList then cuts out page PageIndex.
                table.PopulateList += (s, a) => a.Items = new PaginatedList<Person>((a.SortColumn?.Text == "Alter" ? people.OrderBy(p => p.Age) : people.AsEnumerable()).ToList(), a.PageIndex, a.PageSize);
                table.ListItem += (s, item, data, e) => { item.SubItems.Clear(); item.Text = ((Person)data).Name; item.SubItems.Add(((Person)data).Age.ToString()); };
                table.DataActivated += (s, data, a) => calls.Add("open " + ((Person)data[0]).Name);
                table.UpdateData += (s, data, a) => { calls.Add("save " + ((Person)data[0]).Name); a.Success = true; };
                table.DeleteData += (s, data, a) => { data.Cast<Person>().ToList().ForEach(p => people.Remove(p)); a.Success = true; };
                form.Controls.Add(table);
                form.Show();
                // DoEvents lets the layout finish, so the toolbar button bounds read next are
                // final.
                table.Populate(0, null, false);
                Application.DoEvents();

                // "Weiter>>" pages on to the last page, "<< Zurück" back.
                var bar = all(table).OfType<ToolStrip>().Single(t => t.Items.ContainsKey("ButtonNextPage"));
                // Item bounds are relative to the ToolStrip; the 5,5 offset lands inside the
                // button.
                Action<string> press = name => click(bar, bar.Items[name].Bounds.Location + new Size(5, 5));
                press("ButtonNextPage");
                Assert.True(waitFor(() => names(table).First() == "Person 11"));
                press("ButtonNextPage");
                // The third page starts at Person 21; the failure message lists what is actually
                // shown.
                Assert.True(waitFor(() => names(table).First() == "Person 21"), string.Join(",", names(table)));
                press("ButtonPrevPage");
                Assert.True(waitFor(() => names(table).First() == "Person 11"));

                // A double-click on a row opens it, Delete deletes the selected row.
                click(row(table, "Person 12"), new Point(20, 5), 2);
                // DataActivated records "open Person 12" when the double-click activates the row.
                Assert.True(waitFor(() => calls.Contains("open Person 12")), string.Join(",", calls));
                click(row(table, "Person 13"), new Point(20, 5));
                // A single click must leave exactly one selected row, and it must be Person 13.
                Assert.True(waitFor(() => rows(table).Single(r => r.Selected).Item.Text == "Person 13"));
                // Armed before the key, since the Delete confirmation is a modal box that blocks
                // until it is answered.
                onModal(isMessageBox, f => f.DialogResult = DialogResult.Yes);
                key(form, "Delete");
                Assert.True(waitFor(() => !names(table).Contains("Person 13")));
                check();
                // The DeleteData handler removed Person 13 from the source list too, leaving 24
                // records.
                Assert.DoesNotContain(people, p => p.Name == "Person 13");

                // A click on the header "Alter" sorts by age.
                var header = all(table).OfType<CRUDTableRow>().Single(r => r.Header);
                // x = 220 falls in the "Alter" header: the Name column covers 0–200 and Alter
                // covers 200–280.
                click(header, new Point(220, header.Height / 2));
                // The view stays on the second page. In ascending age order without Person 13, the
                // first ten are Persons 25 to 16, so this page shows Persons 15, 14, 12, 11, 10,
                // 9, 8, 7, 6 and 5.
                Assert.True(waitFor(() => names(table).SequenceEqual(people.OrderBy(p => p.Age).Skip(10).Take(10).Select(p => p.Name))), string.Join(",", names(table)));

                // Do: func may save at once.
                table.Do<Person>(form, new object[] { people[0] }, "Test", "star", d => { d.Save(people[0]); d.Do((p, progress) => true); });
                // Exactly one "save" entry means d.Save raised UpdateData once for Person 1. The
                // d.Do step added no entry of its own, and "open Person 12" remains from the
                // double-click.
                Assert.Equal("open Person 12,save Person 1", string.Join(",", calls));

                // "Alle exportieren" writes all 1,200 records.
                people.AddRange(Enumerable.Range(26, 1200 - people.Count).Select(i => new Person { Name = "Person " + i, Age = 50 - i }));
                // After the delete there are 24 records, so Range(26, 1176) adds Persons 26 to
                // 1201, 1200 in all. The reload shows the page where the menu call below finds
                // "Person 1".
                table.Populate(0, null, false);
                saveAs(file);
                // The menu helper selects the row, opens its context menu and clicks the entry;
                // the queued saveAs answers the dialog that follows.
                menu(table, "Person 1", "Alle exportieren");
                check();
                // 1201 lines are one header line plus all 1200 records, not just the visible page.
                Assert.Equal(1201, File.ReadAllLines(file).Length);
                Assert.Empty(errors);
            }
            // Reset after the form is disposed, so the global handler does not collect errors for
            // later tests.
            ExceptionHandler.HandleErrorHandler = null;
            File.Delete(file);
        }

        [Fact]
        public void CRUDListView_filters_and_rows()
        {
            // The private breadcrumb handler is fetched once and invoked twice: once for the
            // context check and once in the empty-list case.
            var populateMenu = typeof(CRUDListView).GetMethod("breadcrumbNavigation1_PopulateMenuStrip", BindingFlags.NonPublic | BindingFlags.Instance);
            failure = null;
            var people = Enumerable.Range(1, 1200).Select(i => new Person { Name = "P" + i }).ToList();
            var errors = new List<string>();
            ExceptionHandler.HandleErrorHandler = (s, e, fatal) => errors.Add(s);
            var file = Path.Combine(Path.GetTempPath(), "crud-export-" + Guid.NewGuid() + ".csv");

            using (var form = new Form { Size = new Size(600, 400), StartPosition = FormStartPosition.Manual, Location = new Point(0, 0) })
            {
                var list = new CRUDListView { Dock = DockStyle.Fill, PageSize = 10, AdvancedCheckboxes = true };
                list.Columns.Add("Name", 150);
                // With a ListCheckboxes filter, every person whose Name is among its Keys is
                // returned unpaged. Otherwise a page of PageSize is returned.
                list.PopulateList += (s, a) => a.Items = a.Filter is ListCheckboxes ? people.Where(p => ((ListCheckboxes)a.Filter).Keys.Contains(p.Name)).ToList()
                    : (IEnumerable<object>)new PaginatedList<Person>(people, a.PageIndex, a.PageSize);
                // Setting a.Key to the name makes row keys match what the ListCheckboxes filter
                // compares against in PopulateList.
                list.ListItem += (s, item, data, a) => { item.Text = ((Person)data).Name; a.Key = item.Text; };
                form.Controls.Add(list);
                form.Show();
                list.Populate();
                // Populate() without arguments fills the list only while messages are pumped, so
                // the test waits for the ten rows.
                Assert.True(waitFor(() => shown(list).Length == 10));

                // Rows ticked in the list are what "<Auswahl>" shows.
                list.Wrapped().Items[1].Checked = true;
                // Indices 1 and 4 of the first page P1..P10 are P2 and P5, which the filter must
                // then show.
                list.Wrapped().Items[4].Checked = true;
                var filters = all(list).OfType<ToolStrip>().Single(t => t.Items.Cast<ToolStripItem>().Any(m => m.Text == "<Auswahl>"));
                Func<string, ToolStripItem> filter = text => filters.Items.Cast<ToolStripItem>().Single(m => m.Text == text);
                click(filters, filter("<Auswahl>").Bounds.Location + new Size(5, 5));
                Assert.True(waitFor(() => shown(list).SequenceEqual(new[] { "P2", "P5" })), string.Join(",", shown(list)));

                // "Alle exportieren" writes all 1,200 records.
                click(filters, filter("<Alle>").Bounds.Location + new Size(5, 5));
                // "<Alle>" returns to the paged view of ten rows.
                Assert.True(waitFor(() => shown(list).Length == 10));
                // Calls the private menu builder directly with Point.Empty and true; the strip it
                // returns is clicked without being shown.
                var menu = (ContextMenuStrip)typeof(CRUDListView).GetMethod("createContextMenu", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(list, new object[] { Point.Empty, true });
                saveAs(file);
                menu.Items.Cast<ToolStripItem>().Single(m => m.Text == "Alle exportieren").PerformClick();
                check();
                // Again a header line plus 1200 records, although only ten rows are shown.
                Assert.Equal(1201, File.ReadAllLines(file).Length);

                // The breadcrumb drop-down asks for its rows in the breadcrumb context.
                var contexts = new List<ListItemArgs.ListItemContext>();
                // A second ListItem handler runs alongside the first and records the context of
                // every row it is called for.
                list.ListItem += (s, row, data, a) => contexts.Add(a.Context);
                populateMenu.Invoke(list, new object[] { all(list).OfType<BreadcrumbNavigation>().Single().Root, null });
                // Distinct().Single() requires at least one row and the Breadcrumb context for all
                // of them.
                Assert.Equal(ListItemArgs.ListItemContext.Breadcrumb, contexts.Distinct().Single());

                // "<Neu>" with its name dialog cancelled falls back to "Standard", and the list loads again.
                var lists = (ToolStripComboBox)typeof(CRUDListView).GetField("cbCheckBoxes", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(list);
                // The private loading field is read as an int; the wait below expects it back at 0
                // when loading ends.
                var loading = typeof(CRUDListView).GetField("loading", BindingFlags.NonPublic | BindingFlags.Instance);
                int populated = 0;
                list.PopulateList += (s, a) => populated++;
                // The name dialog that selecting the first combo entry opens is cancelled.
                onModal(f => f.GetType().Name == "FormInputDialog", f => f.DialogResult = DialogResult.Cancel);
                lists.ComboBox.SelectedIndex = 0;
                check();
                Assert.Equal(1, lists.SelectedIndex);
                // Passes only after at least one reload has run and no load is still pending.
                Assert.True(waitFor(() => populated > 0 && (int)loading.GetValue(list) == 0));
                Assert.Empty(errors);
            }

            // "Weiter>>" pages on after a synchronous load too.
            using (var form = new Form { Size = new Size(600, 400), StartPosition = FormStartPosition.Manual, Location = new Point(0, 0) })
            {
                // With 14 records and PageSize 5, the pages begin at P1, P6 and P11.
                var list = new CRUDListView { Dock = DockStyle.Fill, PageSize = 5 };
                list.Columns.Add("Name", 150);
                list.PopulateList += (s, a) => a.Items = new PaginatedList<Person>(people.Take(14).ToList(), a.PageIndex, a.PageSize);
                list.ListItem += (s, item, data, a) => item.Text = ((Person)data).Name;
                form.Controls.Add(list);
                form.Show();
                // DoEvents after the load lets the toolbar lay out before its button bounds are
                // read.
                list.Populate(0, null, false);
                Application.DoEvents();
                var bar = all(list).OfType<ToolStrip>().Single(t => t.Items.ContainsKey("ButtonNextPage"));
                click(bar, bar.Items["ButtonNextPage"].Bounds.Location + new Size(5, 5));
                Assert.True(waitFor(() => shown(list).First() == "P6"));
                click(bar, bar.Items["ButtonNextPage"].Bounds.Location + new Size(5, 5));
                // The second step reaches the last, partial page holding P11 to P14.
                Assert.True(waitFor(() => shown(list).First() == "P11"), string.Join(",", shown(list)));
            }

            // A worksheet alone fills the grid of a list without columns; its highlighted column shows.
            using (var form = new Form { Size = new Size(600, 400) })
            {
                // No columns are added, so the columns come only from the worksheet.
                var list = new CRUDListView { Dock = DockStyle.Fill };
                var sheet = new Worksheet();
                sheet.Columns.Add(new WorksheetColumnHeader("Name", 100));
                // This "Umsatz" header is the one built with the extra flags; the check below
                // expects its cells highlighted.
                sheet.Columns.Add(new WorksheetColumnHeader("Umsatz", 100, HorizontalAlignment.Right, false, null, true));
                foreach (var name in new[] { "Anna", "Bert" })
                {
                    var r = new WorksheetRow();
                    r.Columns.Add(new WorksheetColumn(r, sheet.Columns[0], name));
                    r.Columns.Add(new WorksheetColumn(r, sheet.Columns[1], 10));
                    sheet.Rows.Add(r);
                }
                // The handler sets only the worksheet and leaves Items unset.
                list.PopulateList += (s, a) => a.Worksheet = sheet;
                form.Controls.Add(list);
                form.Show();
                list.Populate();
                var grid = all(list).OfType<DataGridView>().Single();
                // Reported errors are joined into the message, so a failing load explains itself.
                Assert.True(waitFor(() => grid.Visible && grid.Rows.Count == 2), string.Join("; ", errors));
                // InheritedStyle gives the effective back colour of the second column's cells in
                // both rows.
                Assert.Equal(new[] { Color.Magenta, Color.Magenta }, grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[1].InheritedStyle.BackColor));
                Assert.Empty(errors);
            }

            // A PopulateList that leaves Items null shows the empty row, with UpdateColumns subscribed, and no drop-down entry.
            using (var form = new Form { Size = new Size(600, 400) })
            {
                var list = new CRUDListView { Dock = DockStyle.Fill };
                list.Columns.Add("Name", 150);
                // The handler sets nothing, so Items stays null.
                list.PopulateList += (s, a) => { };
                list.UpdateColumns += (s, d, c, e) => { };
                form.Controls.Add(list);
                form.Show();
                list.Populate();
                // The only item left is the placeholder row.
                Assert.True(waitFor(() => list.Wrapped().Items.Count == 1));
                Assert.Equal("<Keine Einträge gefunden>", list.Wrapped().Items[0].Text);
                // The breadcrumb menu builder returns an empty list when the list has no entries.
                Assert.Empty((List<Breadcrumb>)populateMenu.Invoke(list, new object[] { all(list).OfType<BreadcrumbNavigation>().Single().Root, null }));
                Assert.Empty(errors);
            }
            // The temp file name is reused below for the saved selection, so it is deleted here
            // first.
            ExceptionHandler.HandleErrorHandler = null;
            File.Delete(file);

            // Keys and recent flags are set in place; an empty saved selection holds no key.
            var item = new ListViewItem("P1");
            item.SetKey("1");
            // The second key replaces the first rather than adding to it.
            item.SetKey("2");
            item.SetRecent(true);
            // Two SetKey calls and SetRecent leave exactly one extra subitem, whose text is empty.
            Assert.Equal(new[] { "P1", "" }, item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(m => m.Text));
            Assert.Equal("2", item.GetKey());
            Assert.True(item.GetRecent());
            var checkboxes = new ListCheckboxes("Standard", true);
            // An empty file yields a selection with no IDs.
            File.WriteAllText(file, "");
            checkboxes.Load(file);
            File.Delete(file);
            Assert.Empty(checkboxes.GetIDS());
        }
    }
}
