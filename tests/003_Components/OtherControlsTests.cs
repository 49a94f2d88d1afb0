/*
 * Drives the library's Windows Forms controls on real, shown forms and checks them through their
 * events, layout, properties and drawn pixels. The tests need a live desktop session. waitFor
 * pumps the message loop until an asynchronous result arrives, and click sends a real mouse click
 * through xdotool to reach popup menus. The wizard test runs its steps from Application.Idle
 * because Execute blocks in its own dialog loop. The mail test puts a recording script ahead of
 * xdg-open on PATH. The pagination, worksheet, image-list and combo-item tests check plain values
 * without waiting.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using SELTARIX.Components.Args;
using SELTARIX.Components.Classes;
using SELTARIX.Components.Components;
using SELTARIX.Components.Delegates;
using SELTARIX.Components.Extensions;
using SELTARIX.Components.Forms;
using Xunit;
using static SELTARIX.Components.Classes.Types;
using ListView = SELTARIX.Components.Components.ListView;
using TextBox = SELTARIX.Components.Components.TextBox;

namespace Prideren.Tests.Components
{
    public class OtherControlsTests
    {
        /// <summary>
        /// Polls for up to five seconds and calls Application.DoEvents between checks, so posted
        /// messages, invoked callbacks and input from click can be processed on this thread while
        /// the test waits.
        /// </summary>
        static bool waitFor(Func<bool> condition)
        {
            for (var end = DateTime.Now.AddSeconds(5); !condition() && DateTime.Now < end; ) Application.DoEvents();
            // Checks once more after the loop, so a condition that turns true exactly at the
            // deadline still counts; the result is false only if it still fails then.
            return condition();
        }

        // A real mouse click on the screen (xdotool), as the user picks from a menu.
        static void click(Point screen, int repeat = 1)
        {
            // Blocks until xdotool exits. The click itself is delivered later through the message
            // queue, so callers follow it with waitFor. It needs xdotool on PATH and a display it
            // can drive.
            Process.Start("xdotool", "mousemove " + screen.X + " " + screen.Y + " click --repeat " + repeat + " 1").WaitForExit();
        }

        [Fact]
        public void C7_Breadcrumb()
        {
            using (var form = new Form { Size = new Size(500, 100) })
            {
                var nav = new BreadcrumbNavigation { Dock = DockStyle.Top };
                form.Controls.Add(nav);
                form.Show();
                object asked = null;
                BreadcrumbPopulateHandler next = (s, path) => { asked = path; return new List<Breadcrumb> { new Breadcrumb { Text = "Kunden", Path = "kunden" }, new Breadcrumb { Text = "Lieferanten", Path = "lieferanten" } }; };
                var root = new Breadcrumb { Text = "Start", Path = "start" };
                // The root's populate handler records which path it was asked for and returns the
                // two entries offered in the root's drop-down.
                root.PopulateMenuStrip += next;
                nav.Controls.Add(root);
                // The last crumb added becomes the current one, which the next asserts check: the
                // root is not current and the new crumb sits two pixels to the right of the root.
                nav.Controls.Add(new Breadcrumb { Text = "Kunden", Path = "kunden" });
                var changed = new List<object>();
                nav.PathChanged += (s, e) => changed.Add(nav.CurrentPath);
                Assert.False(root.Current);
                Assert.True(nav.Current.Current);
                Assert.Equal(root.Right + 2, nav.Current.Left);

                // The root's drop-down lists the level below it; picking the second entry replaces Kunden.
                var dropDown = root.Controls.OfType<Button>().Single(b => b.Dock == DockStyle.Right);
                Assert.True(dropDown.Visible);
                // Opening the drop-down calls the populate handler with the root's own Path, so
                // asked becomes "start".
                dropDown.PerformClick();
                Assert.Equal("start", asked);
                var at = root.RectangleToScreen(dropDown.Bounds);
                // Aims 30 pixels in from the button's left edge and 35 below its bottom, which the
                // test expects to land on the second menu entry. PerformClick only opens the menu,
                // so the pick needs a real screen click.
                click(new Point(at.X + 30, at.Bottom + 35));
                // Selecting Lieferanten drops the old Kunden crumb and appends the picked one,
                // giving the trail start, lieferanten.
                Assert.True(waitFor(() => "lieferanten".Equals(nav.CurrentPath)));
                Assert.Equal(new object[] { "start", "lieferanten" }, nav.Pathes);
                Assert.Equal("Lieferanten", nav.Current.Text);

                // Going back: a listener may refuse, then the trail stays.
                nav.PathChanging += (s, e) => e.Cancel = changed.Count > 1;
                nav.PrevPath();
                Assert.Equal("start", nav.CurrentPath);
                Assert.True(root.Current);
                // This click on the root's main button is cancelled, so changed keeps exactly the
                // two entries asserted next and only the root crumb remains.
                root.Controls.OfType<Button>().Single(b => b.Dock == DockStyle.Fill).PerformClick();
                Assert.Equal(new object[] { "lieferanten", "start" }, changed);
                Assert.Single(nav.Controls);
            }
        }

        [Fact]
        public void C8_WidgetsContainer()
        {
            using (var form = new Form { ClientSize = new Size(454, 300) })
            {
                // Expected geometry with a 454-pixel client width: the first widget starts at the
                // 10-pixel margin, the second at 10 + 200 + 5 = 215, and a third 200-pixel widget
                // does not fit in the row, so it wraps to a new row.
                var box = new WidgetsContainer { Columns = 2, ColumnMargin = 10, ColumnPadding = 5, Dock = DockStyle.Fill };
                form.Controls.Add(box);
                form.Show();
                box.BeginLoading();
                for (var i = 0; i < 3; i++) box.Controls.Add(new WidgetControl { Size = new Size(200, 80) });
                box.EndLoading();
                var w = box.WidgetControls;
                // Two widgets fit in a row of 454 - 2 * 10; the third starts a new row below the toolbar's first.
                Assert.Equal(new[] { 10, 215, 10 }, w.Select(m => m.Left));
                Assert.Equal(w[0].Top, w[1].Top);
                // The second row starts one widget height plus the 5-pixel padding below the
                // first: top + 80 + 5.
                Assert.Equal(w[0].Top + 80 + 5, w[2].Top);

                // Folding a row to its headers lifts the next row.
                var button = (Func<WidgetControl, int, ToolStripItem>)((c, n) => c.Controls.OfType<ToolStrip>().Single().Items[n]);
                button(w[0], 0).PerformClick();
                // Setting Collapsed directly has the same effect as the toolbar button. With both
                // widgets in the first row collapsed, the second row moves up to the collapsed
                // height plus padding.
                w[1].Collapsed = true;
                Assert.True(w[0].Collapsed);
                Assert.Equal(w[0].Top + w[0].Height + 5, w[2].Top);

                // The delete and settings buttons go to the container's handlers, with the widget.
                var asked = new List<WidgetControl>();
                box.SettingsWidgetDialog += (s, c, e) => asked.Add(c);
                box.DeleteWidgetDialog += (s, c, e) => box.Controls.Remove(c);
                button(w[2], 1).PerformClick();
                // The delete handler removes the first widget, and the asserts below expect the
                // remaining two to move up into the first row at 10 and 215.
                button(w[0], 2).PerformClick();
                Assert.Equal(new[] { w[2] }, asked);
                Assert.Equal(new[] { w[1], w[2] }, box.WidgetControls);
                Assert.Equal(new[] { 10, 215 }, box.WidgetControls.Select(m => m.Left));
            }
        }

        // A page with one text box: it is valid with a text, and reads and writes data[index].
        class TextPage : WizardPage
        {
            public TextBox Box = new TextBox();

            public TextPage(string title, int index)
            {
                Title = title;
                Controls.Add(Box);
                // Each edit re-evaluates Valid, so emptying the box blocks Next until text is
                // entered again.
                Modified += (s, a) => Valid = Box.Text != "";
                // Read copies data[index] into the box when the page is loaded, and Write copies
                // the box text back, so each page owns one slot of the shared array.
                UpdateVar += (object s, UpdateDirection d, ref object[] data, UpdateVarArgs a) =>
                {
                    if (d == UpdateDirection.Read) Box.Text = (string)data[index];
                    if (d == UpdateDirection.Write) data[index] = Box.Text;
                };
            }
        }

        [Fact]
        public void C9_WizardPage()
        {
            using (var wizard = new WizardForm())
            {
                var name = new TextPage("Name", 0);
                var city = new TextPage("Ort", 1);
                wizard.Pages.Add(name);
                wizard.Pages.Add(city);
                Exception failure = null;
                EventHandler idle = null;
                // Execute shows the wizard modally and does not return until it closes, so the
                // asserts run from the dialog's own message loop on the first idle.
                idle = (s, e) =>
                {
                    // Unhooks itself first, so the steps run only once even though Idle fires
                    // again whenever the loop goes quiet.
                    Application.Idle -= idle;
                    try
                    {
                        Assert.Same(name, wizard.CurrentPage);
                        Assert.Same(wizard, name.WizardForm);
                        Assert.Equal("Anna", name.Box.Text);
                        name.Box.Text = "";
                        // The name box is empty at this point, so the page is invalid and Next
                        // refuses to leave it.
                        Assert.False(wizard.Next());
                        name.Box.Text = "Berta";
                        Assert.True(wizard.Next());
                        Assert.Same(city, wizard.CurrentPage);
                        Assert.False(name.Visible);
                        Assert.True(wizard.Prev());
                        Assert.True(wizard.Next());
                        city.Box.Text = "Bonn";
                        // On the last page, a valid Next ends the wizard, so Execute returns with
                        // every page's Write applied.
                        Assert.True(wizard.Next());
                    }
                    catch (Exception x) { failure = x; wizard.DialogResult = DialogResult.Cancel; }
                };
                Application.Idle += idle;
                var result = wizard.Execute(new object[] { "Anna", "Köln" });
                // Rethrows with the original stack trace, so the report points at the failed
                // assert inside the idle handler.
                if (failure != null) ExceptionDispatchInfo.Capture(failure).Throw();
                Assert.Equal(new object[] { "Berta", "Bonn" }, result);
            }
        }

        /// <summary>
        /// Counts the pixels that match the predicate. GetPixel visits every one, 80,000 for the
        /// 400 by 200 bitmap used here.
        /// </summary>
        static int count(Bitmap b, Func<Color, bool> match)
        {
            var n = 0;
            for (var x = 0; x < b.Width; x++) for (var y = 0; y < b.Height; y++) if (match(b.GetPixel(x, y))) n++;
            return n;
        }

        [Fact]
        public void C10_LoggingControl()
        {
            using (var form = new Form { ClientSize = new Size(400, 200) })
            using (var bitmap = new Bitmap(400, 200))
            {
                var log = new LoggingControl { Dock = DockStyle.Fill };
                form.Controls.Add(log);
                form.Show();
                // Rough colour classes for plain and error entries; the two cannot overlap,
                // because each needs one channel above 200 and the other below 100.
                Func<Color, bool> green = c => c.G > 200 && c.R < 100;
                Func<Color, bool> red = c => c.R > 200 && c.G < 100;
                log.Log("Import gestartet");
                log.DrawToBitmap(bitmap, new Rectangle(0, 0, 400, 200));
                Assert.True(count(bitmap, green) > 20);
                Assert.Equal(0, count(bitmap, red));
                log.LogError("Datei fehlt");
                log.Log("Fehler: Zeile 3");
                log.DrawToBitmap(bitmap, new Rectangle(0, 0, 400, 200));
                // An error entry has to produce clearly red pixels; the normal entry logged after
                // it keeps the earlier green.
                Assert.True(count(bitmap, red) > 40);
                log.Clear();
                log.DrawToBitmap(bitmap, new Rectangle(0, 0, 400, 200));
                Assert.Equal(0, count(bitmap, c => green(c) || red(c)));
                // A wrapped entry keeps its last character, and with seconds shown its lines end
                // left of the edge.
                Func<Color, bool> lit = c => c.G > 100;
                log.Log(new string(' ', 93) + "X");
                log.DrawToBitmap(bitmap, new Rectangle(0, 0, 400, 200));
                // The clone leaves out the left 60 pixels, so only pixels drawn to the right of
                // that strip count; 93 spaces push the X far enough to need them.
                Assert.True(count(bitmap.Clone(new Rectangle(60, 0, 340, 200), bitmap.PixelFormat), lit) > 0);
                log.Clear();
                log.ShowSeconds = true;
                log.Log(new string('X', 150));
                log.DrawToBitmap(bitmap, new Rectangle(0, 0, 400, 200));
                // Checks the right-most 10-pixel strip, x 390 to 399, for lit pixels. A run of 150
                // X characters has to wrap before reaching it.
                Assert.Equal(0, count(bitmap.Clone(new Rectangle(390, 0, 10, 200), bitmap.PixelFormat), lit));
            }
        }

        // Hands the list the mouse messages Windows sends it (Mono's list takes real clicks in an inner control).
        class MessageListView : ListView
        {
            public void Send(int msg, Point p)
            {
                // Packs the point into lParam the way Windows mouse messages do, with Y in the
                // high 16 bits and X in the low 16 bits; for example, (60, 30) gives 30 × 65536 +
                // 60 = 1,966,140. Calling WndProc directly handles the message synchronously,
                // without the queue.
                var m = Message.Create(Handle, msg, IntPtr.Zero, (IntPtr)((p.Y << 16) | p.X));
                WndProc(ref m);
            }
        }

        [Fact]
        public void C12_ListView()
        {
            using (var form = new Form { ClientSize = new Size(300, 200) })
            {
                var list = new MessageListView { Dock = DockStyle.Fill, View = View.Details, CheckBoxes = true, FullRowSelect = true };
                list.Columns.Add("Name", 200);
                list.Items.AddRange(new[] { new ListViewItem("Anna"), new ListViewItem("Berta"), new ListViewItem("Carla") });
                form.Controls.Add(list);
                form.Show();
                Application.DoEvents();
                var events = new List<string>();
                list.CheckBoxesDblClick += (s, e) => events.Add("check");
                list.MultiSelectDblClick += (s, e) => events.Add("multi");
                list.MouseDown += (s, e) => events.Add("down");
                var second = list.Items[1].Bounds;
                // Hits 60 pixels into the second row at half its height, so the point lies inside
                // the row and to the right of a check box.
                var at = new Point(second.X + 60, second.Y + second.Height / 2);

                // With check boxes a double click is the list's own event, not a second click.
                list.Send((int)WM.WM_LBUTTONDBLCLK, at);
                // Only the check-box event is recorded; no MouseDown is raised for this message.
                Assert.Equal(new[] { "check" }, events);

                // Without: a click on a row of a multi-row selection keeps the selection.
                list.CheckBoxes = false;
                list.Items[0].Selected = list.Items[1].Selected = true;
                events.Clear();
                // The button-down on an already selected row of a two-row selection leaves both
                // selected, only moves focus, and raises no MouseDown, which is why events holds
                // only "multi" after the next message.
                list.Send((int)WM.WM_LBUTTONDOWN, at);
                Assert.Equal(new[] { 0, 1 }, list.SelectedIndices.Cast<int>());
                Assert.True(list.Items[1].Focused);
                list.Send((int)WM.WM_LBUTTONDBLCLK, at);
                Assert.Equal(new[] { "multi" }, events);

                // A click on an unselected row goes on as usual.
                var third = list.Items[2].Bounds;
                // Row three is not selected, so this down message is handled normally and
                // MouseDown fires.
                list.Send((int)WM.WM_LBUTTONDOWN, new Point(third.X + 60, third.Y + 2));
                Assert.Equal(new[] { "multi", "down" }, events);
            }
        }

        [Fact]
        public void C13_Status_and_background_work()
        {
            using (var form = new Form { ClientSize = new Size(400, 300) })
            {
                var panel = new Panel { Bounds = new Rectangle(50, 40, 300, 200) };
                form.Controls.Add(panel);
                form.Show();

                // An overlay over the panel while a worker computes; the result comes back on the UI thread.
                var overlay = new TransparentStatusForm(panel, "Lädt ...");
                overlay.Show();
                // The overlay must cover the panel exactly, so its bounds are compared with the
                // panel's rectangle converted to screen coordinates through its parent.
                Assert.Equal(panel.Parent.RectangleToScreen(panel.Bounds), overlay.Bounds);
                int? result = null;
                var uiThread = System.Threading.Thread.CurrentThread;
                bool onUiThread = false;
                // The work (1 + 2 + … + 100 = 5050) runs off the UI thread. The ready callback
                // records which thread it runs on and closes the overlay, and closing a modeless
                // form disposes it.
                new AsyncWorker(form).Execute(() => Enumerable.Range(1, 100).Sum(), (r, x) => { result = r; onUiThread = System.Threading.Thread.CurrentThread == uiThread; overlay.Close(); });
                Assert.True(waitFor(() => result != null));
                Assert.Equal(5050, result);
                Assert.True(onUiThread);
                Assert.True(overlay.IsDisposed);
                // A ready callback that throws runs once.
                int calls = 0;
                // The ready callback throws on purpose; after the first call, the message loop is
                // pumped for another half second to check that it is not called again.
                new AsyncWorker(form).Execute(() => 1, (r, x) => { calls++; throw new InvalidOperationException("ready failed"); });
                Assert.True(waitFor(() => calls > 0));
                for (var end = DateTime.Now.AddMilliseconds(500); DateTime.Now < end; ) Application.DoEvents();
                Assert.Equal(1, calls);

                // A long task over a list, shown in a toast: the items the task took come back.
                string[] taken = null;
                bool? aborted = null;
                // The task returns false for "b", so only "a" and "c" are reported as taken. The
                // asserts follow directly, so Do returns only after Done has run and its toast has
                // closed.
                panel.Do<string>(new object[] { "a", "b", "c" }, "Verarbeite", "thumbs_o_up", d => d.Do((item, progress) => item != "b").Done((r, a) => { taken = r; aborted = a; }), TimeSpan.FromMilliseconds(50));
                Assert.Equal(new[] { "a", "c" }, taken);
                Assert.False(aborted);
                Assert.Empty(Application.OpenForms.OfType<FormToast>());
            }
        }

        [Fact]
        public void MailToHandler_opens_a_mailto_link_without_MAPI()
        {
            // A stand-in for the desktop's xdg-open notes the link it is given.
            var dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "mailto-" + Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(dir);
            var opened = System.IO.Path.Combine(dir, "opened");
            // The script writes to a .part file and then renames it, so the file named opened
            // appears complete and waitFor never reads a half-written link.
            System.IO.File.WriteAllText(System.IO.Path.Combine(dir, "xdg-open"), "#!/bin/sh\necho \"$1\" > " + opened + ".part && mv " + opened + ".part " + opened + "\n");
            Process.Start("chmod", "+x " + System.IO.Path.Combine(dir, "xdg-open")).WaitForExit();
            var path = Environment.GetEnvironmentVariable("PATH");
            // Putting the folder first on PATH makes the script the xdg-open that gets found.
            Environment.SetEnvironmentVariable("PATH", dir + ":" + path);
            try
            {
                MailToHandler.Send(null, "Bestellung 12", "a@example.test;b@example.test", "Hallo & danke");
                Assert.True(waitFor(() => System.IO.File.Exists(opened)));
                // Recipients separated by semicolons become comma-separated, and the space and &
                // are percent-escaped as %20 and %26. The body ends with an escaped line break,
                // and TrimEnd removes the newline that echo adds.
                Assert.Equal("mailto:a@example.test,b@example.test?subject=Bestellung%2012&body=Hallo%20%26%20danke" + Uri.EscapeDataString(Environment.NewLine), System.IO.File.ReadAllText(opened).TrimEnd('\n'));
            }
            finally
            {
                // Restores PATH and deletes the folder even when an assert fails, so other tests
                // see the normal environment.
                Environment.SetEnvironmentVariable("PATH", path);
                System.IO.Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void C15_Worksheet_and_PaginatedList()
        {
            var sales = new List<Tuple<string, decimal>> { Tuple.Create("Berlin", 120m), Tuple.Create("Hamburg", 80.5m), Tuple.Create("Bonn", 95m) };
            var sheet = new Worksheet();
            var city = new WorksheetColumnHeader("Stadt", 120);
            var sum = new WorksheetColumnHeader("Umsatz", 80, HorizontalAlignment.Right, highlight: true);
            sheet.Columns.AddRange(new[] { city, sum });
            foreach (var sale in sales)
            {
                var row = new WorksheetRow { Bold = sale.Item2 > 100 };
                row.Columns.Add(new WorksheetColumn(row, city, sale.Item1));
                row.Columns.Add(new WorksheetColumn(row, sum, sale.Item2, new DrillDown("", sale)));
                sheet.Rows.Add(row);
            }
            // Replacing ',' with '.' makes the decimal 80.5 compare the same under cultures that
            // print it as 80,5.
            Assert.Equal("Hamburg|80.5", string.Join("|", sheet.Rows[1].Columns.Select(c => c.ToString())).Replace(',', '.'));
            // A drill-down created with empty text gets its text from the row's first column and
            // the column header, joined by a comma and space.
            Assert.Equal("Berlin, Umsatz", sheet.Rows[0].Columns[1].DrillDown.Text);
            Assert.Same(sales[0], sheet.Rows[0].Columns[1].DrillDown.Data);
            // HtmlAttributes returns an object whose style property is read by reflection. It is
            // called twice: once for the type and once for the value.
            Func<WorksheetColumn, object> style = c => c.HtmlAttributes(sheet.Columns).GetType().GetProperty("style").GetValue(c.HtmlAttributes(sheet.Columns));
            Assert.Equal("color:silver;", style(sheet.Rows[0].Columns[0]));
            // Row 0 is bold because 120 > 100, and the right-aligned sum column adds
            // text-align:right.
            Assert.Equal("font-weight:bold;text-align:right;", style(sheet.Rows[0].Columns[1]));

            // The sheet's rows paged as a list takes them; the second page of two holds the last.
            var page = new PaginatedList<WorksheetRow>(sheet.Rows.AsQueryable(), 1, 2);
            Assert.Equal(new[] { sheet.Rows[2] }, page);
            Assert.Equal(3, page.TotalCount);
            Assert.Equal(2, page.TotalPages);
            Assert.True(page.HasPreviousPage);
            Assert.False(page.HasNextPage);
            // The non-generic interface is enumerated through Cast; page 0 holds the first two
            // rows, and the third is on the next page.
            IPaginatedList first = new PaginatedList<WorksheetRow>(sheet.Rows, 0, 2);
            Assert.Equal(2, first.Cast<object>().Count());
            Assert.True(first.HasNextPage);
        }

        [Fact]
        public void PaginatedList_clamps_past_the_last_page_and_takes_a_source_at_its_page()
        {
            var rows = Enumerable.Range(1, 25).Select(i => i.ToString()).ToList();
            // An index of 5 is past the last of the ceil(25 / 10) = 3 pages, and the test expects
            // PageIndex 0 with the list starting at "1".
            var past = new PaginatedList<string>(rows, 5, 10);
            Assert.Equal(0, past.PageIndex);
            Assert.Equal(3, past.TotalPages);
            Assert.Equal("1", past[0]);
            // Page index 2 skips 20 rows, so the last page holds only the remaining five, 21 to
            // 25.
            var last = new PaginatedList<string>(rows.AsQueryable(), 2, 10);
            Assert.Equal(new[] { "21", "22", "23", "24", "25" }, last);
            // With skip false, the source is taken as already paged: rows 11 to 20 are used as
            // they are, and the given total of 25 still yields three pages, so a next page exists.
            var part = new PaginatedList<string>(rows.Skip(10).ToList(), 1, 10, 25, skip: false);
            Assert.Equal("11", part[0]);
            Assert.Equal(10, part.Count);
            Assert.True(part.HasNextPage);
        }

        [Fact]
        public void FileExtensionManager_gives_each_extension_one_image()
        {
            var images = FileExtensionManager.SmallImages.Images.Count;
            // The image list is static and shared, so the asserts hold only while neither .pdf nor
            // .txt has an image yet; the first new extension is expected at the current count.
            var pdf = FileExtensionManager.GetSmallImageIndexForFilename("/tmp/Rechnung.pdf");
            Assert.Equal(images, pdf);
            Assert.Equal(pdf, FileExtensionManager.GetSmallImageIndexForExtension(".pdf"));
            Assert.Equal(pdf + 1, FileExtensionManager.GetSmallImageIndexForFilename("Notiz.txt"));
            // Asking for .pdf twice, once by file name and once by extension, added one image;
            // .txt added a second, so the list grew by exactly two.
            Assert.Equal(images + 2, FileExtensionManager.SmallImages.Images.Count);
        }

        [Fact]
        public void C16_List_and_shortcut_items()
        {
            using (var form = new Form())
            {
                var combo = new System.Windows.Forms.ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
                form.Controls.Add(combo);
                form.Show();
                // A list of items is selected by a new item of the same value.
                combo.Items.AddRange(new object[] { new BoolItem(true), new BoolItem(false) });
                // The new BoolItem is not one of the added instances. The selection works only if
                // items compare equal by value, and false shows as "Nein".
                combo.SelectedItem = new BoolItem(false);
                Assert.Equal("Nein", combo.Text);
                combo.Items.Clear();
                combo.Items.AddRange(Enumerable.Range(1, 12).Select(m => (object)new MonthItem(m)).ToArray());
                combo.SelectedItem = new MonthItem(3);
                // The expected text is month 3's name as the current culture formats it, so the
                // assert holds under any culture.
                Assert.Equal(new DateTime(2000, 3, 1).ToString("MMMM"), combo.Text);
                combo.Items.Clear();
                combo.Items.AddRange(new object[] { new EnumItem<InputMode>(InputMode.Standard), new EnumItem<InputMode>(InputMode.Advanced) });
                combo.SelectedItem = new EnumItem<InputMode>(InputMode.Advanced);
                Assert.Equal("Erweitert", combo.Text);
                combo.Items.Clear();
                combo.Items.AddRange(new object[] { new ObjectItem<long>(7, "Sieben"), new ObjectItem<long>(8) });
                combo.SelectedItem = new ObjectItem<long>(8);
                // Without display text, an ObjectItem shows its value, and GetValue returns the
                // stored long.
                Assert.Equal("8", combo.Text);
                Assert.Equal(8L, ((ObjectItem)combo.SelectedItem).GetValue());

                // Shortcut items for a menu entry and an open window run them when clicked.
                var opened = 0;
                var menuItem = new ToolStripMenuItem("Öffnen", null, (s, e) => opened++);
                var child = new Form { Text = "Kunde" };
                var shortcuts = new SELTARIX.Components.Interfaces.IShortcutItem[]
                {
                    new MenuItemShortcutItem { Text = menuItem.Text, ToolStripMenuItem = menuItem },
                    new MdiChildShortcutItem { Text = child.Text, Form = child },
                };
                ((MenuItemShortcutItem)shortcuts[0]).Click += (s, e) => ((MenuItemShortcutItem)s).ToolStripMenuItem.PerformClick();
                ((MdiChildShortcutItem)shortcuts[1]).Click += (s, e) => ((MdiChildShortcutItem)s).Form.Show();
                // Both "Öffnen" and "Kunde" contain an n, so each shortcut is clicked once and
                // runs its own handler.
                foreach (var item in shortcuts.Where(m => m.Text.Contains("n"))) item.PerformClick();
                Assert.Equal(1, opened);
                Assert.True(child.Visible);
                Assert.True(shortcuts[0].CanFavorite);
                Assert.False(shortcuts[1].CanFavorite);
                // The child form was never added to the test form, so disposing the test form does
                // not dispose it; it is disposed here.
                child.Dispose();
            }
        }
    }
}
