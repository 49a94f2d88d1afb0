/*
 * Backs a list control that lists records, checks and selects them, exports them and decides which
 * CRUD actions are offered. Loading runs in populateListInThread. It builds PopulateListEventArgs
 * from a PopulateWorker, raises OnPopulateList, may step straight into a path that holds a single
 * openable entry, and turns each record into a ListViewItem through OnListItem. It then hands the
 * result to populateList on the UI thread, which fills either listView1 or, for a worksheet,
 * dataGridView1, and stores the items in listView1.Tag. The export handlers read that Tag to
 * enforce their record limit. The loading counter set during population makes modeIsEnabled report
 * false, and modeIsEnabled asks modeIsVisible and the UpdateMode handlers before an action counts
 * as enabled.
 */
using PagedList;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using SELTARIX.Components.Args;
using SELTARIX.Components.Classes;
using static SELTARIX.Components.Classes.Types;
using SELTARIX.Components.Extensions;
using SELTARIX.Components.Interfaces;
using SELTARIX.Library;
using SELTARIX.Library.Extensions;
using SELTARIX.Library.Logging;
using SELTARIX.Locale;
using WIN = System.Windows.Forms;

namespace SELTARIX.Components.Components
{
    public partial class CRUDListView : UserControl, IModifyable
    {
        #region public Methods

        /// <summary>
        /// Ganze Liste check.
        /// </summary>
        public void CheckAll()
        {
            // An item whose Text is empty is first rendered through OnListItem, using the data
            // read back from it, so it gets its columns before it is checked; updateEnabled runs
            // once after the loop rather than once per item.
            foreach (ListViewItem item in this.listView1.Items)
            {
                if (String.IsNullOrEmpty(item.Text))
                {
                    this.OnListItem(item, this.getDataFromListItem(item, GetDataArgs.GetDataContext.Datas), this.Filter, this.breadcrumbNavigation1.CurrentPath, ListItemArgs.ListItemContext.List, false);
                }
                item.Checked = true;
            }
            this.updateEnabled();
        }

        /// <summary>
        /// Ganze Liste selektieren.
        /// </summary>
        public void SelectAll()
        {
            // Same pattern as CheckAll: items with empty Text are rendered through OnListItem
            // before being selected, and enabled states are refreshed once at the end.
            foreach (ListViewItem item in this.listView1.Items)
            {
                if (String.IsNullOrEmpty(item.Text))
                {
                    this.OnListItem(item, this.getDataFromListItem(item, GetDataArgs.GetDataContext.Datas), this.Filter, this.breadcrumbNavigation1.CurrentPath, ListItemArgs.ListItemContext.List, false);
                }
                item.Selected = true;
            }
            this.updateEnabled();
        }

        /// <summary>
        /// Selektiert ein Element der Liste, anhand eines Datensatzes
        /// </summary>
        /// <param name="data">Datensatz</param>
        /// <param name="focus">soll das Element auch den Fokus bekommen?</param>
        public bool SelectAll(Object[] data, bool focus = true, bool ensureVisible = false)
        {
            // Every item's Selected is overwritten, so items whose Tag is not in data lose their
            // selection. For example, with data {a} and item tags a and b, a is selected and b is
            // deselected, and the method returns true. found stays false only when no Tag matches;
            // LINQ Contains throws if data itself is null.
            var found = false;
            foreach (ListViewItem item in this.listView1.Items)
            {
                item.Selected = data.Contains(item.Tag);
                if (item.Selected)
                {
                    // A ListView has one focused item, so when several items match, the last match
                    // ends up holding the focus.
                    if (focus)
                    {
                        item.Focused = true;
                    }
                    if (ensureVisible)
                    {
                        item.EnsureVisible();
                    }
                    found = true;
                }
            }
            this.updateEnabled();
            return found;
        }

        /// <summary>
        /// Liefert die selektierten Daten zurück
        /// </summary>
        /// <typeparam name="T">gewünschter Datentyp</typeparam>
        /// <returns></returns>
        public T[] GetCheckedOrSelected<T>() where T : class
        {
            // Checked records come first, then selected ones, each filtered to type T; Distinct
            // keeps a record that is both checked and selected only once, using default equality.
            List<T> retval = new List<T>();
            retval.AddRange(this.CheckedDatas.Where(m => m is T).Cast<T>());
            retval.AddRange(this.SelectedDatas.Where(m => m is T).Cast<T>());
            return retval.Distinct().ToArray();
        }

        /// <summary>
        /// Liefert die selektierten Daten zurück
        /// </summary>
        /// <typeparam name="T">gewünschter Datentyp</typeparam>
        /// <returns></returns>
        public T[] GetSelected<T>() where T : class
        {
            // Only the selected records of type T, with duplicates removed.
            List<T> retval = new List<T>();
            retval.AddRange(this.SelectedDatas.Where(m => m is T).Cast<T>());
            return retval.Distinct().ToArray();
        }

        /// <summary>
        /// Liefert die selektierten Daten zurück
        /// </summary>
        /// <typeparam name="T">gewünschter Datentyp</typeparam>
        /// <returns></returns>
        public T[] GetChecked<T>() where T : class
        {
            // Only the checked records of type T, with duplicates removed.
            List<T> retval = new List<T>();
            retval.AddRange(this.CheckedDatas.Where(m => m is T).Cast<T>());
            return retval.Distinct().ToArray();
        }

        /// <summary>
        /// The context menu's "select none" entry unchecks every item rather than clearing the
        /// selection.
        /// </summary>
        private void contextSelectNone_Click(object sender, EventArgs e)
        {
            this.CheckNothing();
        }

        /// <summary>
        /// Ganze Liste ungecheckt
        /// </summary>
        public void CheckNothing()
        {
            // Same pattern as CheckAll, but every item ends up unchecked.
            foreach (ListViewItem item in this.listView1.Items)
            {
                if (String.IsNullOrEmpty(item.Text))
                {
                    this.OnListItem(item, this.getDataFromListItem(item, GetDataArgs.GetDataContext.Datas), this.Filter, this.breadcrumbNavigation1.CurrentPath, ListItemArgs.ListItemContext.List, false);
                }
                item.Checked = false;
            }
            this.updateEnabled();
        }

        /// <summary>
        /// Wählt Elemente aus, deren Daten func == true liefern.
        /// </summary>
        /// <param name="func"></param>
        public void Check(Func<object, bool> func)
        {
            // func receives each item's Tag and its result replaces the checked state, so items
            // for which func returns false are unchecked. For example, func = t => t == x leaves
            // only the item tagged x checked.
            foreach (ListViewItem item in this.listView1.Items)
            {
                if (String.IsNullOrEmpty(item.Text))
                {
                    this.OnListItem(item, this.getDataFromListItem(item, GetDataArgs.GetDataContext.Datas), this.Filter, this.breadcrumbNavigation1.CurrentPath, ListItemArgs.ListItemContext.List, false);
                }
                item.Checked = func(item.Tag);
            }
            this.updateEnabled();
        }

        #endregion public Methods

        #region Events handling

        /// <summary>
        /// A menu item whose Tag holds a toolbar item mirrors it: the click is forwarded by
        /// PerformClick. ToolStripButton is tested first, then any other ToolStripDropDownItem, and
        /// any other Tag is ignored.
        /// </summary>
        private void toolStripItem_Click(object sender, EventArgs e)
        {
            if ((sender as ToolStripMenuItem).Tag is ToolStripButton)
            {
                ((sender as ToolStripMenuItem).Tag as ToolStripButton).PerformClick();
            }
            else if ((sender as ToolStripMenuItem).Tag is ToolStripDropDownItem)
            {
                ((sender as ToolStripMenuItem).Tag as ToolStripDropDownItem).PerformClick();
            }
        }

        private void contextCreate_Click(object sender, EventArgs e)
        {
            // Starts creation with no template data.
            this.Create(null, null);
        }

        private void contextUpdate_Click(object sender, EventArgs e)
        {
            this.Edit(null, false, true);
        }

        private void contextCopy_Click(object sender, EventArgs e)
        {
            // OnCopyData builds a copy of the selected record, which is passed straight to Create
            // as the template for a new record.
            this.Create(this.OnCopyData(this.SelectedData, new CRUDEventArgs()), null);
        }

        private void copyClipboard_Click(object sender, EventArgs e)
        {
            // Stores the copy in the control's own copyClipboard field, not the system clipboard,
            // so a later paste can create from it.
            copyClipboard = this.OnCopyData(this.SelectedData, new CRUDEventArgs());
        }

        private void pasteClipboardCopy_Click(object sender, EventArgs e)
        {
            // Creates a record from whatever copyClipboard currently holds.
            this.Create(copyClipboard, null);
        }

        private void contextView_Click(object sender, EventArgs e)
        {
            this.View(null);
        }

        private void removeRecents_Click(object sender, EventArgs e)
        {
            // The menu item's Tag carries the record keys as object[]; the list is repopulated so
            // the removal shows at once.
            this.RemoveRecent((sender as ToolStripMenuItem).Tag as object[]);
            this.Repopulate(null);
        }

        private void addRecents_Click(object sender, EventArgs e)
        {
            // Adding a recent entry does not repopulate the list, unlike removing one.
            this.AddRecent((sender as ToolStripMenuItem).Tag as object[]);
        }

        private void contextSelect_Click(object sender, EventArgs e)
        {
            this.Activate(null);
        }

        private void contextDelete_Click(object sender, EventArgs e)
        {
            this.Delete(true);
        }

        private void exportItems(String filename, IEnumerable<object> items, object filter = null)
        {
            // search for exporter
            var exporter = Exporter.SingleOrDefault(m => m.DefaultExt.ToLower() == Path.GetExtension(filename).ToLower());
            // An unknown extension only shows a message, and nothing is written.
            if (exporter == null)
            {
                WIN.MessageBox.Show("Dieses Format kann nicht exportiert werden.");
                return;
            }

            try
            {
                // ListExport handlers can append extra column captions and widths to args and read
                // the export data. Data holds each item's record as returned by
                // getDataFromListItem in Export context, and the items are cast to ListViewItem
                // for that.
                var args = new ListExportEventArgs();
                args.Columns = new List<String>();
                args.Widths = new List<int>();
                args.Data = items.ToList().ConvertAll(m =>
                                this.getDataFromListItem(m as ListViewItem, GetDataArgs.GetDataContext.Export)).ToList();
                args.Filter = filter;
                this.OnListExport(null, args);

                // The list's own columns and widths come first and the handler-supplied ones are
                // appended. The two lists stay parallel only if handlers add as many widths as
                // captions: 3 columns plus one added caption and one added width give 4 and 4.
                var cols = new List<ColumnHeader>();
                var cols2 = new List<int>();
                foreach (ColumnHeader col in this.Columns)
                {
                    cols.Add(col);
                    cols2.Add(col.Width);
                }
                foreach (String col in args.Columns)
                {
                    cols.Add(new ColumnHeader { Text = col });
                }
                foreach (int col in args.Widths)
                {
                    cols2.Add(col);
                }

                // The exporter receives the original items together with the combined header and
                // width lists and the full args, including Filter.
                exporter.Export(this, filename, items, cols, cols2, args);
            }
            catch (Exception e)
            {
                // Errors are logged with the exception and shown to the user instead of
                // propagating out of the menu handler.
                this.log.Error(Texts._("Fehler beim Exportieren: ") + e.Message, e);
                WIN.MessageBox.Show(Texts._("Fehler beim Exportieren: ") + e.Message);
            }
            // Because this follows the try block, the completion message is shown after an error
            // message as well as after success.
            WIN.MessageBox.Show(Texts._("Export beendet"));
        }

        private void contextExport_Click(object sender, EventArgs e)
        {
            // The dialog filter joins exporters in Priority order as "Caption|*ext" pairs
            // separated by "|"; for example, captions A and B with extensions ".csv" and ".xlsx"
            // give "A|*.csv|B|*.xlsx". The file name defaults to the current breadcrumb text.
            var dlg = new SaveFileDialog();
            dlg.Title = Texts._("Exportieren");
            dlg.Filter = Exporter.OrderBy(m => m.Priority).ListStringCombine(m => m.Caption + @"|*" + m.DefaultExt, "|");
            dlg.FileName = this.breadcrumbNavigation1.Current.Text;
            if (this.breadcrumbNavigation1.Current.Path != null)
            {
                dlg.FileName = this.breadcrumbNavigation1.Current.Text;
            }
            if (dlg.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            // Exports the list's current ListViewItems with no filter.
            this.exportItems(dlg.FileName, this.ListViewItems, null);
        }

        private void contextExport_Hierachical_Click(object sender, EventArgs e)
        {
            // listView1.Tag is set to the loaded items in populateList; when it is a paged source
            // with more than 10000 records in total, the export is refused.
            if ((this.listView1.Tag as IPaginatedList) != null && (this.listView1.Tag as IPaginatedList).TotalCount > 10000)
            {
                WIN.MessageBox.Show(Texts._("Diese Datenquelle enthält zuviele Datensätze."));
                return;
            }
            var dlg = new SaveFileDialog();
            dlg.Title = Texts._("Alles exportieren");
            dlg.Filter = Exporter.OrderBy(m => m.Priority).ListStringCombine(m => m.Caption + @"|*" + m.DefaultExt, "|");
            dlg.FileName = this.breadcrumbNavigation1.Current.Text;
            if (dlg.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            // Walks the tree breadth first, starting at the current breadcrumb's path. Each
            // dequeued path is loaded with GetPopulateItems and each record is rendered into a new
            // ListViewItem. Every record for which OpenPath is enabled is queued as a further
            // path, so if the root holds folder F and record R, F's contents follow after F and R.
            var args = new PopulateListEventArgs();
            var populateListParams = this.breadcrumbNavigation1.Current.Tag as PopulateParams;
            var queue = new Queue<object>();
            queue.Enqueue(populateListParams.Path);

            args.ListViewItems = new List<ListViewItem>();
            while (queue.Count > 0)
            {
                var path = queue.Dequeue();
                var items = this.GetPopulateItems<object>(path, true);
                foreach (var item in items)
                {
                    var listViewItem = new ListViewItem();
                    this.OnListItem(listViewItem, item, args.Filter, args.Path, ListItemArgs.ListItemContext.List, false);
                    args.ListViewItems.Add(listViewItem);
                    // modeIsEnabled is called without ignoreLoading, so while a population is
                    // running (loading > 0) it returns false and no subfolders are followed.
                    if (this.modeIsEnabled(CRUDMode.OpenPath, new[] { item }))
                    {
                        queue.Enqueue(item);
                    }
                }
            }
            // Exports all collected items with no filter.
            this.exportItems(dlg.FileName, args.ListViewItems, null);
        }

        private void contextExportAll_Click(object sender, EventArgs e)
        {
            // Same 10000-record limit as the hierarchical export, checked against the paged source
            // in listView1.Tag.
            if ((this.listView1.Tag as IPaginatedList) != null && (this.listView1.Tag as IPaginatedList).TotalCount > 10000)
            {
                WIN.MessageBox.Show(Texts._("Diese Datenquelle enthält zuviele Datensätze."));
                return;
            }
            // The menu item's Tag carries the filter, which is handed on to exportItems and stored
            // in the export args.
            var filter = (sender as ToolStripMenuItem).Tag;
            var dlg = new SaveFileDialog();
            dlg.Title = Texts._("Alles exportieren");
            dlg.Filter = Exporter.OrderBy(m => m.Priority).ListStringCombine(m => m.Caption + @"|*" + m.DefaultExt, "|");
            dlg.FileName = this.breadcrumbNavigation1.Current.Text;
            if (dlg.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            var args = new PopulateListEventArgs();
            // Only the current level is exported; args here just gathers the rendered items and
            // the current breadcrumb path.
            var pl = this.breadcrumbNavigation1.Current.Tag as PopulateParams;
            args.Path = pl.Path;
            args.ListViewItems = new List<ListViewItem>();
            var items = this.GetPopulateItems<object>(true, 10000);
            foreach (var item in items)
            {
                var listViewItem = new ListViewItem();
                this.OnListItem(listViewItem, item, args.Filter, args.Path, ListItemArgs.ListItemContext.List, false);
                args.ListViewItems.Add(listViewItem);
            }
            this.exportItems(dlg.FileName, args.ListViewItems, filter);
        }

        private void refreshExport_Click(object sender, EventArgs e)
        {
            // Reloads the list with no particular record to select.
            this.Repopulate(null);
        }

        #endregion Events handling

        #region fill Listview

        /// <summary>
        /// BeginUpdate and EndUpdate stop redrawing while many items are added; inUpdate counts
        /// nested calls so other code can tell an update is running.
        /// </summary>
        private void beginUpdate()
        {
            this.listView1.BeginUpdate();
            this.inUpdate++;
        }

        private void endUpdate()
        {
            this.listView1.EndUpdate();
            // The counter is clamped at zero so an unmatched endUpdate cannot leave it negative.
            this.inUpdate--;
            if (this.inUpdate < 0)
            {
                this.inUpdate = 0;
            }
        }

        /// <summary>
        /// Shows a finished population on the UI thread; populateListInThread reaches it through
        /// Invoke when it ran on a worker thread. It gives UpdateColumns handlers the records first
        /// so they can adjust columns before any row is added. It then fills either the grid
        /// (worksheet) or the list, adds an empty-message row if nothing was found, refreshes
        /// enabled states and paging, releases the worker and hides the loading display.
        /// </summary>
        protected void populateList(PopulateListEventArgs args, TimeSpan timeNeeded)
        {
            if (UpdateColumns != null && args.Items != null)
            {
                UpdateColumns.Invoke(this, args.Items.ToArray(), this.Columns, new EventArgs());
            }

            // The selection index is saved before clearing so it can be restored once the new
            // items are in.
            var selectedIndex = this.saveSelection();
            this.listView1.Items.Clear();

            if (args.Worksheet != null && args.Aborted == false)
            {
                var ws = args.Worksheet;
                if (ws == null)
                {
                    return;
                }

                // Worksheet results go into dataGridView1 as a read-only, alternately shaded grid
                // with one grid column per worksheet column.
                this.dataGridView1.RowsDefaultCellStyle.BackColor = Color.White;
                this.dataGridView1.AlternatingRowsDefaultCellStyle.BackColor = Color.FromArgb(240, 240, 240);
                this.dataGridView1.CellBorderStyle = DataGridViewCellBorderStyle.None;
                this.dataGridView1.BackgroundColor = Color.White;
                this.dataGridView1.ReadOnly = true;
                this.dataGridView1.Rows.Clear();
                this.dataGridView1.ColumnCount = ws.Columns.Count;
                var j = 0;
                foreach (var c in ws.Columns)
                {
                    // A highlighted column's header is upper-cased in addition to getting the
                    // highlight colour.
                    this.dataGridView1.Columns[j].Name = c.Text;
                    if (c.Highlight)
                    {
                        this.dataGridView1.Columns[j].Name = c.Text.ToUpper();
                    }
                    this.dataGridView1.Columns[j].Width = c.Width;
                    if (c.TextAlign == HorizontalAlignment.Right)
                    {
                        this.dataGridView1.Columns[j].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleRight;
                        this.dataGridView1.Columns[j].DefaultCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
                    }
                    if (c.Bold)
                    {
                        this.dataGridView1.Columns[j].HeaderCell.Style.Font = new Font(this.dataGridView1.Font, FontStyle.Bold);
                        this.dataGridView1.Columns[j].DefaultCellStyle.Font = new Font(this.dataGridView1.Font, FontStyle.Bold);
                    }
                    if (c.Highlight)
                    {
                        // On the cell template, so each new cell has it: the rows' default
                        // colours win over the column's.
                        this.dataGridView1.Columns[j].CellTemplate.Style.BackColor = Color.Magenta;
                    }
                    j++;
                }
                foreach (var r in ws.Rows)
                {
                    // Each worksheet row's column values become the cells of one grid row, in
                    // column order.
                    this.dataGridView1.Rows.Add(r.Columns.ToArray());
                }
            }

            if (args.Items != null && args.Worksheet == null && args.Aborted == false)
            {
                this.beginUpdate();
                // Items were built on the worker thread and are only added here, inside a single
                // begin/endUpdate pair.
                foreach (var item in args.ListViewItems)
                {
                    this.listView1.Items.Add(item);
                    // The item whose Tag is the same object as args.Selected takes over the saved
                    // index; for example, if it is the third item added, selectedIndex becomes 2.
                    if (args.Selected != null && item.Tag == args.Selected)
                    {
                        selectedIndex = this.listView1.Items.Count - 1;
                    }
                }
                this.endUpdate();
                this.resetSelection(selectedIndex);
            }

            // Exactly one of the two views is visible: the grid for worksheet results and the list
            // otherwise.
            this.dataGridView1.Visible = args.Worksheet != null;
            this.listView1.Visible = args.Worksheet == null;

            // The empty-message row is only added when the list does not use checkboxes. Its text
            // goes into column EmptyColumnIndex when one is given, otherwise into the first
            // column.
            if (args.Aborted == false && !this.checkBoxes)
            {
                if (args.ListViewItems == null || args.ListViewItems.Count() == 0)
                {
                    var txt = args.EmptyMessage ?? Texts._("<Keine Einträge gefunden>");
                    var item = new ListViewItem();
                    if (args.EmptyColumnIndex != null)
                    {
                        item.SetText((int)args.EmptyColumnIndex, txt);
                    }
                    else
                    {
                        item.Text = txt;
                    }
                    this.listView1.Items.Add(item);
                }
            }

            // An aborted load leaves the previous Tag in place, so the export limits still refer
            // to the data last shown.
            if (args.Aborted == false)
            {
                this.listView1.Tag = args.Items;
            }

            this.updateEnabled();
            this.updatePages();

            // The worker reference is cleared under currentPopulateWorkerLock once the list has
            // been filled.
            lock (this.currentPopulateWorkerLock)
            {
                this.currentPopulateWorker = null;
            }
            this.hideLoading();
        }

        /// <summary>
        /// Fügt einen leeren Eintrag mit einer Meldung hinzu.
        /// </summary>
        public void AddEmptyItem(string message)
        {
            // The message item has no Tag and is added outside begin/endUpdate.
            var item = new ListViewItem();
            item.Text = message;
            this.listView1.Items.Add(item);
        }

        /// <summary>
        /// Runs a population described by the PopulateWorker passed in as data. The loading counter
        /// goes up first, so modeIsEnabled reports false until it goes down again. The worker's
        /// culture is copied onto this thread so localized texts and formatting match the UI.
        /// </summary>
        protected void populateListInThread(object data)
        {
            this.loading++;
            try
            {
                var worker = data as PopulateWorker;
                var param = worker.PopulateParams;
                Thread.CurrentThread.CurrentCulture = worker.CurrentCulture;
                Thread.CurrentThread.CurrentUICulture = worker.CurrentCulture;
                PopulateListEventArgs args = null;
                var timeNeeded = TimeSpan.FromMilliseconds(0);
                var pathOpened = false;
                // The breadcrumb caption and node are captured before the loop so an automatic
                // descent can extend the caption and write it back later on the UI thread.
                var breadCrumbCaption = this.breadcrumbNavigation1.Current.Text;
                var currentBreadCrumb = this.breadcrumbNavigation1.Current;
                // Each pass rebuilds the args from param; a pass that opens a path changes
                // param.Path, so the next pass loads that path.
                do
                {
                    pathOpened = false;
                    args = new PopulateListEventArgs();
                    args.InThread = param.InThread;
                    args.PageSize = this.pageSize;
                    args.PageIndex = param.PageIndex;
                    args.Search = param.Search;
                    args.Filter = param.Filter;
                    args.Path = param.Path;
                    args.Worksheet = param.Worksheet;
                    args.Pathes = this.breadcrumbNavigation1.Pathes;
                    args.AdvancedSearch = param.AdvancedSearch;
                    args.AbortSignal = worker.AbortSignal;
                    args.Refresh = worker.Refresh;
                    args.SortColumn = param.SortColumn;
                    args.SortOrder = param.SortOrder;
                    // Recents are initialised once through AddRecent with an empty key list when
                    // the feature is on but no recent set exists yet.
                    if (this.recentCheckboxes == null && this.recents)
                    {
                        this.AddRecent(new object[0]);
                    }
                    args.Recents = this.recentCheckboxes;
                    if (args.Filter is ListCheckboxes)
                    {
                        // A checkbox filter loads everything on one page whose size is the number
                        // of keys, at least 1: 25 keys give page size 25 and 0 keys give 1.
                        args.PageIndex = 0;
                        args.PageSize = Math.Max(1, (args.Filter as ListCheckboxes).Keys.Count);
                    }

                    // The time spent in the PopulateList handlers is measured and passed on to
                    // populateList.
                    var start = DateTime.Now;
                    this.OnPopulateList(args);
                    timeNeeded = DateTime.Now - start;

                    // a single entry that can only be opened is opened directly
                    if (this.autoOpenPath && args.Path != null && args.Items != null && args.Items.Count() == 1)
                    {
                        var single = new object[] { args.Items.First() };
                        // ignoreLoading must be true here, because loading is above zero on this
                        // thread and modeIsEnabled would otherwise always return false. The entry
                        // is opened only if OpenPath is its sole enabled action.
                        if (this.modeIsEnabled(CRUDMode.OpenPath, single, true)
                            && !this.modeIsEnabled(CRUDMode.Create, single, true)
                            && !this.modeIsEnabled(CRUDMode.Delete, single, true)
                            && !this.modeIsEnabled(CRUDMode.Update, single, true)
                            && !this.modeIsEnabled(CRUDMode.View, single, true))
                        {
                            // The entry is appended to the current breadcrumb's path list and
                            // becomes the new path for the next pass.
                            var pathes = new List<object>();
                            if (this.breadcrumbNavigation1.Current.Pathes != null)
                            {
                                pathes.AddRange(this.breadcrumbNavigation1.Current.Pathes);
                            }
                            pathes.Add(single[0]);
                            param.Path = single[0];
                            this.breadcrumbNavigation1.Current.Pathes = pathes.ToArray();

                            var pathItem = new ListViewItem();
                            this.OnListItem(pathItem, single[0], args.Filter, args.Path, ListItemArgs.ListItemContext.List, false);
                            // The caption grows by " » " and the entry's rendered text, so "Root"
                            // becomes "Root » Child"; a null caption gets no separator and becomes
                            // just "Child".
                            if (breadCrumbCaption != null)
                            {
                                breadCrumbCaption += " » ";
                            }
                            breadCrumbCaption += pathItem.Text;
                            pathOpened = true;
                        }
                    }
                } while (pathOpened && !worker.ShouldStop);

                // Worksheet rows are also treated as items, so list items are built for them as
                // well.
                if (args.Worksheet != null)
                {
                    args.Items = args.Worksheet.Rows;
                }

                if (!worker.ShouldStop)
                {
                    args.ListViewItems = new List<ListViewItem>();
                    if (args.Items != null)
                    {
                        foreach (var item in args.Items)
                        {
                            var listViewItem = new ListViewItem();
                            // Tag is set before OnListItem so handlers and later lookups can reach
                            // the record from the item.
                            listViewItem.Tag = item;
                            var itemArgs = this.OnListItem(listViewItem, item, args.Filter, args.Path, ListItemArgs.ListItemContext.List, args.Recent);
                            if (args.Recent)
                            {
                                listViewItem.SetRecent(true);
                            }
                            if (param.CheckBoxes != null)
                            {
                                // An item is checked when the key returned by OnListItem is among
                                // the checkbox keys.
                                listViewItem.Checked = param.CheckBoxes.Keys.Contains(itemArgs.Key);
                            }
                            args.ListViewItems.Add(listViewItem);
                            // A stop request ends the loop early; the partial list is then
                            // discarded because Aborted is set from the same flag.
                            if (worker.ShouldStop)
                            {
                                break;
                            }
                        }
                    }
                }

                // loading is lowered before dispatching, so the updateEnabled calls in
                // populateList see the new state.
                this.loading--;
                args.Aborted = worker.ShouldStop;
                if (!args.Aborted)
                {
                    // When running on a worker thread, the UI work is marshalled with Invoke onto
                    // the thread of param.listView, unless that control is already disposed. It
                    // fills the list, restores param.Selection and the checkboxes, updates the
                    // breadcrumb caption only if it changed, and finally calls the worker's
                    // Finished callback.
                    if (args.InThread)
                    {
                        Action finish = () =>
                        {
                            this.populateList(args, timeNeeded);
                            this.resetSelection(param.Selection);
                            this.updateCheckBoxes();
                            this.updateEnabled();
                            if (currentBreadCrumb.Text != breadCrumbCaption)
                            {
                                currentBreadCrumb.Text = breadCrumbCaption;
                            }
                            if (worker.Finished != null)
                            {
                                worker.Finished.Invoke();
                            }
                        };
                        if (!param.listView.HasBeenDisposed())
                        {
                            param.listView.Invoke(finish);
                        }
                    }
                    else
                    {
                        // Not in a thread, so populateList runs directly on the calling thread.
                        this.populateList(args, timeNeeded);
                    }
                }
            }
            catch (Exception ex)
            {
                // On failure the error is logged and reported, and hiding the loading display is
                // marshalled to the list's UI thread.
                this.loading--;
                this.log.Error(Texts._("Fehler beim Laden der Listview"), ex);
                ExceptionHandler.Error(Texts._("Fehler beim Laden der Listview"), ex);
                Action hide = () =>
                {
                    this.hideLoading();
                };
                if (!this.listView1.HasBeenDisposed())
                {
                    this.listView1.Invoke(hide);
                }
            }
        }

        #endregion Populate Listview

        #region Modes

        /// <summary>
        /// Checks against the current selection and reports false while a population is loading.
        /// </summary>
        protected virtual bool modeIsEnabled(CRUDMode mode)
        {
            return this.modeIsEnabled(mode, this.SelectedDataItems, false);
        }

        /// <summary>
        /// In the designer every mode is enabled. Otherwise read-only mode or an invisible mode
        /// disables it, and the selection count then decides. Delete needs one record, or several
        /// with multiDelete. OpenPath needs exactly one. Update and View need one, or several with
        /// multiSelect. Create and any other mode stay enabled regardless of selection: with
        /// nothing selected, only those remain enabled.
        /// </summary>
        protected virtual bool modeIsEnabled(CRUDMode mode, object[] selectedDataItems, bool ignoreLoading = false)
        {
            if (this.DesignMode)
            {
                return true;
            }
            if (!ignoreLoading && this.loading > 0)
            {
                return false;
            }

            var args = new ModeEventArgs();
            args.ToolStrip = this.toolStrip1;
            args.Enabled = mode != CRUDMode.OpenPath;
            args.Pathes = this.breadcrumbNavigation1.Pathes;
            if (this.readOnly || !this.modeIsVisible(mode, selectedDataItems))
            {
                args.Enabled = false;
            }
            else
            {
                switch (mode)
                {
                    case CRUDMode.Delete:
                        args.Enabled = selectedDataItems.Length == 1 || (this.multiDelete && selectedDataItems.Length > 1);
                        break;
                    case CRUDMode.OpenPath:
                        args.Enabled = selectedDataItems.Length == 1;
                        break;
                    case CRUDMode.Update:
                    case CRUDMode.View:
                        args.Enabled = selectedDataItems.Length == 1 || (this.multiSelect && selectedDataItems.Length > 1);
                        break;
                }
            }

            // UpdateMode handlers are only asked when the mode is still enabled, so they can
            // switch it off; for a visible mode they have already been called once from
            // modeIsVisible.
            if (args.Enabled)
            {
                this.OnUpdateMode(mode, args, selectedDataItems);
            }
            return args.Enabled;
        }

        protected virtual bool modeIsVisible(CRUDMode mode)
        {
            // Visibility for the current selection.
            return this.modeIsVisible(mode, this.SelectedDataItems);
        }

        protected virtual void OnUpdateMode(CRUDMode mode, ModeEventArgs args, object[] data)
        {
            // Used by both the visibility and the enabled check; handlers change the Visible or
            // Enabled value in args.
            if (UpdateMode != null)
            {
                UpdateMode.Invoke(this, mode, args, data);
            }
        }

        protected virtual bool modeIsVisible(CRUDMode mode, object[] selectedDataItems)
        {
            // A mode is shown when a handler for it is attached or the list edits inplace; View
            // also counts a ViewDialog. Modes without a case, such as OpenPath, stay visible
            // unless an UpdateMode handler hides them.
            if (this.DesignMode)
            {
                return true;
            }

            var args = new ModeEventArgs();
            args.ToolStrip = this.toolStrip1;
            args.Visible = true;
            args.Pathes = this.breadcrumbNavigation1.Pathes;
            switch (mode)
            {
                case CRUDMode.Delete:
                    args.Visible = DeleteData != null || this.Inplace;
                    break;
                case CRUDMode.Update:
                    args.Visible = UpdateData != null || this.Inplace;
                    break;
                case CRUDMode.Create:
                    args.Visible = CreateData != null || this.Inplace;
                    break;
                case CRUDMode.View:
                    args.Visible = ViewData != null || this.ViewDialog != null;
                    break;
            }

            if (args.Visible)
            {
                this.OnUpdateMode(mode, args, selectedDataItems);
            }
            return args.Visible;
        }

        #endregion Modes

        #region Event raising

        protected virtual void OnUpdateEnabled()
        {
            // Raises UpdateEnabled when a handler is attached.
            if (UpdateEnabled != null)
            {
                UpdateEnabled.Invoke(this, new EventArgs());
            }
        }

        protected virtual void OnPopulateToolStrip(ToolStrip toolStrip)
        {
            // Lets handlers add items to the given tool strip.
            if (PopulateToolStrip != null)
            {
                PopulateToolStrip.Invoke(this, toolStrip);
            }
        }

        protected virtual void OnPopulateContextMenu(ContextMenuStrip contextMenuStrip, object[] data)
        {
            // Lets handlers add entries to the context menu for the given records.
            if (PopulateContextMenu != null)
            {
                PopulateContextMenu.Invoke(this, contextMenuStrip, data);
            }
        }

        public virtual void OnListExport(object data, ListExportEventArgs args)
        {
            // exportItems calls this with data null and args collecting extra export columns,
            // widths and data.
            if (ListExport != null)
            {
                ListExport.Invoke(this, data, args);
            }
        }

        #endregion Event raising
    }
}
