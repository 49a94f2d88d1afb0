/*
 * Handles the check-box-list toolbar actions, the data grid's mouse and formatting events, the
 * immediate-search timer and disposal for the list control. The import handler reads a text file
 * and runs each non-empty line as a search through OnPopulateList. OnListItem turns a unique match
 * into a key, which is added to the selected ListCheckboxes. It then saves the keys when a key
 * store exists, refreshes the check-box and enabled state, and repopulates with the current
 * breadcrumb parameters. Grid rows map to ListViewItems by index, so grid clicks select the
 * matching list item before a context menu or activation runs.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SELTARIX.Components.Classes;
using SELTARIX.Library;
using SELTARIX.Library.Extensions;
using SELTARIX.Locale;
using PagedList;
using SELTARIX.Components.Args;
using System.Linq;
using SELTARIX.Components.Interfaces;
using System.Runtime.InteropServices;
using System.Drawing;
using SELTARIX.Library.Classes;
using System.Security;

namespace SELTARIX.Components.Components
{
    public partial class CRUDListView : UserControl, IModifyable
    {
        private void toolStripButton2_Click_1(object sender, EventArgs e)
        {
            var cb = cbCheckBoxes.SelectedItem as ListCheckboxes;
            // Asks for confirmation naming the selected check-box list, and returns early on
            // anything but Yes.
            if (MessageBox.Show(Texts.Format("Wirklich alle wählen in {0}", cb.Name), Texts._("Frage"), MessageBoxButtons.YesNo) != DialogResult.Yes) return;
            CheckAllAsync();
        }

        private void searchTextBox_KeyUp(object sender, KeyEventArgs e)
        {
        }

        private void toolStripButton2_Click_2(object sender, EventArgs e)
        {
            var checkBoxes = cbCheckBoxes.SelectedItem as ListCheckboxes;

            // Imported selections are plain text files with one search term per line.
            var dlg = new System.Windows.Forms.OpenFileDialog();
            dlg.Title = Texts._("Auswahl importieren");
            dlg.Filter = Texts._("Auswahl") + "|*.txt";
            if (dlg.ShowDialog() != DialogResult.OK) return;

            string[] lines = null;
            try
            {
                lines = System.IO.File.ReadAllLines(dlg.FileName);
            }
            catch
            {
                // Any read failure, such as the file being locked by another program, ends the
                // import with a message and changes nothing.
                MessageBox.Show(Texts._("Konnte Datei nicht laden. Excel noch offen?"));
                return;
            }

            // Copies the current breadcrumb parameters so the per-line searches below don't alter
            // the navigation state.
            var pp = new PopulateParams(this.breadcrumbNavigation1.Current.Tag as PopulateParams);

            var args = new PopulateListEventArgs();
            args.InThread = false;
            // Page size 10 is enough to tell whether a term matches exactly one item.
            args.PageSize = 10;
            args.PageIndex = 0;
            args.Search = pp.Search;
            args.Filter = pp.Filter;
            args.Path = pp.Path;
            args.Pathes = breadcrumbNavigation1.Pathes;
            args.AdvancedSearch = pp.AdvancedSearch;
            args.AbortSignal = new SELTARIX.Library.Signal();
            args.SortColumn = pp.SortColumn;
            args.SortOrder = pp.SortOrder;
            // Marks the populate call as an import so the handler can tell it apart from normal
            // list loading.
            args.Context = PopulateListEventArgs.PopulateContext.Import;

            var notFounds = new List<string>();

            var form = this.FindForm();

            // Runs the callback once per non-empty line under a progress display with the given
            // title and icon.
            Do<string>(form, lines.Where(l => !String.IsNullOrEmpty(l)).ToArray(), Texts._("Importvorgang läuft"), "thumbs_o_up", (deferred) =>
            {
                deferred.Do((search, progress) =>
                {
                    // Uses only the first field of a tab- or comma-separated line, checking tabs
                    // first: "1234\tFoo" and "1234,Foo" both search "1234".
                    args.Search = search.Contains("\t") ? search.Split('\t')[0] : search.Contains(",") ? search.Split(',')[0] : search;
                    // Clears the previous line's results so OnPopulateList fills them fresh for
                    // this term.
                    args.Items = null;
                    args.ListViewItems = null;

                    progress.Status(search);
                    OnPopulateList(args);

                    // Only an exact single match is accepted; zero or several matches put the line
                    // on the not-found list.
                    if (args.Items.Count() == 1)
                    {
                        var newListViewItem = new ListViewItem();
                        var listItemArgs = OnListItem(newListViewItem, args.Items.First(), args.Filter, args.Path, ListItemArgs.ListItemContext.List, false);
                        // Items for which OnListItem yields no key are skipped without being
                        // reported as not found.
                        if (listItemArgs.Key != null)
                            checkBoxes.Keys.Add(listItemArgs.Key);
                    }
                    else
                    {
                        notFounds.Add(search);
                    }

                    return true;
                });
            });

            // Lists every unmatched line, comma-separated, in a single message after the import.
            if (notFounds.Any())
                MessageBox.Show(Texts.Format("Es wurden {0} nicht gefunden: {1}", notFounds.Count, Library.Strings.ListStringCombine(notFounds, m => m, ", ")));

            // Keys are persisted only when a key store is set; otherwise they live just in memory.
            if (keyStore != null)
                checkBoxes.Save(keyStore);
            updateCheckBoxes();
            updateEnabled();


            // Repopulates with the current parameters plus the selected check-box list and filter
            // so the imported checks appear.
            var c = this.breadcrumbNavigation1.Current.Tag as PopulateParams;
            c.CheckBoxes = this.cbCheckBoxes.SelectedItem as ListCheckboxes;
            c.Filter = this.Filter;
            Populate(c, false, null);
        }

        public ListView Wrapped()
        {
            return this.listView1;
        }

        private void tmrImmediateSearch_Tick(object sender, EventArgs e)
        {
            // Disables the timer under a lock so the tick triggers a single search, which then
            // runs through button1_Click.
            lock (this.tmrImmediateSearch)
            {
                tmrImmediateSearch.Enabled = false;
            }
            this.button1_Click(sender, e);
        }

        private void dataGridView1_CellMouseDown(object sender, DataGridViewCellMouseEventArgs e)
        {
        }

        private void dataGridView1_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                // Grid row indexes are used directly as indexes into ListViewItems.
                var hti = dataGridView1.HitTest(e.X, e.Y);
                if (hti != null && hti.RowIndex >= 0)
                {
                    var item = ListViewItems[hti.RowIndex];
                    // Right-clicking an unselected row selects it, clearing other selections
                    // unless MultiSelect is on, so the menu acts on that row.
                    if (item == null || !item.Selected)
                    {
                        if (!MultiSelect) listView1.SelectedIndices.Clear();
                        if (item != null) 
                            item.Selected = true;
                    }
                }
                var menu = createContextMenu(e.Location, true);
                // The menu appears only when createContextMenu produced at least one entry.
                if (menu.Items.Count > 0)
                    menu.Show(sender as Control, e.Location);
            }
        }

        private void toolStripButton2_Click_3(object sender, EventArgs e)
        {
            var cb = cbCheckBoxes.SelectedItem as ListCheckboxes;
            if (MessageBox.Show(Texts.Format("Wirklich alle Auswahlen umkehren in {0}", cb.Name), Texts._("Frage"), MessageBoxButtons.YesNo) != DialogResult.Yes) return;
            // Inverts the checks of the selected check-box list after confirmation.
            ToogleAllAsync();
        }

        private void dataGridView1_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            var dgv = (sender as DataGridView);
            if (e.RowIndex < 0 || e.ColumnIndex < 0) return;
            // Grid cells hold WorksheetColumn values; header flags are applied before row flags.
            var column = dgv.Rows[e.RowIndex].Cells[e.ColumnIndex].Value as WorksheetColumn;
            if (column != null && column.Header != null && column.Header.Bold)
                e.CellStyle.Font = new Font(dgv.DefaultCellStyle.Font, FontStyle.Bold);
            if (column != null && column.Header != null && column.Header.Italic)
                e.CellStyle.Font = new Font(dgv.DefaultCellStyle.Font, FontStyle.Italic);
            if (column != null && column.Header != null && column.Header.Highlight)
                e.CellStyle.BackColor = Color.FromArgb(250, 250, 250);
            if (column != null && column.Row != null && column.Row.Bold)
                e.CellStyle.Font = new Font(dgv.DefaultCellStyle.Font, FontStyle.Bold);
            if (column != null && column.Row != null && column.Row.Italic)
                e.CellStyle.Font = new Font(dgv.DefaultCellStyle.Font, FontStyle.Italic);
            if (column != null && column.Row != null)
            {
                if (column.Row.ForeColor.HasValue)
                    e.CellStyle.ForeColor = column.Row.ForeColor.Value;
            }
        }

        private void dataGridView1_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 0) return;
            // Ignores clicks on headers and on cells without a value.
            var theCell = (sender as DataGridView).Rows[e.RowIndex].Cells[e.ColumnIndex];
            if (theCell == null || theCell.Value == null) return;
            var wsc = theCell.Value as WorksheetColumn;
            var item = wsc.Row;
            if (item == null) return;
            // Records the clicked column on its row, then selects only that row and activates it
            // as if the list item had been activated.
            item.ActiveColumn = (theCell.Value as WorksheetColumn);

            this.SelectAll(new object[] { item }, true);
            this.listView1_ItemActivate(sender, e);
        }

        /// <summary>
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer's component container before the base control.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
