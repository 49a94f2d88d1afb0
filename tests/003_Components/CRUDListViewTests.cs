/*
 * Drives the CRUD list control and the table input field through real forms and the message loop.
 * Caller-supplied event handlers provide paging, item text, new records and data changes, and a
 * scripted IDialog edits records in place of a user. Listing runs in a worker thread, so checks
 * poll with waitFor, which pumps messages until the expected rows show or ten seconds pass. The
 * third test sets the static GUI mode and theme only while applying them to one list, and restores
 * the defaults in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using SELTARIX.Components;
using SELTARIX.Components.Args;
using SELTARIX.Components.Classes;
using SELTARIX.Components.Components;
using SELTARIX.Components.Forms;
using SELTARIX.Components.Interfaces;
using Xunit;
using static SELTARIX.Components.Classes.Types;

namespace Prideren.Tests.Components
{
    public class Team
    {
        public string Name { get; set; }
        public List<Person> Members { get; set; }
    }

    public class CRUDListViewTests
    {
        // The dialog a caller hands the list: it changes the records as a user would.
        class EditDialog : IDialog
        {
            /// <summary>
            /// Does the actual editing. Execute only forwards mode and records to it, so each test
            /// decides what a create or edit changes.
            /// </summary>
            public Func<CRUDMode, object[], object[]> Run;
            public bool Modified { get { return false; } }
            public Control DialogControl { get; set; }
            public object[] Execute(CRUDMode mode, object[] data, Win32Window parentWindow = null) { return Run(mode, data); }
            public bool? CanHandle(CRUDMode mode, object[] data) { return true; }
            public bool CanRecycle() { return false; }
        }

        static bool waitFor(Func<bool> condition)
        {
            // DoEvents keeps the form's messages flowing, so results from the worker thread can
            // reach the list while the condition is polled.
            for (var end = DateTime.Now.AddSeconds(10); !condition() && DateTime.Now < end; ) Application.DoEvents();
            return condition();
        }

        static string[] shown(CRUDListView list)
        {
            // Rows with a null Tag are skipped, so only rows bound to a record are compared.
            return list.Wrapped().Items.Cast<ListViewItem>().Where(m => m.Tag != null).Select(m => m.Text).ToArray();
        }

        static string[] names(string prefix, int from, int to)
        {
            // Two-digit names keep text order equal to number order; for example names("P", 1, 3)
            // gives P01, P02, P03.
            return Enumerable.Range(from, to - from + 1).Select(i => prefix + i.ToString("00")).ToArray();
        }

        [Fact]
        public void C4_CRUDListView()
        {
            var people = names("P", 1, 25).Select(n => new Person { Name = n }).ToList();
            object[] viewed = null;
            using (var form = new Form { Size = new Size(600, 400) })
            {
                // Ten per page over 25 records gives pages of 10, 10 and 5, which the paging
                // checks below step through.
                var list = new CRUDListView { Dock = DockStyle.Fill, PageSize = 10, ClearSearchText = false };
                list.Columns.Add("Name", 150);
                // The search filter runs before paging, so the search "P2" leaves P20 to P25 on a
                // single page.
                list.PopulateList += (s, a) => a.Items = new PaginatedList<Person>(people.Where(p => a.Search == null || p.Name.Contains(a.Search)).ToList(), a.PageIndex, a.PageSize);
                list.ListItem += (s, item, data, a) => item.Text = ((Person)data).Name;
                // A create starts with data[0] empty, so BeginMode puts in a new Person for the
                // dialog to fill.
                list.BeginMode += (s, mode, data, a) => { if (mode == CRUDMode.Create) data[0] = new Person(); };
                var dialog = new EditDialog { Run = (mode, data) => { ((Person)data[0]).Name = mode == CRUDMode.Create ? "Neu" : ((Person)data[0]).Name + "!"; return data; } };
                list.CreateDialog += (s, data, mode, a) => a.Dialog = dialog;
                list.CreateData += (s, data, a) => { people.Add((Person)data); a.Success = true; };
                list.UpdateData += (s, data, a) => a.Success = true;
                list.DeleteData += (s, data, a) => { people.RemoveAll(data.Contains); a.Success = true; };
                list.ViewData += (s, data, a) => viewed = data;
                form.Controls.Add(list);
                form.Show();

                // Repopulate without populate params yet still runs the caller's callback.
                var repopulated = false;
                // Called before any Populate, this checks that the callback still runs.
                list.Repopulate(() => repopulated = true);
                Assert.True(waitFor(() => repopulated));

                // Lists and pages in a worker thread.
                list.Populate();
                Assert.True(waitFor(() => shown(list).SequenceEqual(names("P", 1, 10))));
                list.NextPage();
                Assert.True(waitFor(() => shown(list).SequenceEqual(names("P", 11, 20))));
                list.NextPage();
                Assert.True(waitFor(() => shown(list).SequenceEqual(names("P", 21, 25))));
                list.PreviousPage();
                Assert.True(waitFor(() => shown(list).SequenceEqual(names("P", 11, 20))));

                list.Populate(0, "P2");
                Assert.True(waitFor(() => shown(list).SequenceEqual(names("P", 20, 25))));

                Assert.True(list.Create(null, null));
                Assert.Equal("Neu", list.SelectedItems.Single().Text);
                Assert.Equal("Neu", people.Last().Name);

                // people[20] is P21, because the list held P01 to P25 before the new record was
                // appended.
                var p21 = people[20];
                Assert.True(list.SelectAll(new object[] { p21 }));
                Assert.True(list.Edit(null, false, true));
                Assert.Equal("P21!", list.SelectedItems.Single().Text);

                Assert.True(list.View(null));
                Assert.Same(p21, viewed.Single());

                // Deletion removes P21 from people and from the display, leaving the other search
                // hits and the new record.
                Assert.True(list.Delete(false));
                Assert.DoesNotContain(p21, people);
                Assert.Equal(new[] { "P20", "P22", "P23", "P24", "P25", "Neu" }, shown(list));
            }
        }

        [Fact]
        public void C5_TableViewInputField()
        {
            var team = new Team { Name = "A", Members = new List<Person> { new Person { Name = "Anna" }, new Person { Name = "Bert" } } };
            // Keeps the original list object, so the test can show the field works on a copy: it
            // still holds two unchanged members afterwards.
            var before = team.Members;
            using (var dialog = new FormDialog { Text = "Team" })
            {
                var table = new InputTable { Dock = DockStyle.Fill };
                var members = new TableViewInputField
                {
                    Name = "Members",
                    Text = "Mitglieder",
                    Dialog = new EditDialog { Run = (mode, data) => { ((Person)data[0]).Name = "Carla"; return data; } },
                    ListItem = (item, data, a) => item.Text = ((Person)data).Name,
                    BeginMode = (mode, data, a) => { if (mode == CRUDMode.Create) data[0] = new Person(); }
                };
                members.Columns.Add(new InputFieldColumn { Text = "Name", Width = 200 });
                // The getter loads the members into the field, and the setter receives the edited
                // list when the dialog saves.
                table.Inputs.Add(members.Bind<Team, List<Person>>(t => t.Members, (t, v) => t.Members = v));
                dialog.Controls.Add(table);
                table.BringToFront();
                table.Realize();
                // Forwards the dialog's update requests to the table, with the team as the data
                // object.
                dialog.UpdateVar += (object s, UpdateDirection d, ref object[] data, UpdateVarArgs a) => table.UpdateVar(d, data[0], a);

                Exception failure = null;
                EventHandler idle = null;
                // Runs once the dialog's message loop is idle, because Execute blocks until the
                // dialog closes. The handler removes itself first so it cannot run twice.
                idle = (s, e) =>
                {
                    Application.Idle -= idle;
                    try
                    {
                        var list = (CRUDListView)table[members];
                        Assert.Equal(new[] { "Anna", "Bert" }, shown(list));
                        Assert.True(list.Create(null, null));
                        Assert.True(list.SelectAll(new object[] { before[0] }));
                        Assert.True(list.Delete(false));
                        Assert.Equal(new[] { "Bert", "Carla" }, shown(list));
                        Assert.Equal(2, before.Count);
                        Assert.True(dialog.Modified);
                        // Confirms the dialog, which should write the edited list back through the
                        // bound setter.
                        dialog.ButtonOK.PerformClick();
                    }
                    catch (Exception x) { failure = x; dialog.SaveRequest = false; dialog.DialogResult = DialogResult.Abort; }
                };
                Application.Idle += idle;
                var result = dialog.Execute(CRUDMode.Update, new object[] { team });
                // A failure inside the idle handler aborts the dialog without saving, and the
                // exception is rethrown here with its original stack trace.
                if (failure != null) ExceptionDispatchInfo.Capture(failure).Throw();

                // Execute returns the same team object, now holding a new Members list.
                Assert.Same(team, result.Single());
                Assert.Equal(new[] { "Bert", "Carla" }, team.Members.Select(m => m.Name));
                Assert.Equal(new[] { "Anna", "Bert" }, before.Select(m => m.Name));
            }
        }

        [Fact]
        public void C14_GuiProvider()
        {
            using (var form = new Form())
            {
                var list = new CRUDListView { Dock = DockStyle.Fill };
                list.Columns.Add("Name", 100);
                form.Controls.Add(list);
                GuiProvider.Mode = GuiMode.Touch;
                GuiProvider.Theme = GuiTheme.Dark;
                try
                {
                    // Applies touch mode and the dark theme to the list while they are set.
                    GuiProvider.ComponentCreated(form, list);
                }
                finally
                {
                    GuiProvider.Mode = GuiMode.Desktop;
                    GuiProvider.Theme = GuiTheme.Default;
                }
                form.Show();
                Application.DoEvents();

                // Touch mode is expected to widen the column from 100 to 150 and raise the font to
                // at least 12 points.
                Assert.Equal(150, list.Columns[0].Width);
                Assert.True(list.Font.Size >= 12f);
                Assert.Equal(ColorScheme.Black().ControlBG, list.BackColor);
                // The dark theme is expected to switch the wrapped ListView to owner drawing
                // without grid lines, on the black scheme's control background.
                Assert.True(list.Wrapped().OwnerDraw);
                Assert.False(list.Wrapped().GridLines);
            }
        }
    }
}
