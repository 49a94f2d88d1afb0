using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SELTARIX.Library;
using SELTARIX.Library.Classes;
using SELTARIX.Locale;
using SELTARIX.Components.Args;
using SELTARIX.Components.Classes;
using SELTARIX.Components.Forms;
using SELTARIX.Components.Interfaces;
using static SELTARIX.Components.Classes.Types;

namespace SELTARIX.Components.Components
{
    /// <summary>
    /// The public CRUD operations of the list, which the other parts call and none of them holds:
    /// written from their callers, after CRUDTable's members of the same names.
    /// </summary>
    public partial class CRUDListView
    {
        #region Data of the items

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public object CurrentPath
        {
            get { return breadcrumbNavigation1.CurrentPath; }
            set { breadcrumbNavigation1.CurrentPath = value; }
        }

        /// <summary>
        /// All items shown, the placeholder row included.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public ListViewItem[] ListViewItems
        {
            get { return listView1.Items.Cast<ListViewItem>().ToArray(); }
        }

        /// <summary>
        /// The selected items that hold a record (the placeholder row has no Tag).
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public ListViewItem[] SelectedItems
        {
            get { return listView1.SelectedItems.Cast<ListViewItem>().Where(m => m.Tag != null).ToArray(); }
        }

        /// <summary>
        /// True when no item holds a record.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public bool Empty
        {
            get { return !listView1.Items.Cast<ListViewItem>().Any(m => m.Tag != null); }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public object[] SelectedDatas
        {
            get { return SelectedItems.Select(m => getDataFromListItem(m, GetDataArgs.GetDataContext.Datas)).ToArray(); }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public object SelectedData
        {
            get { return SelectedDatas.FirstOrDefault(); }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public object[] SelectedDataItems
        {
            get { return SelectedItems.Select(m => m.Tag).ToArray(); }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public object[] CheckedDatas
        {
            get { return listView1.CheckedItems.Cast<ListViewItem>().Where(m => m.Tag != null).Select(m => getDataFromListItem(m, GetDataArgs.GetDataContext.Datas)).ToArray(); }
        }

        /// <summary>
        /// Writes the search panel's inputs into its data array; element 0 is the advanced search
        /// handed to PopulateList, null when there is none.
        /// </summary>
        protected object getAdvancedSearch()
        {
            var data = pnlAdvancedSearch.Tag as object[];
            onUpdateVarSearchPanel(UpdateDirection.Write, ref data);
            return data == null ? null : data[0];
        }

        /// <summary>
        /// The record behind an item, through GetData when a handler is set.
        /// </summary>
        public object getDataFromListItem(ListViewItem item, GetDataArgs.GetDataContext context)
        {
            if (GetData != null && item.Tag != null)
                return GetData(this, DataDirection.FromListItem, item.Tag, new GetDataArgs { Context = context });
            return item.Tag;
        }

        protected object getDataToListItem(object o)
        {
            if (GetData != null)
                return GetData(this, DataDirection.ToListItem, o, new GetDataArgs());
            return o;
        }

        private ListViewItem itemOf(object data)
        {
            return listView1.Items.Cast<ListViewItem>().FirstOrDefault(m => m.Tag == data);
        }

        private CRUDEventArgs newArgs()
        {
            return new CRUDEventArgs { Path = breadcrumbNavigation1.Current.Path, Pathes = breadcrumbNavigation1.Pathes };
        }

        /// <summary>
        /// Shows a handler's failure: a fixed message for the exception types in
        /// ExceptionMessages, otherwise the error is logged and reported.
        /// </summary>
        private void reportError(string text, CRUDEventArgs args)
        {
            if (args.Exception != null && ExceptionMessages.ContainsKey(args.Exception.GetType()))
            {
                MessageBox.Show(ExceptionMessages[args.Exception.GetType()]);
                return;
            }
            log.Error(text + args.Error, args.Exception);
            ExceptionHandler.Error(text + args.Error, args.Exception);
        }

        void value_Reload(object sender, EventArgs e)
        {
            Preview();
        }

        protected void updateSums()
        {
            foreach (var sum in sumsFuncs)
                sum.Key.Text = sum.Value(SelectedDatas);
        }

        #endregion

        #region Populate

        /// <summary>
        /// Lists a page of the current path with the current filter and advanced search; finished
        /// runs once the list shows it.
        /// </summary>
        public void Populate(int pageIndex = 0, string search = null, bool inThread = true, bool refresh = false, Action finished = null)
        {
            checkParentForm();
            asyncQueued.Clear();

            if (showSearch && inputTable1.Inputs.Count == 0)
                onPopulateSearchPanel();

            var pp = breadcrumbNavigation1.Current.Tag as PopulateParams;
            var param = new PopulateParams
            {
                PageIndex = pageIndex,
                Search = String.IsNullOrEmpty(search) ? null : ClearSearchText ? Strings.ClearTextForSearch(search, '*') : search,
                listView = this,
                InThread = inThread,
                Filter = Filter,
                AdvancedSearch = getAdvancedSearch(),
                Path = CurrentPath,
                // The sort column stays when the page or the search changes.
                SortColumn = pp != null ? pp.SortColumn : null,
                SortOrder = pp != null ? pp.SortOrder : SortOrder.Ascending,
                CheckBoxes = cbCheckBoxes.SelectedItem as ListCheckboxes
            };

            Populate(param, refresh, finished);
        }

        /// <summary>
        /// Lists the page described by populateParams, in a worker thread when InThread is set;
        /// finished runs once the list shows it. The params stay on the current breadcrumb, so
        /// paging, sorting and Repopulate reuse them.
        /// </summary>
        public void Populate(PopulateParams populateParams, bool refresh = false, Action finished = null)
        {
            if (hierarchical)
                getImageList();

            breadcrumbNavigation1.Current.Tag = populateParams;

            var data = (populateParams.AdvancedSearch != null ? new object[] { populateParams.AdvancedSearch } : pnlAdvancedSearch.Tag) as object[];
            onUpdateVarSearchPanel(UpdateDirection.Read, ref data);

            if (PopulateList == null)
                return;

            OnBeforePopulateList(populateParams);
            showLoading(true);

            var worker = new PopulateWorker(populateParams) { Refresh = refresh, Finished = finished };
            if (populateParams.InThread)
            {
                // Invoke from the worker needs the window handle.
                if (!IsHandleCreated)
                    CreateHandle();
                lock (currentPopulateWorkerLock)
                {
                    if (currentPopulateWorker != null)
                        currentPopulateWorker.RequestStop();
                    currentPopulateWorker = worker;
                }
                worker.Start(populateListInThread);
            }
            else
            {
                populateListInThread(worker);
                if (finished != null)
                    finished();
            }
        }

        protected void OnBeforePopulateList(PopulateParams populateParams)
        {
            if (BeforePopulateList == null)
                return;
            var args = new PopulateListEventArgs
            {
                InThread = populateParams.InThread,
                PageSize = pageSize,
                PageIndex = populateParams.PageIndex,
                Filter = populateParams.Filter,
                Path = populateParams.Path,
                Search = populateParams.Search,
                Pathes = breadcrumbNavigation1.Pathes,
                AdvancedSearch = populateParams.AdvancedSearch,
                SortColumn = populateParams.SortColumn,
                SortOrder = populateParams.SortOrder
            };
            BeforePopulateList(this, args);
        }

        /// <summary>
        /// Loads the records of the current list through PopulateList on the calling thread, in
        /// chunks of at most 500: with all every page up to maxCount, else the current page.
        /// </summary>
        public IEnumerable<T> GetPopulateItems<T>(bool all = true, int maxCount = 1000) where T : class
        {
            return getPopulateItems<T>((breadcrumbNavigation1.Current.Tag as PopulateParams).Path, listView1.Tag as IPaginatedList, all, maxCount);
        }

        /// <summary>
        /// The same for the given path.
        /// </summary>
        public IEnumerable<T> GetPopulateItems<T>(object path, bool all = true) where T : class
        {
            return getPopulateItems<T>(path, listView1.Tag as IPaginatedList, all, 1000);
        }

        private T[] getPopulateItems<T>(object path, IPaginatedList pl, bool all, int maxCount) where T : class
        {
            var pp = breadcrumbNavigation1.Current.Tag as PopulateParams;
            // Without pages one request of up to 1000 records is made.
            int count = Math.Min(maxCount, pl == null ? 1000 : all ? pl.TotalCount : pl.PageSize);

            var args = new PopulateListEventArgs
            {
                InThread = false,
                PageSize = Math.Max(1, Math.Min(500, count)),
                PageIndex = all || pl == null ? 0 : pl.PageIndex,
                Search = pp.Search,
                Filter = pp.Filter,
                Path = path,
                Pathes = breadcrumbNavigation1.Pathes,
                AdvancedSearch = pp.AdvancedSearch,
                ListViewItems = new List<ListViewItem>(),
                AbortSignal = new Signal(),
                SortColumn = pp.SortColumn,
                SortOrder = pp.SortOrder
            };

            var items = new List<T>();
            while (true)
            {
                OnPopulateList(args);
                var page = args.Items == null ? new T[0] : args.Items.Cast<T>().ToArray();
                items.AddRange(page);
                if (pl == null || page.Length == 0 || items.Count >= count || !(args.Items is IPaginatedList) || !(args.Items as IPaginatedList).HasNextPage)
                    break;
                args.PageIndex++;
            }
            return items.ToArray();
        }

        public void NextPage()
        {
            var pl = listView1.Tag as IPaginatedList;
            if (pl == null || !pl.HasNextPage)
                return;
            (breadcrumbNavigation1.Current.Tag as PopulateParams).PageIndex++;
            // Enabled again when the new page arrives, so fast clicks skip no page.
            ButtonNextPage.Enabled = false;
            Populate(breadcrumbNavigation1.Current.Tag as PopulateParams, false);
        }

        public void PreviousPage()
        {
            var pl = listView1.Tag as IPaginatedList;
            if (pl == null || !pl.HasPreviousPage)
                return;
            (breadcrumbNavigation1.Current.Tag as PopulateParams).PageIndex--;
            ButtonPrevPage.Enabled = false;
            Populate(breadcrumbNavigation1.Current.Tag as PopulateParams, false);
        }

        private void gotoPage(IPaginatedList paginatedList)
        {
            using (var dialog = new FormInputDialog())
            {
                var page = dialog.Execute(Texts._("Seite"), "");
                if (String.IsNullOrEmpty(page))
                    return;
                int i;
                // Pages are entered from 1.
                if (!int.TryParse(page, out i) || i < 1 || i > paginatedList.TotalPages)
                {
                    MessageBox.Show(Texts._("Die eingegebene Seitenzahl ist ungültig."));
                    return;
                }
                var pp = breadcrumbNavigation1.Current.Tag as PopulateParams;
                pp.PageIndex = i - 1;
                Populate(pp, false);
            }
        }

        #endregion

        #region Paths

        /// <summary>
        /// Opens the selected record as a new level of a hierarchical list.
        /// </summary>
        public bool OpenPath()
        {
            if (SelectedItems.Length == 0 || !hierarchical)
                return false;

            (breadcrumbNavigation1.Current.Tag as PopulateParams).Selection = saveSelection();
            openPath(SelectedDataItems[0]);
            return true;
        }

        private void openPath(object path)
        {
            var li = new ListViewItem();
            OnListItem(li, path, Filter, CurrentPath, ListItemArgs.ListItemContext.Breadcrumb);

            var b = new Breadcrumb();
            b.Text = li.Text;
            b.Path = path;
            b.PopulateMenuStrip += breadcrumbNavigation1_PopulateMenuStrip;
            breadcrumbNavigation1.Controls.Add(b);
            Focus();

            Populate();
        }

        public void PrevPath()
        {
            breadcrumbNavigation1.PrevPath();
        }

        /// <summary>
        /// Asks for a path and opens it word by word: each word, searched under the path opened
        /// so far, must find exactly one record.
        /// </summary>
        private void diveIntoPath()
        {
            string path;
            using (var dialog = new FormInputDialog())
                path = dialog.Execute(Texts._("Pfad öffnen"), "");
            if (String.IsNullOrEmpty(path))
                return;
            foreach (var word in path.Split(' '))
            {
                var args = new PopulateListEventArgs { InThread = false, PageSize = pageSize, Search = word, Filter = Filter, Path = CurrentPath, Pathes = breadcrumbNavigation1.Pathes, AbortSignal = new Signal() };
                OnPopulateList(args);
                if (args.Items == null || args.Items.Count() != 1)
                {
                    MessageBox.Show(Texts._("Pfad konnte nicht komplett aufgelöst werden"));
                    return;
                }
                openPath(args.Items.First());
            }
        }

        #endregion

        #region CRUD

        /// <summary>
        /// Legt einen Eintrag an: data (null lets BeginMode or the dialog give the record) goes
        /// through the Create dialog and CreateData; the result is added to the list and selected.
        /// </summary>
        public bool Create(object data, object tag)
        {
            if (inMode[(int)CRUDMode.Create] || inMode[(int)CRUDMode.Update])
                return false;

            var datas = new object[] { data };
            var context = new Dictionary<object, object>();
            if (!OnBeginMode(CRUDMode.Create, datas, context))
                return false;

            inMode[(int)CRUDMode.Create] = true;
            ListViewItem inplaceItem = null;
            try
            {
                // An in-place dialog lies over a new row at the end of the list.
                if (UpdateVarInplace != null && Inplace)
                {
                    inplaceItem = listView1.Items.Add("");
                    inplaceItem.EnsureVisible();
                }

                IDialog dialog;
                try
                {
                    dialog = getDialog(datas, CRUDMode.Create, inplaceItem, tag);
                }
                catch (Exception)
                {
                    MessageBox.Show(Texts._("Funktion kann bei diesen Daten nicht verwendet werden."));
                    return false;
                }

                var newdata = dialog.Execute(CRUDMode.Create, datas);
                if (newdata == null)
                    return false;

                var args = newArgs();
                var added = new List<object>();
                foreach (var o in newdata)
                {
                    if (!OnCreateData(o, args))
                    {
                        reportError(Texts._("Fehler beim Anlegen: "), args);
                        break;
                    }
                    var item = inplaceItem ?? new ListViewItem();
                    inplaceItem = null;
                    if (item.ListView == null)
                    {
                        // The "no entries" row goes when the first record comes.
                        if (Empty)
                            listView1.Items.Clear();
                        listView1.Items.Add(item);
                    }
                    OnListItem(item, o, Filter, CurrentPath, ListItemArgs.ListItemContext.List);
                    added.Add(item.Tag);
                }
                if (added.Count == 0)
                    return false;

                SelectAll(added.ToArray(), true, true);
                OnModified();
                Focus();
                return true;
            }
            catch (Exception exp)
            {
                log.Error(Texts._("Fehler beim Anlegen"), exp);
                ExceptionHandler.Error(Texts._("Fehler beim Anlegen"), exp);
                return false;
            }
            finally
            {
                if (inplaceItem != null)
                    listView1.Items.Remove(inplaceItem);
                inMode[(int)CRUDMode.Create] = false;
                OnEndMode(CRUDMode.Create, datas, context);
                updateEnabled();
            }
        }

        /// <summary>
        /// Bearbeitet die selektierten Einträge im dialog (null: the list's dialog for Update).
        /// UpdateData saves the result, which is shown in the items; a cancelled dialog raises
        /// UndoData.
        /// </summary>
        public bool Edit(IDialog dialog, bool activated, bool explcit)
        {
            var items = SelectedItems;
            if (items.Length == 0 || inMode[(int)CRUDMode.Create] || inMode[(int)CRUDMode.Update])
                return false;

            var data = items.Select(m => getDataFromListItem(m, GetDataArgs.GetDataContext.Update)).ToArray();
            var context = new Dictionary<object, object>();
            if (!OnBeginMode(CRUDMode.Update, data, context, activated, explcit))
                return false;

            // Set before the dialog opens, so Enter cannot start a second edit.
            inMode[(int)CRUDMode.Update] = true;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                if (dialog == null)
                {
                    try
                    {
                        dialog = getDialog(data, CRUDMode.Update, items[0]);
                    }
                    catch (Exception)
                    {
                        MessageBox.Show(Texts._("Funktion kann bei diesen Daten nicht verwendet werden."));
                        return false;
                    }
                }

                var newdata = dialog.Execute(CRUDMode.Update, data);
                var args = newArgs();
                args.Item = items[0];
                if (newdata == null)
                {
                    if (!OnUndoData(data, args))
                        reportError(Texts._("Fehler beim Aktualisieren: "), args);
                    return false;
                }
                if (!OnUpdateData(newdata, args))
                {
                    reportError(Texts._("Fehler beim Aktualisieren: "), args);
                    return false;
                }
                // The i-th record returned is shown in the i-th selected item.
                for (var i = 0; i < newdata.Length && i < items.Length; i++)
                    OnListItem(items[i], newdata[i], Filter, args.Path, ListItemArgs.ListItemContext.List);
                OnModified();
                Focus();
                return true;
            }
            catch (Exception exp)
            {
                log.Error(Texts._("Fehler beim Aktualisieren"), exp);
                ExceptionHandler.Error(Texts._("Fehler beim Aktualisieren"), exp);
                return false;
            }
            finally
            {
                inMode[(int)CRUDMode.Update] = false;
                Cursor.Current = Cursors.Default;
                OnEndMode(CRUDMode.Update, data, context);
                updateEnabled();
            }
        }

        /// <summary>
        /// Zeigt die selektierten Einträge: through ViewData when it is handled, else in the
        /// dialog (null: the ViewDialog or the list's dialog for View).
        /// </summary>
        public bool View(IDialog dialog)
        {
            var items = SelectedItems;
            if (!modeIsEnabled(CRUDMode.View) || items.Length == 0 || inMode[(int)CRUDMode.View])
                return false;

            var data = items.Select(m => getDataFromListItem(m, GetDataArgs.GetDataContext.View)).ToArray();
            var context = new Dictionary<object, object>();
            if (!OnBeginMode(CRUDMode.View, data, context))
                return false;

            inMode[(int)CRUDMode.View] = true;
            try
            {
                if (ViewData != null)
                    OnViewData(data, newArgs());
                else
                    (dialog ?? getDialog(data, CRUDMode.View, items[0])).Execute(CRUDMode.View, data);
                Focus();
                return true;
            }
            catch (Exception exp)
            {
                log.Error(Texts._("Fehler beim Anzeigen"), exp);
                ExceptionHandler.Error(Texts._("Fehler beim Anzeigen"), exp);
                return false;
            }
            finally
            {
                inMode[(int)CRUDMode.View] = false;
                OnEndMode(CRUDMode.View, data, context);
            }
        }

        /// <summary>
        /// Hands the given records (null: the selected ones) to DataActivated. False without a
        /// handler or when it cancels, so an activated item is edited or viewed instead.
        /// </summary>
        public bool Activate(object[] data)
        {
            if (DataActivated == null)
                return false;
            if (data == null)
                data = SelectedItems.Select(m => getDataFromListItem(m, GetDataArgs.GetDataContext.Activate)).ToArray();
            if (data.Length == 0)
                return false;

            var args = newArgs();
            DataActivated(this, data, args);
            if (args.Cancel)
                return false;
            Focus();
            return true;
        }

        /// <summary>
        /// Löscht die selektierten Einträge, after asking when message is set. DeleteData deletes
        /// the records; on success their items leave the list.
        /// </summary>
        public bool Delete(bool message)
        {
            var items = SelectedItems;
            if (items.Length == 0 || inMode[(int)CRUDMode.Delete])
                return false;

            if (message && MessageBox.Show(Texts._("Markierte Einträge wirklich löschen?"), Texts._("Frage"), MessageBoxButtons.YesNo) != DialogResult.Yes)
                return false;

            var datas = items.Select(m => getDataFromListItem(m, GetDataArgs.GetDataContext.Delete)).ToArray();
            var context = new Dictionary<object, object>();
            if (!OnBeginMode(CRUDMode.Delete, datas, context))
                return false;

            inMode[(int)CRUDMode.Delete] = true;
            Cursor.Current = Cursors.WaitCursor;
            try
            {
                var args = newArgs();
                if (!OnDeleteData(datas, args))
                {
                    reportError(Texts._("Fehler beim Löschen: "), args);
                    return false;
                }

                var i = saveSelection();
                beginUpdate();
                foreach (var item in items)
                    listView1.Items.Remove(item);
                endUpdate();
                resetSelection(i);
            }
            finally
            {
                inMode[(int)CRUDMode.Delete] = false;
                Cursor.Current = Cursors.Default;
                OnEndMode(CRUDMode.Delete, datas, context);
            }

            Focus();
            OnModified();
            updateEnabled();
            return true;
        }

        #endregion

        #region Filters and recent items

        /// <summary>
        /// Adds a filter button; clicking it lists with value as Filter. The first filter, or one
        /// added with isChecked, is the current one.
        /// </summary>
        public void AddFilter(string s, object value, bool bold = false, Image image = null, string toolTipText = null, string glyph = null, Color? foreColor = null, bool isChecked = false)
        {
            filters[s] = value;

            var button = new ToolStripButton();
            button.Text = s;
            button.Tag = value;
            button.ToolTipText = toolTipText;
            button.Image = glyph != null ? Classes.FontAwesome.fa.GetImage(glyph, 16, Brushes.Black) : image;
            button.DisplayStyle = button.Image == null ? ToolStripItemDisplayStyle.Text : string.IsNullOrEmpty(s) ? ToolStripItemDisplayStyle.Image : ToolStripItemDisplayStyle.ImageAndText;
            if (bold)
                button.Font = new Font(button.Font, FontStyle.Bold);
            if (foreColor.HasValue)
                button.ForeColor = foreColor.Value;
            // The clicked button is the only checked one.
            button.Click += (sender, e) =>
            {
                foreach (var b in tsFilter.Items.OfType<ToolStripButton>())
                    b.Checked = b == button;
            };
            button.Click += button_FilterClick;

            if (isChecked || tsFilter.Items.Count == 0)
            {
                foreach (var b in tsFilter.Items.OfType<ToolStripButton>())
                    b.Checked = false;
                button.Checked = true;
                Filter = value;
            }

            tsFilter.Items.Add(button);
            tsFilter.Visible = true;
        }

        /// <summary>
        /// Adds the records to the recent items, by the keys their ListItem gives; kept in the key
        /// store.
        /// </summary>
        public void AddRecent(object[] data)
        {
            if (recentCheckboxes == null)
                recentCheckboxes = new ListCheckboxes("Recents", false, keyStore);
            foreach (var key in recentKeys(data))
                if (!recentCheckboxes.Keys.Contains(key))
                    recentCheckboxes.Keys.Add(key);
            if (keyStore != null)
                recentCheckboxes.Save(keyStore);
        }

        public void RemoveRecent(object[] data)
        {
            AddRecent(new object[0]);
            foreach (var key in recentKeys(data))
                recentCheckboxes.Keys.Remove(key);
            if (keyStore != null)
                recentCheckboxes.Save(keyStore);
        }

        private IEnumerable<string> recentKeys(object[] data)
        {
            return data.Select(m => OnListItem(new ListViewItem(), m, Filter, CurrentPath).Key).Where(m => m != null).ToList();
        }

        /// <summary>
        /// Ticks every record of the list, on all pages, in the selected checkbox list.
        /// </summary>
        public void CheckAllAsync()
        {
            checkAllKeys(false);
        }

        /// <summary>
        /// Turns the tick of every record of the list, on all pages.
        /// </summary>
        public void ToogleAllAsync()
        {
            checkAllKeys(true);
        }

        private void checkAllKeys(bool toggle)
        {
            var lc = cbCheckBoxes.SelectedItem as ListCheckboxes;
            var items = GetPopulateItems<object>(true, int.MaxValue).ToArray();
            Do<object>(FindForm(), items, Texts._("Auswahl wird geändert"), "check_square_o", deferred => deferred.Do((item, progress) =>
            {
                var key = OnListItem(new ListViewItem(), item, Filter, CurrentPath).Key;
                if (key == null)
                    return false;
                if (!lc.Keys.Contains(key))
                    lc.Keys.Add(key);
                else if (toggle)
                    lc.Keys.Remove(key);
                return true;
            }));
            if (keyStore != null)
                lc.Save(keyStore);
            updateCheckBoxes();
            updateEnabled();
            Repopulate();
        }

        #endregion

        #region Deferred work

        /// <summary>
        /// Runs deferred.Perform for each record of data in a worker thread under a progress
        /// toast that can abort; Save, Update, Uncheck and OnMainThread of the deferred run on the
        /// UI thread. Resolve gets the records whose Perform returned true.
        /// </summary>
        public void Do<T>(Form form, object[] data, string status, string glyph, Action<CRUDListDeferred<T, T[]>> func, TimeSpan? maxSpeed = null) where T : class
        {
            var deferred = new CRUDListDeferred<T, T[]>();
            deferred.OnSave((updateItem, entity) => onMainThread(() =>
            {
                var args = newArgs();
                if (!OnUpdateData(new object[] { entity }, args))
                    reportError(Texts._("Fehler beim Aktualisieren: "), args);
                else if (updateItem && itemOf(entity) != null)
                    OnListItem(itemOf(entity), entity, Filter, CurrentPath);
            }));
            deferred.OnUpdate(entity => onMainThread(() =>
            {
                if (itemOf(entity) != null)
                    OnListItem(itemOf(entity), entity, Filter, CurrentPath);
            }));
            deferred.OnUncheck(entity => onMainThread(() =>
            {
                if (itemOf(entity) != null)
                    itemOf(entity).Checked = false;
            }));
            deferred.OnMainThreadFunc(action => onMainThread(action));
            func(deferred);

            abortSignal = deferred.AbortSignal;
            var done = new List<T>();
            var combinedProgress = new CombinedProgress();
            if (data.Length > 1)
                combinedProgress.BeginProgress("iterate");

            using (var formToast = new FormToast(status ?? Texts._("Vorgang wird durchgeführt"), Classes.FontAwesome.fa.GetImage(glyph, 30, FontStyle.Regular, Color.FromArgb(231, 234, 236)), deferred.AbortSignal))
            {
                formToast.Execute(new Win32Window(form), m =>
                {
                    combinedProgress.Changed += (s, e) => m.SetProgress(combinedProgress.Percent);
                    combinedProgress.StatusChanged += (s, e) => m.SetStatus(combinedProgress.Info);
                    var i = 0;
                    foreach (T entity in data)
                    {
                        var start = DateTime.Now;
                        if (deferred.Perform(entity, combinedProgress))
                            done.Add(entity);
                        var timeNeeded = DateTime.Now - start;
                        if (maxSpeed.HasValue && timeNeeded < maxSpeed.Value)
                            System.Threading.Thread.Sleep((int)(maxSpeed.Value - timeNeeded).TotalMilliseconds);
                        i++;
                        if (data.Length > 1)
                            combinedProgress.Progress("iterate", 100.0 / data.Length * i);
                        if (deferred.Aborted)
                            break;
                    }
                }, null);
            }
            abortSignal = null;

            deferred.Resolve(done.ToArray(), deferred.Aborted);
        }

        #endregion
    }
}
