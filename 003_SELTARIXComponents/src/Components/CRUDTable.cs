using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using SELTARIX.Locale;
using SELTARIX.Library;
using SELTARIX.Components.Classes;
using System.Collections.Generic;
using SELTARIX.Library.Logging;
using System.Reflection;
using static SELTARIX.Components.Classes.Types;
using SELTARIX.Components.Args;
using SELTARIX.Components.Forms;
using SELTARIX.Components.Delegates;
using System.Linq;
using System.Text;
using SELTARIX.Components.Interfaces;
using SELTARIX.Library.Classes;
using static SELTARIX.Library.Delegates;
using SELTARIX.Components.Properties;
using SELTARIX.Components.Extensions;

namespace SELTARIX.Components.Components
{

    public partial class CRUDTable : UserControl, IModifyable
    {
        #region Childs
        #region Exporter

        /// <summary>
        /// Base type for the export formats kept in the static Exporter list. exportItems picks the
        /// exporter whose DefaultExt matches the chosen file's extension, compared in lower case
        /// with SingleOrDefault, so two registered exporters with the same extension make the
        /// export throw. The save dialogs list Caption and DefaultExt in ascending Priority order.
        /// </summary>
        public abstract class ListExporter
        {
            /// <summary>
            /// columns and widths already include the extra columns a ListExport handler added.
            /// items are ListViewItems passed as object, and columnEventArgs is the argument object
            /// from the column pass, whose Tag is handed on to the per-row calls.
            /// </summary>
            public abstract void Export(CRUDTable listView, string filename, IEnumerable<object> items, List<ColumnHeader> columns, List<int> widths, ListExportEventArgs columnEventArgs);

            /// <summary>
            /// Shown as the description part of each save dialog filter entry.
            /// </summary>
            public string Caption { get; set; }

            /// <summary>
            /// Includes the leading dot, e.g. ".csv", because it is compared with Path.GetExtension
            /// and prefixed with "*" in the dialog filter.
            /// </summary>
            public string DefaultExt { get; set; }

            /// <summary>
            /// The save dialogs sort exporters by this value ascending, so the lowest value becomes
            /// the first filter entry.
            /// </summary>
            public int Priority { get; set; }
           
        }


        /// <summary>
        /// Writes a header line with the column texts, then one line per item with the item's
        /// subitem texts followed by the extra values a ListExport handler supplies for that
        /// record. Fields are tab-separated, and the file is UTF-8. The static constructor
        /// registers one instance of it.
        /// </summary>
        public class CSVListExporter : ListExporter
        {
            protected ContextLog log = new ContextLog(typeof(CSVListExporter));

            /// <summary>
            /// Priority 100 only matters relative to other registered exporters.
            /// </summary>
            public CSVListExporter()
            {
                Caption = Texts._("Textdatei(Tab getrennt)");
                DefaultExt = ".csv";
                Priority = 100;
            }

            /// <summary>
            /// Rows and header are built with the same rule: fields are joined with a tab, a null
            /// text gives an empty field, and the Environment.NewLine sequence is removed from each
            /// text so that one record stays on one line.
            /// </summary>
            public override void Export(CRUDTable listView, string filename, IEnumerable<object> items, List<ColumnHeader> columns, List<int> widths, ListExportEventArgs columnEventArgs)
            {
                StreamWriter writer = null;

                try
                {

                    // Deleting first means the File.Exists in the next statement is always false,
                    // so the writer creates a new file instead of appending.
                    if (File.Exists(filename))
                        File.Delete(filename);

                    // Encoding.UTF8 makes StreamWriter write a byte order mark at the start of the
                    // file.
                    writer = new StreamWriter(filename, File.Exists(filename), Encoding.UTF8);
                    StringBuilder b = new StringBuilder();

                    // The header uses the column texts exactly as passed, so their count must
                    // match the number of cells each row will have. Example: 3 list columns plus 2
                    // ListExport columns give 5 header fields.
                    for (int i = 0; i < columns.Count; i++)
                    {
                        var c = columns[i];

                        if (i > 0)
                            b.Append("\t");

                        if (c.Text != null)
                            b.Append(c.Text.Replace(Environment.NewLine, null));
                    }
                    writer.WriteLine(b.ToString());

                    // Each item is cast with as to ListViewItem; an item of another type becomes
                    // null and reading SubItems then throws, which ends the export.
                    foreach (var model_ in items)
                    {
                        var subItems = new List<ListViewItem.ListViewSubItem>();

                        // SubItems starts with the item's own text, so the first cell is the row
                        // caption.
                        foreach (var item in (model_ as ListViewItem).SubItems)
                        {
                            subItems.Add((ListViewItem.ListViewSubItem)item);
                        }

                        // Fresh arguments per row so a handler's Items list only holds values for
                        // this record; Tag is copied so a handler can carry state from the column
                        // pass into the rows.
                        ListExportEventArgs args = new ListExportEventArgs();
                        args.Items = new List<string>();
                        args.Tag = columnEventArgs.Tag;

                        // The record is obtained from the item through GetData in the Export
                        // context, and whatever the ListExport handler appends to args.Items
                        // becomes extra cells after the item's own subitems. Example: 3 subitems
                        // plus 2 handler values give 5 tab-separated fields.
                        listView.OnListExport(listView.getDataFromListItem(model_ as ListViewItem, Args.GetDataArgs.GetDataContext.Export), args);
                        foreach (var item in args.Items)
                        {
                            subItems.Add(new ListViewItem.ListViewSubItem() { Text = item });
                        }

                        b = new StringBuilder();

                        // Same joining rule as the header line above.
                        for (int i = 0; i < subItems.Count; i++)
                        {
                            var c = subItems[i];

                            if (i > 0)
                                b.Append("\t");

                            if (c.Text != null)
                                b.Append(c.Text.Replace(Environment.NewLine, null));
                        }

                        writer.WriteLine(b.ToString());
                    }
                }
                finally
                {
                    // Runs also when a handler or a write throws; the exception still propagates
                    // to exportItems, which logs it and shows it to the user.
                    if (writer != null)
                        writer.Close();
                }
            }
        }

        #endregion

        #region implement

        /// <summary>
        /// The query state of one list level (page, search, filter, path, advanced search, sort),
        /// stored on a breadcrumb's Tag so that paging, sorting, refreshing and returning to that
        /// level reload it with the same settings.
        /// </summary>
        public class PopulateParams
        {
            public PopulateParams()
            {
            }

            /// <summary>
            /// Used by SilentRepopulate and the breadcrumb menu to derive parameters without
            /// changing the stored object. Reference values such as Filter, Path, Words and
            /// SortColumn are shared with other, not duplicated.
            /// </summary>
            public PopulateParams(PopulateParams other)
            {

                PageIndex = other.PageIndex;
                Search = other.Search;
                listView = other.listView;
                InThread = other.InThread;
                Filter = other.Filter;
                Path = other.Path;
                AdvancedSearch = other.AdvancedSearch;
                Selection = other.Selection;
                Words = other.Words;
                ListViewItems = ListViewItems;
                SortColumn = other.SortColumn;
                SortOrder = other.SortOrder;
            }

            /// <summary>
            /// Zero-based; gotoPage converts the user's 1-based input by subtracting 1, and
            /// updatePages adds 1 for display.
            /// </summary>
            public int PageIndex { get; set; }
            /// <summary>
            /// Null when the search box was empty. When ClearSearchText is on, Populate passes the
            /// text through Strings.ClearTextForSearch with '*' before storing it here.
            /// </summary>
            public string Search { get; set; }
            /// <summary>
            /// The control whose Invoke carries results from the worker thread back to the UI
            /// thread. The workers check HasBeenDisposed before invoking, so a closed control drops
            /// the result.
            /// </summary>
            public Control listView { get; set; }
            /// <summary>
            /// Set only by OpenPath(string); openPathInThread forwards it as args.OpenPath so the
            /// handler can tell a path search from a normal load.
            /// </summary>
            public bool OpenPath { get; set; }
            /// <summary>
            /// True runs the query on a new thread and marshals the rendering back; false runs both
            /// the query and the rendering on the calling thread.
            /// </summary>
            public bool InThread { get; set; }
            /// <summary>
            /// The value of the filter button that was checked when the load started.
            /// </summary>
            public object Filter { get; set; }
            public object AdvancedSearch { get; set; }
            /// <summary>
            /// The record of the current hierarchy level, null at the root. populateListInThread
            /// replaces it when AutoOpenPath descends, which also changes the stored breadcrumb
            /// parameters.
            /// </summary>
            public object Path { get; set; }
            /// <summary>
            /// Written before navigating away from a level and handed to resetSelection after the
            /// level is loaded again.
            /// </summary>
            public int? Selection { get; set; }
            /// <summary>
            /// The path segments of OpenPath(string); openPathInThread runs one search per word,
            /// each below the previous hit.
            /// </summary>
            public string[] Words { get; set; }

            /// <summary>
            /// Snapshot of the items that were on screen when a silent refresh started;
            /// autoRefreshInThread compares the new result against it.
            /// </summary>
            public ListViewItem[] ListViewItems { get; set; }
            /// <summary>
            /// A column of Columns, or null when sorting is off; handed to the PopulateList handler
            /// unchanged.
            /// </summary>
            public ColumnHeader SortColumn { get; set; }

            /// <summary>
            /// ASC/DESC
            /// </summary>
            public SortOrder SortOrder = SortOrder.Ascending;
        }

        /// <summary>
        /// One background load: it holds the query parameters, an abort Signal that the handler
        /// receives as args.AbortSignal, and the cultures of the thread that created it.
        /// RequestStop sets a flag and the signal, and the worker methods test ShouldStop between
        /// steps instead of being interrupted.
        /// </summary>
        public class PopulateWorker
        {
            public PopulateParams PopulateParams { get; set; }
            public Signal AbortSignal { get; set; }
            /// <summary>
            /// Captured on the creating thread, normally the UI thread, and applied first by each
            /// worker method, so texts and formatting inside the handlers follow the UI culture.
            /// </summary>
            public System.Globalization.CultureInfo CurrentCulture { get; set; }
            public System.Globalization.CultureInfo CurrentUICulture { get; set; }
            /// <summary>
            /// Forwarded as args.Refresh by populateListInThread; Repopulate and column sorting
            /// pass true.
            /// </summary>
            public bool Refresh { get; set; }

            public PopulateWorker(PopulateParams populateParams)
            {
                PopulateParams = populateParams;
                AbortSignal = new Signal();
                CurrentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
                CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
            }

            /// <summary>
            /// Each call starts a new thread with this worker as argument. The thread is not marked
            /// as background, so a running load keeps the process alive until its handler returns.
            /// </summary>
            public void Start(System.Threading.ParameterizedThreadStart threadStart)
            {
                System.Threading.Thread t = new System.Threading.Thread(threadStart);
                t.Start(this);
            }

            /// <summary>
            /// volatile so that the worker thread reads a stop that the UI thread requested,
            /// without taking a lock.
            /// </summary>
            private volatile bool _shouldStop;

            /// <summary>
            /// A stop cannot be undone; the next load always creates a new PopulateWorker.
            /// </summary>
            public void RequestStop()
            {
                _shouldStop = true;
                AbortSignal.Set();
            }

            public bool ShouldStop { get { return _shouldStop; } }
        }

        #endregion

        #region liste

      
        private class PreviewParams
        {
            public PreviewParams()
            {
            }

            public object[] Data { get; set; }
            public CRUDEventArgs Args { get; set; }
        }

        /// <summary>
        /// An entry of dialogCache, pairing a recyclable dialog with the mode it was created for;
        /// getDialog reuses it when the dialog says it can handle that mode and data.
        /// </summary>
        private class CachedDialog
        {
            public CRUDMode Mode { get; set; }

            public IDialog Dialog { get; set; }
        }

        #endregion

        #region Deferred
        /// <summary>
        /// A Deferred with callbacks through which the per-entity work of Do can save, update or
        /// uncheck rows of this table and run code on the UI thread. Do registers all four
        /// callbacks before it hands the object to its caller.
        /// </summary>
        public class CRUDTableDeferred<T,R> : Deferred<T,R> where T : class where R : class
        {
            protected Action<T> saveFunc;
            protected Action<T> updateFunc;
            protected Action<object> uncheckFunc;
            protected Action<Action> onMainThreadFunc;

            /// <summary>
            /// Each registration replaces the previous callback of that kind; only one callback per
            /// kind is kept.
            /// </summary>
            public void OnSave(Action<T> saveFunc)
            {
                this.saveFunc = saveFunc;
            }
            public void OnUpdate(Action<T> updateFunc)
            {
                this.updateFunc = updateFunc;
            }
            public void OnUncheck(Action<object> uncheckFunc)
            {
                this.uncheckFunc = uncheckFunc;
            }

            public void OnMainThreadFunc(Action<Action> onMainThreadFunc)
            {
                this.onMainThreadFunc = onMainThreadFunc;
            }

            /// <summary>
            /// Save, Update, Uncheck and OnMainThread throw ArgumentNullException, naming the
            /// callback, when that callback was never registered.
            /// </summary>
            public void Save(T data)
            {
                if (this.saveFunc == null) throw new ArgumentNullException("saveFunc");
                this.saveFunc(data);
            }
            public void Update(T data)
            {
                if (this.updateFunc == null) throw new ArgumentNullException("updateFunc");
                this.updateFunc(data);
            }
            /// <summary>
            /// The callback is called once per element, in order; an empty call invokes nothing.
            /// </summary>
            public void Uncheck(params object[] data)
            {
                if (this.uncheckFunc == null) throw new ArgumentNullException("uncheckFunc");

                foreach(var d in data)
                    this.uncheckFunc(d);
            }

            public void OnMainThread(Action d)
            {
                if (this.onMainThreadFunc == null) throw new ArgumentNullException("onMainThreadFunc");
                this.onMainThreadFunc(d);
            }
        }
        #endregion
        #endregion

        #region Fields

        /// <summary>
        /// Static, so every CRUDTable in the process shares it: an exporter added here appears in
        /// the context menu and save dialog of all tables. The static constructor adds the
        /// tab-separated exporter.
        /// </summary>
        public static List<ListExporter> Exporter = new List<ListExporter>();

        /// <summary>
        /// Static switch for all tables; when false the context menu offers no export entries.
        /// </summary>
        public static bool AutoExport = true;

        #endregion

        #region m_Events

        /// <summary>
        /// Raised once per export with null data, so a handler can add extra column captions and
        /// widths, and then once per exported row with the record, so it can add that row's extra
        /// cells.
        /// </summary>
        public event ListExportHandler ListExport;
        /// <summary>
        /// Fallback for row activation, raised only when opening a path, Activate, Edit and View
        /// all did not handle the activation.
        /// </summary>
        public event EventHandler ItemActivate;

        /// <summary>
        /// Selection changed
        /// </summary>
        public event SelectionChangedHandler SelectionChanged;
        /// <summary>
        /// The data source. The handler fills args.Items and runs on the worker thread when the
        /// load is threaded; without a handler Populate only clears the rows.
        /// </summary>
        public event PopulateListHandler PopulateList;
        /// <summary>
        /// Raised on the UI thread just before a load starts, always with PageIndex 0 and without
        /// an abort signal.
        /// </summary>
        public event PopulateListHandler BeforePopulateList;

        /// <summary>
        /// Populate Item
        /// </summary>
        public event ListItemHandler ListItem;

        /// <summary>
        /// Raised from listView1's DrawItem; default drawing follows after the handler.
        /// </summary>
        public event DrawItemHandler DrawItem;

        /// <summary>
        /// Create Data
        /// </summary>
        public event CreateHandler CreateData;

        /// <summary>
        /// Copy Data
        /// </summary>
        public event CopyHandler CopyData;

        /// <summary>
        /// Update Data
        /// </summary>
        public event UpdateHandler UpdateData;

        /// <summary>
        /// View Data
        /// </summary>
        public event ViewHandler ViewData;

        /// <summary>
        /// Delete Data
        /// </summary>
        public event DeleteHandler DeleteData;

        /// <summary>
        /// Undo Data
        /// </summary>
        public event UndoHandler UndoData;

        /// <summary>
        /// Activated Data
        /// </summary>
        public event ActivatedHandler DataActivated;

        /// <summary>
        /// Dialog create/update/..
        /// </summary>
        public event UpdateVarHandler UpdateVarInplace;

        /// <summary>
        /// create dialog, inplace(no new window)
        /// </summary>
        public event CreateDialogInPlaceHandler CreateDialogInPlace;


        /// <summary>
        /// Columns changed, order changed
        /// </summary>
        public event UpdateColumnsHandler UpdateColumns;


        /// <summary>
        /// create dialog
        /// </summary>
        public event CreateDialogHandler CreateDialog;

        /// <summary>
        /// enabled state update
        /// </summary>
        public event EventHandler UpdateEnabled;


        /// <summary>
        /// prepare create/edit/delete/..
        /// </summary>
        public event ModeHandler UpdateMode;

        /// <summary>
        /// create/edit/delete/..
        /// </summary>
        public event BeginModeHandler BeginMode;

        /// <summary>
        /// Populate toolstrip
        /// </summary>
        public event PopulateToolStripDataHandler PopulateToolStrip;

        /// <summary>
        /// Populate context menu
        /// </summary>
        public event PopulateContextMenuHandler PopulateContextMenu;

        /// <summary>
        /// Data checked
        /// </summary>
        public event DataCheckedHandler CheckedData;

        /// <summary>
        /// Preview a data
        /// </summary>
        public event PreviewHandler PreviewData;

        /// <summary>
        /// Populate Search panel before first search
        /// </summary>
        public event PopulateSearchPanelHandler PopulateSearchPanel;

        /// <summary>
        /// Update a search panel dialog
        /// </summary>
        public event UpdateVarHandler UpdateVarSearchPanel;

        /// <summary>
        /// Save Search
        /// </summary>
        public event SaveSearchPanelHandler SaveSearch;

        /// <summary>
        /// Get Data
        /// </summary>
        public event GetDataHandler GetData;

        /// <summary>
        /// An Item is modified
        /// </summary>
        public event Delegates.ModifiedHandler Modified;

        /// <summary>
        /// Update Filter
        /// </summary>
        public event UpdateFilterHandler UpdateFilter;

        #endregion

        #region properties

        /// <summary>
        /// Maps each caption given to AddFilter to its value; AddFilterGroup does not add its
        /// entries here.
        /// </summary>
        public Dictionary<string, object> Filters
        {
            get
            {
                return filters;
            }
        }

        /// <summary>
        /// Runs once per process before the first use of CRUDTable, so the tab-separated exporter
        /// is always registered.
        /// </summary>
        static CRUDTable()
        {
            Exporter.Add(new CSVListExporter());
        }

        private static bool _isGS;

        /// <summary>
        /// Process-wide switch. When true, populateList writes the duration of the last load into
        /// lblLoadingTime; the constructor reads it for that label's visibility, so it must be set
        /// before a table is created.
        /// </summary>
        public static bool IsGS
        {
            get
            {
                return _isGS;
            }
            set
            {
                _isGS = value;
            }
        }

        protected override void DestroyHandle()
        {
            base.DestroyHandle();
        }

        /// <summary>
        /// Liste mit den kleinen Bildern
        /// </summary>
        public ImageList SmallImageList
        {
            get
            {
                return smallImageList;
            }
            // getImageIndex appends to this list, so it must be set before a hierarchical table
            // renders its first record.
            set
            {
                smallImageList = value;
            }
        }

        /// <summary>
        /// Liste mit den großen Bildern
        /// </summary>
        public ImageList LargeImageList
        {
            get
            {
                return largeImageList;
            }
            set
            {
                largeImageList = value;
            }
        }


        #region controlproperties
        /// <summary>
        /// Readonly
        /// </summary>
		public bool ReadOnly
        {
            get
            {
                return readOnly;
            }
            // readOnly makes modeIsEnabled return false for every mode, so the buttons are
            // refreshed at once outside design mode.
            set
            {
                readOnly = value;

                if (!DesignMode)
                {
                    updateEnabled();
                }
            }
        }

        /// <summary>
        /// Zeigt Checkboxen für manche Modi an
        /// </summary>
        public bool CheckBoxes
        {
            get
            {
                return checkBoxes;
            }
            // With checkboxes, totalColumns adds a 20 pixel checkbox column when MultiDelete,
            // MultiSelect together with CanUpdate, or CanSelect hold, and populateList adds no
            // placeholder row for an empty result.
            set
            {
                checkBoxes = value;
            }
        }

        /// <summary>
        /// Toolstrip zeigen
        /// </summary>
        public bool ShowToolBar
        {
            get
            {
                return showToolBar;
            }
            // The toolbar is only shown when this is true and a mode is visible, a
            // PopulateToolStrip handler exists or the list is paginated.
            set
            {
                showToolBar = value;
                updateEnabled();
            }
        }

        /// <summary>
        /// Bei Auswahl eine Ebene tiefer gehen? wenn nur ein unterliegender Eintrag vorhanden ist
        /// </summary>
        public bool AutoOpenPath
        {
            get
            {
                return autoOpenPath;
            }
            // When true, populateListInThread descends automatically while a non-root level
            // returns exactly one record that allows only OpenPath.
            set
            {
                autoOpenPath = value;
                updateEnabled();
            }
        }

        /// <summary>
        /// Auto Refresh?
        /// </summary>
        public bool AutoRefresh
        {
            get
            {
                return autoRefresh;
            }
            // Ticks call SilentRepopulate, which reloads in the background and only re-renders
            // when the data changed. OnHandleDestroyed switches it off again.
            set
            {
                autoRefresh = value;
                autoRefreshTimer.Interval = autoRefreshInterval;
                autoRefreshTimer.Enabled = value;
            }
        }

        /// <summary>
        /// Höhe einer Zeile
        /// </summary>
        public int RowHeight
        {
            // Returns -1 until the first updateRows measures the row height from the font.
            get
            {
                return rowHeight;
            }
            set
            {
            }
        }

        /// <summary>
        /// Padding einer Zeile
        /// </summary>
        public int RowPadding
        {
            get
            {
                return rowPadding;
            }
            // Added above and below the text when the row height is measured, and passed to each
            // row; the height is measured once, so set it before the first render.
            set
            {
                rowPadding = value;
            }
        }

        public int ColumnSpacing
        {
            get
            {
                return columnSpacing;
            }
            // Used in totalColumns for the width of the actions column and passed to each row.
            set
            {
                columnSpacing = value;
            }
        }

        public int RowSpacing
        {
            get
            {
                return rowSpacing;
            }
            // Vertical gap that alignRows leaves between two rows.
            set
            {
                rowSpacing = value;
            }
        }

        /// <summary>
        /// Intervall für Autorefresh(ms)
        /// </summary>
        public int AutoRefreshInterval
        {
            get
            {
                return autoRefreshInterval;
            }
            // In milliseconds, default 30000; the timer takes the new value at once.
            set
            {
                autoRefreshInterval = value;
                autoRefreshTimer.Interval = value;
            }
        }

        /// <summary>
        /// Together with an UpdateVarInplace handler, getDialog returns an inline FormDialogInplace
        /// instead of a separate dialog. It also makes Create, Update and Delete visible without
        /// their data handlers.
        /// </summary>
        public bool Inplace { get; set; }

        /// <summary>
        /// The constructor sets it to true; false hides Update whatever handlers are attached, and
        /// it is part of the checkbox column condition.
        /// </summary>
        public bool CanUpdate { get; set; }

        #endregion

        #region passwordproperites

        /// <summary>
        /// Gets or sets the root path
        /// </summary>
        public object RootPath
        {
            get
            {
                return breadcrumbNavigation1.Root.Path;
            }
            // The path of the root breadcrumb, which the constructor sets to null.
            set
            {
                breadcrumbNavigation1.Root.Path = value;
            }
        }

        #endregion

        #region renderproperties

        /// <summary>
        /// Built on every access by scanning pnlRows.Controls, so each use allocates a new list and
        /// loops that read it repeatedly scan again. It includes the placeholder row, whose Tag is
        /// null, which is why callers filter on Tag.
        /// </summary>
        protected List<CRUDTableRow> rows
        {
            get
            {
                var l = new List<CRUDTableRow>();
                foreach (var c in pnlRows.Controls)
                {
                    if (c is CRUDTableRow)
                    {
                        l.Add(c as CRUDTableRow);
                    }
                }

                return l;
            }
        }

        /// <summary>
        /// The checkbox column when enabled, then the list's own columns, then an "actions" column
        /// that takes the remaining width. Example: header client width 1000, spacing 4 and columns
        /// 20, 200 and 300 give 1000 - 8 - 50 = 942, minus 16, 196 and 296, which leaves 434 for
        /// actions. The result can be negative when the columns are wider than the header.
        /// </summary>
        protected List<ColumnHeader> totalColumns
        {
            get
            {
                var l = new List<ColumnHeader>();

                if (CheckBoxes)
                {

                    // && binds tighter than ||, so this reads MultiDelete || (MultiSelect &&
                    // CanUpdate) || CanSelect.
                    if (MultiDelete || MultiSelect && CanUpdate || CanSelect)
                    {
                        l.Add(new ColumnHeader { Text = "", Name = "checkbox", Width = 20 });
                    }

                }

                l.AddRange(Columns.Cast<ColumnHeader>());

                // The 50 pixels and twice the spacing are kept free before the column widths are
                // subtracted.
                int maxWidth = rowHeader.ClientSize.Width - (ColumnSpacing * 2) - 50;

                foreach (var c in l)
                {
                    maxWidth -= c.Width - columnSpacing;
                }

                // New ColumnHeader objects are created on every call, so the checkbox and actions
                // columns are never part of Columns.
                l.Add(new ColumnHeader { Text = "", Name = "actions", TextAlign = HorizontalAlignment.Right, Width = maxWidth });

                return l;
            }
        }

        /// <summary>
        /// Rows removed by clearRows are cleared and kept here, and createRow takes them back
        /// first, so reloading a page does not create new row controls each time. The pool never
        /// shrinks.
        /// </summary>
        protected List<CRUDTableRow> cachedRows = new List<CRUDTableRow>();
        /// <summary>
        /// Guards the assignment of currentPopulateWorker, which both the UI thread and the worker
        /// threads write.
        /// </summary>
        protected object currentPopulateWorkerLock = new object();

        #endregion


        #region fields

        protected ContextLog log = new ContextLog(typeof(CRUDTable));

        /// <summary>
        /// The load in progress, or null. Populate stops it before starting another,
        /// SilentRepopulate does nothing while it is set, and populateList, openPathInThread and
        /// autoRefreshInThread clear it when they finish.
        /// </summary>
        protected PopulateWorker currentPopulateWorker;

        /// <summary>
        /// Added to the small image list for records that allow OpenPath, through getImageIndex.
        /// </summary>
        protected Image arrowRightImage = Resources.icon_folder_black;
        protected Image descendingImage = Resources.SortDescending;
        protected Image ascendingImage = Resources.SortAscending;

        /// <summary>
        /// Records whose asynchronous rendering was queued, keyed by Tag; Populate and Clear empty
        /// it so records can be queued again.
        /// </summary>
        protected Dictionary<object, bool> asyncQueued = new Dictionary<object, bool>();
        /// <summary>
        /// Clear and the closing of the parent form abort the work queued for this table.
        /// </summary>
        protected MultiThreadedQueueWorker queueWorker = new MultiThreadedQueueWorker();


        /// <summary>
        /// Static map from exception type to the message shown instead of logging when UpdateData
        /// fails in Edit or Save; the lookup uses the exact type, not base types.
        /// </summary>
        public static Dictionary<Type, string> ExceptionMessages = new Dictionary<Type, string>();

        /// <summary>
        /// The form whose FormClosing stops a running load. It is looked up lazily because the
        /// control may have no parent when it is constructed.
        /// </summary>
        protected Form parentForm;

        protected List<ListViewItem> filterBuffer;

        protected ImageList smallImageList;
        protected ImageList largeImageList;

        protected Dictionary<string, object> filters = new Dictionary<string, object>();

        /// <summary>
        /// Number of running worker methods (populate and path resolution). While above zero,
        /// modeIsEnabled returns false unless told to ignore it, and the key and activation
        /// handlers do nothing.
        /// </summary>
        protected int loading;

        protected bool readOnly = false;

        protected bool showToolBar = true;

        protected bool checkBoxes = false;

        /// <summary>
        /// -1 means not yet measured; updateRows measures it on its first run.
        /// </summary>
        protected int rowHeight = -1;

        protected bool autoOpenPath = false;

        protected bool autoRefresh = false;

        /// <summary>
        /// True lets Delete act on more than one selected record.
        /// </summary>
        protected bool multiDelete = true;

        /// <summary>
        /// When true, Populate passes a non-empty search text through Strings.ClearTextForSearch
        /// with '*'.
        /// </summary>
        private bool clearSearchText = true;

        protected int rowPadding = 4;

        protected int columnSpacing = 4;
        protected int rowSpacing = 4;

        protected bool multiSelect;

        /// <summary>
        /// When true, Add does not raise ListItem, so a new row shows only what its Tag gives.
        /// </summary>
        protected bool asyncListItems = false;

        private bool showSearch = false;

        private bool columnsSortable = false;

        private bool showAdvancedSearch = false;

        private bool showFilter = false;

        private bool hierarchical = false;

        private bool immediateSearch = false;

        /// <summary>
        /// When true, clicking a filter button reloads the list; otherwise only Filter and the
        /// check marks change.
        /// </summary>
        private bool immediatePopulate = true;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        protected IMarkupViewerControl markupViewer;

        /// <summary>
        /// Default of 60 records per page; the page size menu also offers it.
        /// </summary>
        private int pageSize = 60;
        protected int autoRefreshInterval = 30000;
        /// <summary>
        /// A WinForms Timer, so its ticks and the refresh start they trigger run on the UI thread.
        /// </summary>
        protected Timer autoRefreshTimer = new Timer();

        /// <summary>
        /// One flag per CRUDMode value, indexed by the enum value; the array has four slots, and
        /// Create, Update, View and Delete use them to refuse a second entry while one is open.
        /// </summary>
        protected bool[] inMode = new bool[4];

        protected object filter;

        /// <summary>
        /// Signal of the last Do call; its loop stops after the current entity once it is set.
        /// </summary>
        protected Signal abortSignal;

        /// <summary>
        /// While above zero, updateRows returns at once and listView1_ItemChecked ignores events.
        /// BeginUpdate and EndUpdate change it by one; the constructor sets it to 100 during setup.
        /// </summary>
        protected int inUpdate = 0;

        /// <summary>
        /// Recyclable dialogs per mode, kept to about eleven entries by getDialog.
        /// </summary>
        List<CachedDialog> dialogCache = new List<CachedDialog>();

        #endregion

        #region ctor

        /// <summary>
        /// Sets up the child controls, the root breadcrumb, the page size menu and the refresh
        /// timer with rendering suspended, then enables updates.
        /// </summary>
        public CRUDTable()
        {
            // Assigned rather than incremented, so that the layout and property changes during
            // setup never render rows; the assignment of 0 at the end clears it completely.
            inUpdate = 100;
            InitializeComponent();
            TranslateComponents();
            // A click on the drawn header sorts by the list column under the mouse.
            rowHeader.MouseClick += (s, e) => { int x = 0; var c = totalColumns.FirstOrDefault(m => (x += m.Width) > e.X); if (c?.ListView != null) listView1_ColumnClick(s, new ColumnClickEventArgs(c.Index)); };
            // At this point no handlers are attached yet, so most modes come out invisible until
            // the host subscribes and the state is refreshed again.
            updateEnabled();
            pnlSearch.Visible = false;
            pnlFilter.Visible = false;
            btnAdvancedSearch.Visible = false;
            pnlAdvancedSearch.Visible = false;
            hideLoading();

            ButtonCreate.Image = Properties.Resources.btn_add;

            // Marks every built-in toolbar item with this tag so that pouplateContextMenu leaves
            // them out when it copies toolbar buttons into the context menu; items a
            // PopulateToolStrip handler adds later carry other tags and are copied.
            foreach (object o in toolStrip1.Items)
            {
                if (o is ToolStripItem)
                {
                    (o as ToolStripItem).Tag = 123456;
                }
            }

            tsFilter.Visible = false;
            // The root level has a null path; its drop-down lists the sub-levels through
            // breadcrumbNavigation1_PopulateMenuStrip.
            breadcrumbNavigation1.Root = new Breadcrumb();
            breadcrumbNavigation1.Root.Text = Texts._("<Alle>");
            breadcrumbNavigation1.Root.Path = null;
            breadcrumbNavigation1.Root.PopulateMenuStrip += new BreadcrumbPopulateHandler(breadcrumbNavigation1_PopulateMenuStrip);
            breadcrumbNavigation1.Controls.Add(breadcrumbNavigation1.Root);

            // Usually finds no parent yet; Populate calls it again until it does.
            checkParentForm();

            // Starts with the collapsed height because the advanced search panel is hidden.
            updateSearchPanelHeight(false);

            lblLoadingTime.Visible = IsGS;

            lblLoadingTime.Text = "";

            autoRefreshTimer.Tick += autoRefreshTimer_Tick;

            // Runs after TranslateComponents, so the translated caption is the one upper-cased.
            btnSearch.Text = btnSearch.Text.ToUpper();

            // The load handler rebuilds this menu, so a PageSize set after construction appears
            // there.
            updatePageSizes();

            inUpdate = 0;
            toolStrip1.Font = this.Font;
            CanUpdate = true;
        }

        /// <summary>
        /// Offers the current PageSize plus 10, 20, 50, 100 and 1000, sorted; the default 60 gives
        /// 10, 20, 50, 60, 100, 1000. When PageSize equals one of the fixed sizes, that size is
        /// listed twice and both entries are checked.
        /// </summary>
        protected void updatePageSizes()
        {
            cbPageSizes.DropDownItems.Clear();

            List<int> items = new List<int>();

            items.Add(PageSize);
            items.Add(10);
            items.Add(20);
            items.Add(50);
            items.Add(100);
            items.Add(1000);

            foreach (int item in items.OrderBy(m => m))
            {
                // A copy per iteration so each click handler keeps its own size.
                int itemSize = item;
                var btnItem = new ToolStripMenuItem();
                btnItem.Text = Texts.Format("{0} Einträge/Seite", item.ToString());
                btnItem.Tag = itemSize;

                // Sets the size, checks the entries whose Tag equals it and reloads through
                // Repopulate, which reuses the stored parameters; the page index stays as it was,
                // so page 5 at 10 per page becomes page 5 at the new size.
                btnItem.Click += (object sender, EventArgs e) =>
                {
                    PageSize = itemSize;

                    foreach (object o in cbPageSizes.DropDownItems)
                    {
                        (o as ToolStripMenuItem).Checked = (o as ToolStripMenuItem).Tag.Equals(itemSize);
                    }

                    Repopulate();
                };

                btnItem.Checked = item == PageSize;

                cbPageSizes.DropDownItems.Add(btnItem);
            }


        }


        /// <summary>
        /// Background refresh: it reloads the current query, compares the result with the rows on
        /// screen by the id from getID, and then re-renders the whole list when a record appeared
        /// or disappeared, or only the rows whose rendered texts differ. Any exception, including
        /// getID finding no key property or SingleOrDefault meeting two rows with the same id, ends
        /// the refresh without changing the list.
        /// </summary>
        protected void autoRefreshInThread(object data)
        {
            try
            {

                PopulateWorker pw = data as PopulateWorker;
                var populateParams = pw.PopulateParams;

                // Applies the UI culture captured by PopulateWorker before any handler runs.
                System.Threading.Thread.CurrentThread.CurrentCulture = pw.CurrentCulture;
                System.Threading.Thread.CurrentThread.CurrentUICulture = pw.CurrentUICulture;

                PopulateListEventArgs args = new PopulateListEventArgs();
                args.InThread = populateParams.InThread;
                // Uses the current page size, not one stored with the parameters.
                args.PageSize = pageSize;
                args.PageIndex = populateParams.PageIndex;
                args.Search = populateParams.Search;
                args.Filter = populateParams.Filter;
                args.Path = populateParams.Path;
                args.Pathes = breadcrumbNavigation1.Pathes;
                args.AbortSignal = pw.AbortSignal;
                args.AdvancedSearch = populateParams.AdvancedSearch;
                args.SortColumn = populateParams.SortColumn;
                args.SortOrder = populateParams.SortOrder;

                // Measures only the PopulateList call; the time is shown when IsGS is set.
                DateTime start = DateTime.Now;
                OnPopulateList(args);
                TimeSpan timeNeeded = DateTime.Now - start;

                bool change = false;

                #region Compare and Merge

                // Rows that stay in place but render differently and so need ListItem again.
                List<ListViewItem> needOnListItem = new List<ListViewItem>();
                if (!pw.ShouldStop)
                {
                    args.ListViewItems = new List<ListViewItem>();

                    if (args.Items != null)
                    {

                        // Only rows with a record; the placeholder row has no Tag.
                        var listItemsWithDataID = populateParams.ListViewItems.Where(m => m.Tag != null);

                        foreach (object o in args.Items)
                        {

                            // First pass: a new record whose id is not on screen means a change.
                            // Example: shown ids 1, 2, 3 and new ids 1, 2, 4 give a change at 4,
                            // and the pass stops there.
                            var c = listItemsWithDataID.SingleOrDefault(m => getID(m.Tag).Equals(getID(o)));
                            if (c == null)
                            {
                                change = true;
                                break;
                            }

                            if (pw.ShouldStop)
                            {
                                break;
                            }
                        }

                        // Second pass: each shown row must still exist in the result; otherwise
                        // the change flag is set. A row that exists is rendered again into a
                        // temporary item for comparison.
                        foreach (var c in listItemsWithDataID)
                        {
                            var o = args.Items.SingleOrDefault(m => getID(m).Equals(getID(c.Tag)));
                            if (o == null)
                            {
                                change = true;
                                break;
                            }

                            ListViewItem li = new ListViewItem();
                            OnListItem(li, o, args.Filter, args.Path, ListItemArgs.ListItemContext.List);

                            for (int i = 0; i < c.SubItems.Count; i++)
                            {
                                // Compares by ToString, which includes each subitem's text, so any
                                // changed cell marks the row.
                                if (c.SubItems[i].ToString() != li.SubItems[i].ToString())
                                {
                                    // The row takes the new record as Tag so that updateList
                                    // renders it from fresh data while the row keeps its position.
                                    c.Tag = o;
                                    needOnListItem.Add(c);
                                    break;
                                }
                            }

                            if (pw.ShouldStop)
                            {
                                break;
                            }

                        }
                        // On a change, all records are rendered anew for a full rebuild of the
                        // list.
                        if (change)
                        {
                            if (!pw.ShouldStop)
                            {
                                foreach (object o in args.Items)
                                {
                                    ListViewItem li = new ListViewItem();
                                    li.Tag = o;

                                    OnListItem(li, o, args.Filter, args.Path, ListItemArgs.ListItemContext.List);
                                    args.ListViewItems.Add(li);

                                    if (pw.ShouldStop)
                                    {
                                        break;
                                    }
                                }
                            }
                        }

                    }
                    else if (rows.Any())
                    {
                        // An empty result while rows are shown counts as a change, so populateList
                        // clears the list.
                        change = true;
                    }
                }
                #endregion

                if (!pw.ShouldStop)
                {
                    // Neither a change nor a differing row means nothing is done on the UI thread.
                    if (change || needOnListItem.Count > 0)
                    {
                        // autoRefresh is checked again because it may have been switched off
                        // during the load; a created handle is required for Invoke.
                        if (autoRefresh && IsHandleCreated)
                        {

                            // Full rebuild through populateList, which also clears
                            // currentPopulateWorker and refreshes buttons and paging.
                            Action populateListAction = () =>
                            {

                                populateList(args, timeNeeded);
                                resetSelection(populateParams.Selection);

                            };

                            // In-place update of the changed rows only; the rows keep their order
                            // and selection.
                            Action updateListAction = () =>
                            {
                                updateList(needOnListItem, args.Filter, args.Path);
                            };

                            // Invoke blocks this worker until the UI thread has run the action.
                            if (!populateParams.listView.HasBeenDisposed())
                                populateParams.listView.Invoke((change) ? populateListAction : updateListAction);
                        }
                    }
                }

            }
            catch (Exception)
            {
            }

            // Clearing the worker lets SilentRepopulate start the next refresh, also after an
            // error; a populate started meanwhile keeps its own worker.
            lock (currentPopulateWorkerLock)
            {
                if (currentPopulateWorker == data)
                    currentPopulateWorker = null;
            }

        }

        /// <summary>
        /// Renders each given item again from its Tag with ListItem, then renders all rows, so
        /// changed texts and row buttons appear.
        /// </summary>
        protected void updateList(List<ListViewItem> items, object filter, object path)
        {

            foreach (var c in items)
            {
                OnListItem(c, c.Tag, filter, path, ListItemArgs.ListItemContext.List);
            }

            updateRows();
        }


        #endregion

        #region generics
        /// <summary>
        /// For types in the DynamicProxies namespace checked here, the base type is returned, so
        /// getID looks for the key property named after the record's own class.
        /// </summary>
        public static System.Type GetTypeNoProxy(object o)
        {
            System.Type t = o.GetType();

            if (t.Namespace == "System.Data.Entity.DynamicProxies")
                return t.BaseType;

            return t;
        }

        /// <summary>
        /// Finds the primary key by reflection, in this order: "&lt;Type&gt;ID",
        /// "&lt;BaseType&gt;ID" on the base type, "ID", "&lt;BaseOfBase&gt;ID" on the base type,
        /// "&lt;ReflectedType&gt;ID", and throws when none exists. Example: a Customer deriving
        /// from Person tries CustomerID, then PersonID. A null argument throws on GetType.
        /// </summary>
        public static object getID(object fromObject)
        {

            System.Type t = GetTypeNoProxy(fromObject);

            PropertyInfo p = t.GetProperty(t.Name + "ID");
            if (p != null)
                return p.GetValue(fromObject, null);

            // For a class deriving directly from object, this asks System.Object for "ObjectID"
            // and finds nothing, so the search continues.
            p = t.BaseType.GetProperty(t.BaseType.Name + "ID");
            if (p != null)
                return p.GetValue(fromObject, null);

            p = t.GetProperty("ID");
            if (p != null)
                return p.GetValue(fromObject, null);

            // Guarded because the base type of System.Object is null.
            p = t.BaseType.BaseType != null ? t.BaseType.GetProperty(t.BaseType.BaseType.Name + "ID") : null;
            if (p != null)
                return p.GetValue(fromObject, null);

            p = t.ReflectedType != null ? t.GetProperty(t.ReflectedType.Name + "ID") : null;
            if (p != null)
                return p.GetValue(fromObject, null);


            throw new Exception("Primary Key not found");
        }

        #endregion

        #region private

        /// <summary>
        /// Skipped when auto refresh is off or nothing has been loaded yet, because pnlTable.Tag
        /// stays null until the first populateList.
        /// </summary>
        private void autoRefreshTimer_Tick(object sender, EventArgs e)
        {

            if (!autoRefresh || pnlTable.Tag == null)
            {
                return;
            }

            SilentRepopulate();
        }

        /// <summary>
        /// Starts a background refresh of the current level and returns true when it was started,
        /// not when it finished. Returns false when the current level has no stored parameters or a
        /// load is still running.
        /// </summary>
        public bool SilentRepopulate()
        {

            if (breadcrumbNavigation1.Current == null || breadcrumbNavigation1.Current.Tag == null)
                return false;


            if (currentPopulateWorker != null && currentPopulateWorker != null)
            {
                return false;
            }


            // Disabling and enabling again restarts the timer's interval, so the next tick comes a
            // full interval after this refresh started.
            autoRefreshTimer.Enabled = false;

            // The worker gets a copy of the stored parameters of the current breadcrumb.
            var param = new PopulateParams(breadcrumbNavigation1.Current.Tag as PopulateParams);

            // Taken here on the UI thread because the worker must not read the row controls.
            param.ListViewItems = rows.Where(m => m.Tag != null).Select(m => m.Item).ToArray();

            lock (currentPopulateWorkerLock)
            {
                currentPopulateWorker = new PopulateWorker(param);
                currentPopulateWorker.Start(autoRefreshInThread);
            }

            autoRefreshTimer.Enabled = autoRefresh;


            return true;
        }
        /// <summary>
        /// Attaches to the parent form's FormClosing once; in design mode or while there is no
        /// parent form it does nothing, and Populate calls it again later.
        /// </summary>
        private void checkParentForm()
        {

            if (DesignMode)
            {
                return;
            }

            if (parentForm != null)
            {
                return;
            }

            parentForm = this.GetParentForm();
            if (parentForm != null)
            {
                parentForm.FormClosing += form_FormClosing;
            }

        }

        /// <summary>
        /// A double click on a checkbox behaves like activating the row.
        /// </summary>
        private void listView1_CheckBoxesDblClick(object sender, EventArgs e)
        {
            listView1_ItemActivate(this, e);
        }

        /// <summary>
        /// Fills a breadcrumb's drop-down: it runs PopulateList directly on the UI thread for that
        /// breadcrumb's level with a page size of 20, and offers each returned record for which
        /// UpdateMode enables OpenPath as a sub-breadcrumb. Only that first page of 20 is listed,
        /// and a wait cursor shows meanwhile.
        /// </summary>
        private List<Breadcrumb> breadcrumbNavigation1_PopulateMenuStrip(object sender, object path)
        {

            List<Breadcrumb> list = new List<Breadcrumb>();

            Cursor.Current = Cursors.WaitCursor;

            // The breadcrumb's Tag holds the parameters that Populate stored for it.
            var param = (sender as Breadcrumb).Tag as PopulateParams;

            PopulateListEventArgs args = new PopulateListEventArgs();
            args.InThread = param.InThread;
            args.PageSize = 20;
            args.PageIndex = param.PageIndex;
            args.Search = param.Search;
            args.Filter = param.Filter;
            args.Path = param.Path;
            args.Pathes = breadcrumbNavigation1.Pathes;
            args.AdvancedSearch = param.AdvancedSearch;
            // A new signal that nothing sets, so this query cannot be aborted.
            args.AbortSignal = new Signal();
            args.SortColumn = param.SortColumn;
            args.SortOrder = param.SortOrder;

            OnPopulateList(args);

            if (args.Items != null)
            foreach (object o in args.Items)
            {
                ListViewItem li = new ListViewItem();
                li.Tag = o;

                // The Breadcrumb context lets ListItem produce the caption used for menu entries.
                OnListItem(li, o, args.Filter, args.Path, ListItemArgs.ListItemContext.Breadcrumb);

                ModeEventArgs e = new ModeEventArgs();
                e.ToolStrip = toolStrip1;
                // Starts disabled, so only records that an UpdateMode handler explicitly enables
                // appear in the menu.
                e.Enabled = false;

                OnUpdateMode(CRUDMode.OpenPath, e, new object[] { o });

                if (e.Enabled)
                {
                    // Each entry gets its own parameters for its sub-level, starting at page 0.
                    var p = new PopulateParams(param);
                    p.PageIndex = 0;
                    p.Path = o;

                    Breadcrumb b = new Breadcrumb();
                    b.Text = li.Text;
                    b.Path = o;
                    b.Tag = p;
                    b.PopulateMenuStrip += breadcrumbNavigation1_PopulateMenuStrip;

                    list.Add(b);
                }

            }

            Cursor.Current = Cursors.Default;

            return list;
        }

        /// <summary>
        /// Stops a running load and the queued asynchronous rendering so that no work continues
        /// against a closing form.
        /// </summary>
        private void form_FormClosing(object sender, FormClosingEventArgs e)
        {
            lock (currentPopulateWorkerLock)
            {
                if (currentPopulateWorker != null)
                {
                    currentPopulateWorker.RequestStop();
                }

            }

            if (queueWorker != null)
                queueWorker.AbortAll(this);
        }

        #region myproperties
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public System.Windows.Forms.TextBox SearchTextBox
        {
            get
            {
                return this.searchTextBox;
            }
        }

        /// <summary>
        /// Null-safe in both directions; setting it raises the text box's TextChanged, which starts
        /// a search when ImmediateSearch is on.
        /// </summary>
        public string SearchText
        {
            get
            {
                if (searchTextBox == null)
                    return null;

                return searchTextBox.Text;
            }
            set
            {
                if (searchTextBox == null)
                    return;
                

                searchTextBox.Text = value;
            }
        }

        /// <summary>
        /// The column collection of the hidden listView1, serialized as content by the designer;
        /// totalColumns and exports read it.
        /// </summary>
        [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
        [MergableProperty(false)]
        public System.Windows.Forms.ListView.ColumnHeaderCollection Columns
        {
            get { return listView1.Columns; }
        }

        /// <summary>
        /// Checks the mode for the currently selected records.
        /// </summary>
        public bool ModeIsEnabled(CRUDMode mode)
        {
            return modeIsEnabled(mode);
        }

        public bool MultiSelect
        {
            get
            {
                return multiSelect;
            }
            // True enables Update and View for more than one selected record.
            set
            {
                multiSelect = value;
                updateMultiSelectListview();
            }
        }

        public bool MultiDelete
        {
            get
            {
                return multiDelete;
            }
            // True enables Delete for more than one selected record.
            set
            {
                multiDelete = value;
                updateMultiSelectListview();
            }
        }

        public bool AsyncListItems
        {
            get
            {
                return asyncListItems;
            }
            // Read by Add to decide whether ListItem runs at once.
            set
            {
                asyncListItems = value;
            }
        }

        public bool ShowSearch
        {
            get
            {
                return showSearch;
            }
            // The search inputs are filled lazily before the first load, so showing the panel
            // alone does not fill them.
            set
            {
                showSearch = value;
                pnlSearch.Visible = value;
            }
        }

        public bool ClearSearchText
        {
            get
            {
                return clearSearchText;
            }
            // Read by Populate when it builds parameters from a search text.
            set
            {
                clearSearchText = value;
            }
        }

        public bool ColumnsSortable
        {
            get
            {
                return columnsSortable;
            }
            // Only when true does Populate(int, ...) pass Columns[SortColumnIndex] as the sort
            // column.
            set
            {
                columnsSortable = value;
                updateListView();
            }
        }

        public bool ShowAdvancedSearch
        {
            get
            {
                return showAdvancedSearch;
            }
            // Fills the search inputs first when the search is shown and still empty, then shows
            // or hides the advanced panel and resizes the search panel to match.
            set
            {
                if (showAdvancedSearch == value)
                {
                    return;
                }

                if (showSearch && inputTable1.Inputs.Count == 0)
                {
                    onPopulateSearchPanel();
                }

                showAdvancedSearch = value;

                if (!DesignMode)
                {
                    pnlAdvancedSearch.Visible = value;
                    updateSearchPanelHeight(value);
                }
            }
        }

        private void updateListView()
        {

        }


        /// <summary>
        /// Collapsed height is the advanced button's bottom plus 12; expanded adds the advanced
        /// panel's height. With the layout values top 0 and height 31, the collapsed panel is 43
        /// pixels high.
        /// </summary>
        private void updateSearchPanelHeight(bool value)
        {
            pnlSearch.Height = value ? btnAdvancedSearch.Top + btnAdvancedSearch.Height + pnlAdvancedSearch.Height + 12 : btnAdvancedSearch.Top + btnAdvancedSearch.Height + 12;
            btnAdvancedSearch.Text = value ? Texts._("< Standard") : Texts._("Erweitert >");
        }

        public bool ShowFilter
        {
            get
            {
                return showFilter;
            }
            // The find-in-list panel, toggled by Ctrl+F; it filters the loaded rows without a new
            // load.
            set
            {
                showFilter = value;
                pnlFilter.Visible = value;
            }
        }

        public bool Hierarchical
        {
            get
            {
                return hierarchical;
            }
            // Shows the breadcrumbs; with it, OpenPath entries, the path keys and the arrow image
            // for openable records become active.
            set
            {
                hierarchical = value;
                breadcrumbNavigation1.Visible = value;
            }
        }

        public bool ImmediateSearch
        {
            get
            {
                return immediateSearch;
            }
            // When true, every text change in the search box starts a load, and each one stops the
            // previous.
            set
            {
                immediateSearch = value;
            }
        }

        public bool ImmediatePopulate
        {
            get
            {
                return immediatePopulate;
            }
            // Read by the filter button click to decide whether to reload.
            set
            {
                immediatePopulate = value;
            }
        }

        public int PageSize
        {
            get
            {
                return pageSize;
            }
            // Takes effect with the next load; background refreshes also read the current value.
            set
            {
                pageSize = value;
            }
        }

        #endregion

        /// <summary>
        /// The last fallback of getDialog, used when no cached, in-place or CreateDialog dialog is
        /// available.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public IDialog Dialog { get; set; }

        /// <summary>
        /// getDialog returns it first for View, and it makes View visible without a ViewData
        /// handler.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public IViewDialog ViewDialog { get; set; }

        public IMarkupViewerControl MarkupViewer
        {
            get
            {
                return markupViewer;
            }
            // Subscribes Reload on every set, so assigning the same viewer twice subscribes twice,
            // and a replaced viewer keeps its subscription.
            set
            {

                markupViewer = value;

                if (value != null)
                    value.Reload += value_Reload;
            }
        }

        /// <summary>
        /// Raises PreviewData again for the selected records, with the current path, search and
        /// advanced search.
        /// </summary>
        void value_Reload(object sender, EventArgs e)
        {
            OnPreviewData(this, SelectedDatas, new CRUDEventArgs() {
            
                Path = CurrentPath,
                Pathes = breadcrumbNavigation1.Pathes,
                Search = SearchText,
                AdvancedSearch = getAdvancedSearch()
            });
        }

        #endregion

        #region myitemproperties
        /// <summary>
        /// Gets the dataItems of selected(message+listviewitem) Items
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public ListViewItem[] SelectedItems
        {
            // Built fresh on every access from the rows in display order.
            get
            {
                List<ListViewItem> l = new List<ListViewItem>();
                foreach (CRUDTableRow r in rows.Where(m => m.Selected))
                {
                    l.Add(r.Item);
                }

                return l.ToArray();
            }
        }

        #endregion

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public object Filter
        {
            get
            {
                return filter;
            }
            // Only updates the check marks; it does not reload. A group button is checked when its
            // filter array contains the value, a plain button when its Tag is the same object or
            // Equals it.
            set
            {
                this.filter = value;

                foreach (object o in tsFilter.Items)
                {
                    if (o is ToolStripButton)
                    {
                        var d = (o as ToolStripButton).Tag as Dictionary<string, object>;
                        if (d != null)
                        {
                            (o as ToolStripButton).Checked = (d["filters"] as object[]).Contains(value);
                        }
                        else
                        {
                            (o as ToolStripButton).Checked = ((o as ToolStripButton).Tag == value || ((o as ToolStripButton).Tag != null && (o as ToolStripButton).Tag.Equals(value)));
                        }
                    }
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public object CurrentPath
        {
            // The record of the current level, null at the root.
            get
            {
                return breadcrumbNavigation1.CurrentPath;
            }
            set
            {
                breadcrumbNavigation1.CurrentPath = null;
            }
        }


        #region columnproperties
        /// <summary>
        /// Index into Columns that Populate(int, ...) uses when ColumnsSortable is set; with
        /// columns present it must be below Columns.Count or building the parameters throws.
        /// Clicking a column changes the stored parameters, not this value.
        /// </summary>
        public int SortColumnIndex { get; set; }

        public SortOrder SortOrder { get; set; }
 
        #endregion

         /// <summary>
         /// Hands the array stored on the advanced panel to UpdateVarSearchPanel with Write, so the
         /// handler copies the input values into it, and returns its first element. Returns null
         /// when the search panel was never filled.
         /// </summary>
         protected object getAdvancedSearch()
        {
            var data = pnlAdvancedSearch.Tag as object[];

            onUpdateVarSearchPanel(UpdateDirection.Write, ref data);


            if (data == null)
                return null;

            return data[0];
        }

        /// <summary>
        /// With a GetData handler and a Tag, the handler converts the stored Tag into the record
        /// for the given context; otherwise the Tag itself is returned, which is null for the
        /// placeholder row.
        /// </summary>
        public object getDataFromListItem(ListViewItem item, GetDataArgs.GetDataContext context)
        {
            if (GetData != null && item.Tag != null)
            {
                return GetData(this, DataDirection.FromListItem, item.Tag, new GetDataArgs { Context = context });
            }


            return item.Tag;
        }

        /// <summary>
        /// The reverse conversion; OnListItem stores its result as the item's Tag.
        /// </summary>
        protected object getDataToListItem(object o)
        {
            if (GetData != null)
            {
                return GetData(this, DataDirection.ToListItem, o, new GetDataArgs());
            }

            return o;
        }

        /// <summary>
        /// The Items collection of the last load that was not aborted, if it is paginated; null
        /// otherwise or before the first load.
        /// </summary>
        public IPaginatedList GetPaginatedList()
        {
            return (pnlTable.Tag as IPaginatedList);
        }

        #region PopulateListView

        /// <summary>
        /// Populate List Async
        /// </summary>
        /// <param name="pageIndex"></param>
        public void Populate(int pageIndex = 0, string search = null, bool inThread = true, bool refresh = false)
        {
            checkParentForm();

            // New load, so asynchronous rendering may be queued again for every record.
            asyncQueued.Clear();

            if (showSearch && inputTable1.Inputs.Count == 0)
            {
                onPopulateSearchPanel();
            }

            // An empty search becomes null. Example with ClearSearchText on: the text passes
            // through Strings.ClearTextForSearch with '*' before it is stored.
            var param = new PopulateParams
            {
                PageIndex = pageIndex,
                Search = String.IsNullOrEmpty(search) ? null : ClearSearchText ? Strings.ClearTextForSearch(search, '*') : search,
                listView = this,
                InThread = inThread,
                Filter = Filter,
                AdvancedSearch = getAdvancedSearch(),
                Path = CurrentPath,
                SortColumn = columnsSortable && Columns.Count > 0 ? Columns[SortColumnIndex] : null,
                SortOrder = SortOrder
            };

            // refresh is passed through to the handler as args.Refresh.
            Populate(param, refresh);
        }

        /// <summary>
        /// Clears the rows at once, stores the parameters on the current breadcrumb, shows their
        /// advanced search in the inputs and then loads on a worker thread or synchronously.
        /// Without a PopulateList handler the list only stays empty.
        /// </summary>
        public void Populate(PopulateParams populateParams, bool refresh = false)
        {
            if (hierarchical)
            {
                getImageList();
            }


            // The rows are pooled and only the header is drawn while the load runs.
            clearRows();
            updateRows();

            // Stored before loading, so paging, sorting and refresh later change and pass this
            // same object.
            breadcrumbNavigation1.Current.Tag = populateParams;

            // A stored advanced search is wrapped in a one-element array; otherwise the panel's
            // own array is used. The Read direction lets the handler show these values, so going
            // back to a level restores its advanced search in the inputs.
            var data = (populateParams.AdvancedSearch != null ? new object[] { populateParams.AdvancedSearch } : pnlAdvancedSearch.Tag) as object[];

            onUpdateVarSearchPanel(UpdateDirection.Read, ref data);

            if (PopulateList != null)
            {
                // Raised on the calling thread before the loading panel appears.
                OnBeforePopulateList(populateParams);

                // The abort button is enabled for every load started here.
                showLoading(true);

                if (populateParams.InThread)
                {
                    
                    // A handle must exist before the worker calls Invoke to return its result.
                    if (!IsHandleCreated)
                        CreateControl();

                    // The stopped worker marks its result as aborted, so only the new load is
                    // rendered.
                    if (currentPopulateWorker != null && currentPopulateWorker != null)
                    {
                        currentPopulateWorker.RequestStop();
                    }

                    // Assignment and start under the lock, so a finishing worker does not clear
                    // the new worker in between.
                    lock (currentPopulateWorkerLock)
                    {
                        currentPopulateWorker = new PopulateWorker(populateParams);
                        currentPopulateWorker.Start(populateListInThread);
                        currentPopulateWorker.Refresh = refresh;
                    }
                }
                else
                {
                    // A synchronous load runs on this thread and calls populateList directly;
                    // currentPopulateWorker is left as it is.
                    populateListInThread(new PopulateWorker(populateParams) { Refresh = refresh });
                }
            }
        }

        /// <summary>
        /// Gives the handler the same query values as the load, except that PageIndex is always 0.
        /// </summary>
        protected void OnBeforePopulateList(PopulateParams populateParams)
        {

            if (BeforePopulateList != null)
            {
                PopulateListEventArgs args = new PopulateListEventArgs();
                args.InThread = populateParams.InThread;
                args.PageSize = pageSize;
                args.PageIndex = 0;
                args.Filter = populateParams.Filter;
                args.Path = populateParams.Path;
                args.Search = populateParams.Search;
                args.Pathes = breadcrumbNavigation1.Pathes;
                args.AdvancedSearch = populateParams.AdvancedSearch;
                args.SortColumn = populateParams.SortColumn;
                args.SortOrder = populateParams.SortOrder;

                BeforePopulateList(this, args);
            }
        }

        #endregion

        /// <summary>
        /// Öffnet den Dialog, Eintrag hinzufügen
        /// </summary>
        public bool Create(object data = null)
        {
            // Opens the create dialog; data (a copy from CopyData) is handed to it as the record.
            // CreateData saves each record the dialog returns, which is then added and selected.
            // A null result from the dialog creates nothing.
            if (!modeIsEnabled(CRUDMode.Create) || inMode[(int)CRUDMode.Create])
            {
                return false;
            }

            // Wrapped even when data is null, so the dialog receives one element, a null record
            // for a blank form.
            var datas = new object[] { data };

            // A BeginMode handler can cancel by setting Cancel.
            if (!OnBeginMode(CRUDMode.Create, datas))
                return false;

            // Set only after BeginMode agreed; the finally block clears it on every exit.
            inMode[(int)CRUDMode.Create] = true;

            try
            {
                var basedialog = getDialog(datas, CRUDMode.Create);

                object[] newdata = basedialog.Execute(CRUDMode.Create, datas);

                if (newdata == null)
                {
                    return false;
                }

                CRUDEventArgs args = new CRUDEventArgs();
                args.Path = breadcrumbNavigation1.Current.Path;
                args.Pathes = breadcrumbNavigation1.Pathes;

                // Each returned record goes through CreateData; the first failure stops the loop,
                // and records added before it stay in the list.
                foreach (var o in newdata)
                {
                    if (!OnCreateData(o, args))
                    {
                        log.Fatal(Texts._("Fehler beim Anlegen: " + args.Error), args.Exception, false);
                        ExceptionHandler.Error(Texts._("Fehler beim Anlegen: " + args.Error), args.Exception);
                        return false;
                    }

                    AddAndSelect(o);
                }

                // Raised once for all records of this dialog.
                OnModified();
            }
            catch (Exception exp)
            {
                log.Fatal(Texts._("Fehler beim Anlegen"), exp, false);
                ExceptionHandler.Error(Texts._("Fehler beim Anlegen"), exp);
                return false;
            }
            finally
            {
                inMode[(int)CRUDMode.Create] = false;
                Cursor.Current = Cursors.Default;
            }

            Focus();
            return true;
        }

        /// <summary>
        /// Öffnet den Dialog, Eintrag editieren
        /// </summary>
        public bool Edit()
        {
            

            // Edit does not check modeIsEnabled itself; the key, button and menu paths check it
            // before calling.
            if (SelectedItems.Length == 0)
            {
                return false;
            }

            // Only the Create flag is tested here; the Enter key handler tests the Update flag
            // itself.
            if (inMode[(int)CRUDMode.Create])
            {
                return false;
            }
            Cursor.Current = Cursors.WaitCursor;

            var data = new List<object>();
            var listItems = new List<ListViewItem>();
            // Records come through GetData in the Update context; listItems keeps the items in the
            // same order so dialog results can be mapped back by position.
            foreach (var item in SelectedItems)
            {
                data.Add(getDataFromListItem(item, GetDataArgs.GetDataContext.Update));
                listItems.Add(item);
            }


            // Set before BeginMode so a second Edit started from a handler is refused; the finally
            // block clears it.
            inMode[(int)CRUDMode.Update] = true;


            try
            {

                if (!OnBeginMode(CRUDMode.Update, data.ToArray()))
                    return false;

                IDialog basedialog = null;

                try
                {
                    // The first selected item positions an in-place dialog over its row.
                    basedialog = getDialog(data.ToArray(), CRUDMode.Update, SelectedItems[0]);

                    // The selection is read again because creating the dialog may change it.
                    if (basedialog == null || SelectedItems.Length == 0)
                    {
                        return false;
                    }
                }
                catch (Exception)
                {
                    // Any exception while getting the dialog shows this message and ends the edit.
                    MessageBox.Show(Texts._("Funktion kann bei diesen Daten nicht verwendet werden."));

                    return false;
                }



                try
                {

                    // Returns the edited records, or null when the user cancelled.
                    object[] newdata = basedialog.Execute(CRUDMode.Update, data.ToArray());

                    CRUDEventArgs args = new CRUDEventArgs();
                    args.Path = breadcrumbNavigation1.Current.Path;
                    args.Pathes = breadcrumbNavigation1.Pathes;

                    // Results are matched to the list items by position, so the dialog must return
                    // records in the order it received them and no more of them. Example: with two
                    // selected items, [a', b'] renders a' into the first item and b' into the
                    // second.
                    if (newdata != null)
                    {

                        if (!OnUpdateData(newdata, args))
                        {
                            // Known exception types get their configured message; other failures
                            // are logged and reported.
                            if (ExceptionMessages.ContainsKey(args.Exception.GetType()))
                            {
                                MessageBox.Show(ExceptionMessages[args.Exception.GetType()]);
                            }
                            else
                            {
                                log.Fatal(Texts._("Fehler beim Aktualisieren: " + args.Error), args.Exception, false);
                                ExceptionHandler.Error(Texts._("Fehler beim Aktualisieren: " + args.Error), args.Exception);
                            }
                            inMode[(int)CRUDMode.Update] = false;
                            return false;
                        }

                        int i = 0;

                        foreach (var o in newdata)
                        {
                            ListViewItem li = listItems[i];

                            OnListItem(li, o, filter, args.Path, ListItemArgs.ListItemContext.List);

                            i++;
                        }

                        OnModified();
                    }
                    else if(!OnUndoData(data.ToArray(), args))
                    {
                        log.Fatal(Texts._("Fehler beim Aktualisieren: " + args.Error), args.Exception, false);
                        ExceptionHandler.Error(Texts._("Fehler beim Aktualisieren: " + args.Error), args.Exception);
                        inMode[(int)CRUDMode.Update] = false;
                        return false;
                    }

                }
                catch (Exception exp)
                {
                    log.Fatal(Texts._("Fehler beim Aktualisieren"), exp, false);
                    ExceptionHandler.Error(Texts._("Fehler beim Aktualisieren"), exp);
                }

                Focus();
            }
            finally
            {
                inMode[(int)CRUDMode.Update] = false;
                Cursor.Current = Cursors.Default;
            }
            return true;
        }
        /// <summary>
        /// Selects the rows whose Tag is in data, then edits; records without a row on screen are
        /// ignored.
        /// </summary>
        public bool Edit(object[] data)
        {
            this.SelectedDatas = data;
            return Edit();
        }

        /// <summary>
        /// Öffnet den ViewDialog
        /// </summary>
        public bool View()
        {
            // Unlike Edit, View checks its mode first.
            if (!modeIsEnabled(CRUDMode.View))
                return false;

            if (SelectedItems.Length == 0)
            {
                return false;
            }

            if (inMode[(int)CRUDMode.View])
            {
                return false;
            }

            var data = new List<object>();
            var items = new List<ListViewItem>();
            foreach (var item in SelectedItems)
            {
                data.Add(getDataFromListItem(item, GetDataArgs.GetDataContext.View));
                items.Add(item);
            }
            // The dialog is obtained before BeginMode, so a CreateDialog handler runs even when
            // BeginMode later cancels.
            var basedialog = getDialog(data.ToArray(), CRUDMode.View, SelectedItems[0]);
            if (basedialog == null || SelectedItems.Length == 0)
            {
                return false;
            }

            if (!OnBeginMode(CRUDMode.View, data.ToArray()))
                return false;

            inMode[(int)CRUDMode.View] = true;

            CRUDEventArgs args = new CRUDEventArgs();
            args.Path = breadcrumbNavigation1.Current.Path;
            args.Pathes = breadcrumbNavigation1.Pathes;

            // With a ViewData handler, the handler shows the records and the dialog is not
            // executed.
            if (ViewData != null)
            {
                OnViewData(data.ToArray(), args);
            }
            else
            {
                try
                {


                    basedialog.Execute(CRUDMode.View, data.ToArray());

                }
                catch (Exception exp)
                {
                    log.Fatal(Texts._("Fehler beim Aktualisieren"), exp, false);
                    ExceptionHandler.Error(Texts._("Fehler beim Aktualisieren"), exp);
                }
            }

            Focus();
            inMode[(int)CRUDMode.View] = false;

            return true;
        }

        /// <summary>
        /// aktiviert den selektierten Eintrag
        /// </summary>
        public bool Activate()
        {
            // Without a DataActivated handler nothing happens and false lets
            // listView1_ItemActivate try the next action.
            if (SelectedItems.Length == 0 || DataActivated == null)
            {
                return false;
            }

            var data = new List<object>();

            foreach (var item in SelectedItems)
            {
                data.Add(getDataFromListItem(item, GetDataArgs.GetDataContext.Activate));
            }

            CRUDEventArgs args = new CRUDEventArgs();
            args.Path = breadcrumbNavigation1.Current.Path;
            args.Pathes = breadcrumbNavigation1.Pathes;

            // The handler sets args.Cancel to report that it did not handle the activation.
            DataActivated(this, data.ToArray(), args);

            if (args.Cancel)
            {
                return false;
            }

            Focus();

            if (args.Cancel)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Resolves a typed path: for each word it searches the current level with that word,
        /// descends when exactly one record matches and stops otherwise. Example: "A B C" with one
        /// hit a for "A" and two hits for "B" yields [a]; the user is told the path was not fully
        /// resolved, and [a] is opened.
        /// </summary>
        protected void openPathInThread(object data)
        {
            // Counts as a running load, so modes and keys stay disabled meanwhile.
            loading++;
            try
            {
                var pw = data as PopulateWorker;
                var populateParams = pw.PopulateParams;

                System.Threading.Thread.CurrentThread.CurrentCulture = pw.CurrentCulture;
                System.Threading.Thread.CurrentThread.CurrentUICulture = pw.CurrentUICulture;

                var pathes = new List<object>();

                // Words come from a split on single spaces, so two spaces in a row produce an
                // empty word that is searched as an empty text.
                foreach (string search in populateParams.Words)
                {
                    PopulateListEventArgs args = new PopulateListEventArgs();
                    args.InThread = populateParams.InThread;
                    args.PageSize = pageSize;
                    args.PageIndex = 0;
                    args.Filter = populateParams.Filter;
                    args.Path = populateParams.Path;
                    args.Search = search;
                    args.Pathes = breadcrumbNavigation1.Pathes;
                    args.AdvancedSearch = populateParams.AdvancedSearch;
                    args.AbortSignal = pw.AbortSignal;
                    args.OpenPath = populateParams.OpenPath;
                    args.SortColumn = populateParams.SortColumn;
                    args.SortOrder = populateParams.SortOrder;

                    OnPopulateList(args);

                    if (args.Items.Count() != 1)
                        break;

                    pathes.Add(args.Items.First());

                    // The next word is searched below the record just found.
                    populateParams.Path = args.Items.First();

                }

                // Runs on the UI thread: it clears the worker, hides the loading panel and reports
                // a partial or failed resolution.
                Action openPath = () =>
                {
                    lock (currentPopulateWorkerLock)
                    {
                        currentPopulateWorker = null;
                    }

                    hideLoading();

                    if (pathes.Count < populateParams.Words.Length)
                    {
                        if (pathes.Count == 0)
                        {
                            MessageBox.Show(Texts._("Pfad konnte nicht gefunden werden"));
                        }
                        else
                        {
                            MessageBox.Show(Texts._("Pfad konnte nicht komplett aufgelöst werden"));
                        }
                    }

                    // Opens the resolved part as a chain of breadcrumbs and loads its last level.
                    if (pathes.Count > 0)
                        OpenPath(pathes.ToArray());



                };

                // Invoke waits until the UI thread has run openPath, and the counter is only
                // lowered afterwards.
                if (!populateParams.listView.HasBeenDisposed())
                    populateParams.listView.Invoke(openPath);

                loading--;

            }
            catch (Exception exp)
            {
                // On failure the counter is lowered and the error is logged and shown.
                loading--;
                log.Error(Texts._("Fehler beim Laden der Listview"), exp);
                ExceptionHandler.Error(Texts._("Fehler beim Laden der Listview"), exp);
            }
        }

        /// <summary>
        /// Öffnet den Pfad suchend oder Populate
        /// </summary>
        public bool OpenPath(string path, string search = null)
        {

            // Shown before the worker starts, with the abort button enabled.
            showLoading(true, Texts._("Suchen.. Bitte warten"));

            SearchText = search;

            // Path is null, so resolution always starts at the root, whatever level is open.
            var param = new PopulateParams
            {
                PageIndex = 0,
                listView = this,
                InThread = true,
                Filter = Filter,
                OpenPath = true,
                AdvancedSearch = getAdvancedSearch(),
                Path = null,
                Words = path.Split(' ')
            };

            // Registered as the current worker so the abort button and the closing form can stop
            // it.
            lock (currentPopulateWorkerLock)
            {

                currentPopulateWorker = new PopulateWorker(param);
                currentPopulateWorker.Start(openPathInThread);
            }



            return true;
        }

        /// <summary>
        /// Opens an absolute path: it stores the current level's selection, rebuilds the
        /// breadcrumbs from the given records and loads the last one.
        /// </summary>
        public bool OpenPath(object[] path, string search = null)
        {
            if (breadcrumbNavigation1.Current.Tag != null)
            {
                (breadcrumbNavigation1.Current.Tag as PopulateParams).Selection = saveSelection();
            }

            breadcrumbNavigation1.CurrentPath = null;


            if (showSearch && inputTable1.Inputs.Count == 0)
            {
                onPopulateSearchPanel();
            }


            foreach (var o in path)
            {
                ListViewItem li = new ListViewItem();

                // Breadcrumb captions come from ListItem in the List context here; OpenPath() uses
                // the Breadcrumb context.
                OnListItem(li, o, Filter, breadcrumbNavigation1.CurrentPath, ListItemArgs.ListItemContext.List);

                // Every breadcrumb gets its own parameters for its level, starting at page 0.
                var p = new PopulateParams() { PageIndex = 0, listView = this, InThread = true, Filter = Filter, AdvancedSearch = getAdvancedSearch(), Path = o };

                Breadcrumb b = new Breadcrumb();

                b.Text = li.Text;
                b.Path = o;
                b.Tag = p;
                b.PopulateMenuStrip += breadcrumbNavigation1_PopulateMenuStrip;

                breadcrumbNavigation1.Controls.Add(b);
            }
            this.Focus();

            SearchText = search;

            // Loads page 0 with the given search.
            Populate(0, search);

            return true;
        }

        /// <summary>
        /// Öffnet den selektierten Eintrag, falls möglich
        /// </summary>
        public bool OpenPath()
        {
            // Needs a selected record and a hierarchical table; the mode itself is checked by the
            // callers.
            if (SelectedItems.Length == 0 || !hierarchical)
            {
                return false;
            }


            (breadcrumbNavigation1.Current.Tag as PopulateParams).Selection = saveSelection();

            ListViewItem li = new ListViewItem();

            // The Breadcrumb context lets ListItem produce a short caption for the new breadcrumb.
            OnListItem(li, SelectedDataItem, Filter, CurrentPath, ListItemArgs.ListItemContext.Breadcrumb);

            Breadcrumb b = new Breadcrumb();

            b.Text = li.Text;
            b.Path = SelectedDataItem;
            // The breadcrumb gets no Tag here; Populate stores its parameters on whatever
            // breadcrumb is current.
            b.PopulateMenuStrip += breadcrumbNavigation1_PopulateMenuStrip;

            breadcrumbNavigation1.Controls.Add(b);
            this.Focus();

            Populate();

            return true;
        }

        /// <summary>
        /// Ein Verzeichnis nach oben Wechseln
        /// </summary>
        public void PrevPath()
        {
            breadcrumbNavigation1.PrevPath();
        }

        /// <summary>
        /// Löscht die dataItems, falls diese löschbar sind
        /// </summary>
        public bool Delete(bool message = true)
        {
            if (SelectedItems.Length == 0)
            {
                return false;
            }

            if (inMode[(int)CRUDMode.Delete])
            {
                return false;
            }

            // The confirmation can be skipped with message false, as Do and callers with their own
            // dialogs do.
            if (message == true)
            {
                if (MessageBox.Show(Texts._("Markierte Einträge wirklich löschen?"), Texts._("Frage"), MessageBoxButtons.YesNo) != DialogResult.Yes)
                {
                    return false;
                }
            }

            var datas = new List<object>();
            var items = new Dictionary<object, ListViewItem>();
            foreach (var item in SelectedItems)
            {
                // Records come through GetData in the Delete context.
                datas.Add(getDataFromListItem(item, GetDataArgs.GetDataContext.Delete));

                items[getDataFromListItem(item, GetDataArgs.GetDataContext.Delete)] = item;
            }

            // A BeginMode handler can cancel before anything is deleted.
            if (!OnBeginMode(CRUDMode.Delete, datas.ToArray()))
                return false;

            try
            {

                inMode[(int)CRUDMode.Delete] = true;
                Cursor.Current = Cursors.WaitCursor;
                CRUDEventArgs args = new CRUDEventArgs();
                args.Path = breadcrumbNavigation1.Current.Path;
                args.Pathes = breadcrumbNavigation1.Pathes;

                // A failed DeleteData leaves all rows in place.
                if (!OnDeleteData(datas.ToArray(), args))
                {
                    log.Error(Texts._("Fehler beim Löschen: " + args.Error), args.Exception);
                    ExceptionHandler.Error(Texts._("Fehler beim Löschen: " + args.Error), args.Exception);
                    return false;
                }

                int? i = saveSelection();

                // BeginUpdate hides the panel and suspends rendering; EndUpdate renders and aligns
                // again, so the remaining rows close the gap.
                BeginUpdate();

                // Rows whose Tag is among the deleted records are removed without a reload, so the
                // counts in pnlTable.Tag stay as they were loaded.
                foreach (var r in rows.Where(m => datas.Contains(m.Tag)))
                {
                    pnlRows.Controls.Remove(r);
                }


                EndUpdate();


                resetSelection(i);
            }
            finally
            {
                inMode[(int)CRUDMode.Delete] = false;
                Cursor.Current = Cursors.Default;


            }

            Focus();
            OnModified();
            return false;
        }
        /// <summary>
        /// Selects the rows of the given records first, so Delete acts on them.
        /// </summary>
        public bool Delete(object[] data, bool message = true)
        {
            this.SelectedDatas = data;
            return Delete(message);
        }

        /// <summary>
        /// Geht eine Seite weiter
        /// </summary>
        public void NextPage()
        {
            // Only acts when the last load returned a paginated list with a next page; it
            // increments the stored page index and reloads with the same parameters. The button
            // stays disabled until updateEnabled runs after the load.
            IPaginatedList paginatedList = pnlTable.Tag as IPaginatedList;
            if (paginatedList == null || !paginatedList.HasNextPage)
            {
                return;
            }

            (breadcrumbNavigation1.Current.Tag as PopulateParams).PageIndex++;

            ButtonNextPage.Enabled = false;
            Populate(breadcrumbNavigation1.Current.Tag as PopulateParams, false);
        }
        /// <summary>
        /// Geht eine Seite zurück
        /// </summary>
        public void PreviousPage()
        {
            // Mirror of NextPage for the previous page.
            IPaginatedList paginatedList = pnlTable.Tag as IPaginatedList;
            if (paginatedList == null || !paginatedList.HasPreviousPage)
            {
                return;
            }

            (breadcrumbNavigation1.Current.Tag as PopulateParams).PageIndex--;

            ButtonPrevPage.Enabled = false;
            Populate(breadcrumbNavigation1.Current.Tag as PopulateParams, false);
        }



        #region data Methods

        /// <summary>
        /// Entfernt alle dataItems welche in der Liste sind
        /// </summary>
        public void Clear()
        {
            // Stops queued rendering, pools the rows and draws only the header; the stored
            // parameters and pnlTable.Tag stay, so paging still refers to the last load.
            queueWorker.AbortAll(this);
            asyncQueued.Clear();
            clearRows();
            updateRows();
        }

        /// <summary>
        /// Fügt einen Eintrag hinzu
        /// </summary>
		public CRUDTableRow Add(object data)
        {
            // Renders the record at once unless AsyncListItems is set, removes the placeholder row
            // and appends a pooled or new row at the bottom. Only the new row is rendered, but all
            // rows are aligned again.
            ListViewItem li = new ListViewItem();

            li.Tag = data;

            if (!asyncListItems)
            {
                OnListItem(li, data, Filter, breadcrumbNavigation1.CurrentPath, ListItemArgs.ListItemContext.List);
            }

            // True for an empty panel as well as for a panel with only the placeholder row, whose
            // Tag is null; in both cases the panel is cleared.
            if (rows.All(m => m.Tag == null))
            {
                clearRows();
            }

            var row = createRow();
            row.Tag = data;
            row.Item = li;
            pnlRows.Controls.Add(row);

            // The stripe shade counts only the rows passed, so a single added row always gets the
            // unshaded colour.
            updateRows(row);
            alignRows();

            return row;
        }

        /// <summary>
        /// Aktualisiert einen Eintrag
        /// </summary>
        public bool Update(object data, bool save = false)
        {
            // Finds the row whose Tag is this same object; SingleOrDefault throws when the object
            // is shown in two rows.
            CRUDTableRow r = rows.SingleOrDefault(m => m.Tag == data);
            if (r == null)
            {
                return false;
            }

            // Re-renders first, then raises UpdateData; false means no row was found or the
            // handler reported a failure.
            OnListItem(r.Item, data, filter, CurrentPath, ListItemArgs.ListItemContext.List);
            updateRows(r);

            CRUDEventArgs args = new CRUDEventArgs();
            args.Path = breadcrumbNavigation1.Current.Path;
            args.Pathes = breadcrumbNavigation1.Pathes;

            if (!OnUpdateData(new object[] { data }, args))
                return false;

            return true;
        }

        /// <summary>
        /// Fügt mehrere Einträge hinzu
        /// </summary>
        public void AddRange(IEnumerable<object> datas)
        {
            // Each record goes through Add, so each one renders its own row and triggers a full
            // alignment.
            foreach (object basedata in datas)
            {
                Add(basedata);
            }
        }

        /// <summary>
        /// Fügt einen Eintrag hinzu und markiert ihn da dieser dann im Fokus ist
        /// </summary>
        public CRUDTableRow AddAndSelect(object data)
        {
            // Earlier selected rows are not deselected, so AddAndSelect(object[]) leaves every
            // added row selected.
            var row = Add(data);
            row.Selected = true;
            row.Focus();

            return row;
        }

        /// <summary>
        /// fügt mehrere Einträge hinzu und markiert diese
        /// </summary>
        public void AddAndSelect(object[] data)
        {
            foreach (object basedata in data)
            {
                AddAndSelect(basedata);
            }
        }

        /// <summary>
        /// Markiert den ersten Eintrag
        /// </summary>
        public void SelectFirstOrDefault()
        {
        }
        #endregion

        #region information, primitive

        /// <summary>
        /// Gibt alle Primären dataItems zurück
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public object[] Datas
        {
            // Records of all data rows, through GetData in the Datas context, in display order;
            // the placeholder row is left out.
            get
            {
                var l = new List<object>();
                foreach(var r in rows)
                {
                    if (r.Tag != null)
                    {
                        l.Add(getDataFromListItem(r.Item, GetDataArgs.GetDataContext.Datas));
                    }
                }

                return l.ToArray();
            }
        }

        /// <summary>
        /// Gibt zurück ob eine Liste leer ist oder nicht
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public bool Empty
		{
			// An empty panel or a panel holding only the placeholder row counts as empty.
			get
			{
                return rows.Count == 0 || (rows.Count == 1 && rows[0].Tag == null);
			}
		}


        /// <summary>
        /// Gibt die dataItems von selektierten Items zurück
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public object[] SelectedDatas
		{
			// Records of the selected rows through GetData, unlike SelectedDataItems, which
			// returns the raw Tags.
			get
			{
                var l = new List<object>();
                foreach (var i in SelectedItems)
                {
                    l.Add(getDataFromListItem(i, GetDataArgs.GetDataContext.Datas));
                }

                return l.ToArray();
            }
			// Selects rows whose Tag is in value, compared with Equals, and deselects the others;
			// each changed row takes the focus, so the last changed row ends up focused. A null
			// value throws.
			set
			{

                foreach (CRUDTableRow r in rows)
                {
                    if (value.Contains(r.Tag))
                    {
                        r.Selected  = true;
                        r.Focus();
                    }
                    else if (r.Selected)
                    {
                        r.Selected = false;
                        r.Focus();
                    }
                }
            }
		}

        /// <summary>
        /// Gibt die dataItems von selektierten Items zurück
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public object[] SelectedDataItems
		{
			// The raw Tags of the selected rows, without GetData.
			get
			{
                var l = new List<object>();
                foreach(var i in SelectedItems)
                {
                    l.Add(i.Tag);
                }

                return l.ToArray();
			}
		}

        /// <summary>
        /// Gibt alle Primären dataItems von gecheckten Items zurück
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public object[] CheckedDatas
		{
			// Records of the checked rows through GetData in the Datas context.
			get
			{
                var l = new List<object>();

                foreach(var r in rows.Where(m=>m.Checked))
                {
                    l.Add(getDataFromListItem(r.Item, SELTARIX.Components.Args.GetDataArgs.GetDataContext.Datas));
                }

                return l.ToArray();
			}
		}

        /// <summary>
        /// Gibt das erste dataItem des selektierten Items zurück
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public object SelectedData
		{
			// The first selected record, or null when nothing is selected.
			get
			{
                var selectedDatas = SelectedDatas;
                if (selectedDatas.Length == 0)
                {
                    return null;
                }

                return selectedDatas[0];
			}
		}

        /// <summary>
        /// Gibt das erste dataItem des selektierten Items zurück
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public object SelectedDataItem
		{
			get
			{
                var selectedDataItems = SelectedDataItems;
                if (selectedDataItems.Length == 0)
				{
					return null;
				}

                return selectedDataItems[0];
			}
		}

		/// <summary>
		/// Checked records first, then selected ones, each filtered to T, with duplicates removed
		/// by Distinct, which keeps the first occurrence. Example: checked [a, b] and selected [b,
		/// c] give [a, b, c].
		/// </summary>
		public T[] GetCheckedOrSelected<T>() where T:class
		{
            var l = new List<T>();
            l.AddRange(CheckedDatas.Where(m=>m as T!=null).Cast<T>());
            l.AddRange(SelectedDatas.Where(m => m as T != null).Cast<T>());

            return l.Distinct().ToArray();
		}

        public T[] GetSelected<T>() where T : class
        {
            var l = new List<T>();

            l.AddRange(SelectedDatas.Where(m => m as T != null).Cast<T>());

            return l.Distinct().ToArray();
        }

        public T[] GetChecked<T>() where T : class
        {
            var l = new List<T>();
            l.AddRange(CheckedDatas.Where(m => m as T != null).Cast<T>());

            return l.Distinct().ToArray();
        }
        #endregion

        #region modify

        /// <summary>
        /// Invoke runs the action on the UI thread and waits for it; called on the UI thread it
        /// runs directly. A disposed list view drops the action.
        /// </summary>
        protected void onMainThread(Action action)
        {
            if (!listView1.HasBeenDisposed())
                listView1.Invoke(action);
        }

        /// <summary>
        /// Lets func configure the deferred work, then runs it for each element of data inside a
        /// toast with progress and abort, optionally throttled, re-renders the rows of the finished
        /// entities and resolves the deferred with them. The registered callbacks route Save,
        /// Update and Uncheck into this table on the UI thread.
        /// </summary>
        public void Do<T>(Form form, object[] data, string status, string glyph, Action<CRUDTableDeferred<T, T[]>> func, TimeSpan? maxSpeed = null) where T : class
        {
            CRUDTableDeferred<T, T[]> deferred = new CRUDTableDeferred<T, T[]>();

            // Save selects the entity's row and raises UpdateData for it.
            deferred.OnSave(delegate(T entity)
            {
                onMainThread(delegate()
                {
                    this.Save(new object[] { entity });
                });
            });

            // Update re-renders the entity's row and raises UpdateData for it.
            deferred.OnUpdate(delegate(T entity)
            {
                onMainThread(delegate()
                {
                    this.Update(new object[] { entity });
                });
            });

            // Uncheck clears the check of the entity's row and renders it again.
            deferred.OnUncheck(delegate(object entity)
            {
                onMainThread(delegate()
                {
                    this.Uncheck(new object[] { entity });
                });
            });

            deferred.OnMainThreadFunc(delegate(Action action)
            {
                onMainThread(delegate()
                {
                    action();
                });
            });

            // func runs once the callbacks are registered, so it may call Save, Update or Uncheck.
            func(deferred);

            // The toast receives the same signal, and the loop below stops after the current
            // entity once it is set.
            abortSignal = deferred.AbortSignal;
            var done = new List<T>();


            CombinedProgress combinedProgress = new CombinedProgress();
            // A progress step is only created when there is more than one entity.
            if (data.Length > 1)
            {
                combinedProgress.BeginProgress("iterate");
            }
            using (FormToast formToast = new FormToast(status ?? Texts._("Vorgang wird durchgeführt"), SELTARIX.Components.Classes.FontAwesome.fa.GetImage(glyph, 30, FontStyle.Regular, Color.FromArgb(231, 234, 236)), deferred.AbortSignal))
            {
                formToast.Execute(new Win32Window(form), delegate(FormToast.ToastWrapper m)
                {
                    combinedProgress.Changed += delegate(object s, EventArgs e)
                    {
                        m.SetProgress(combinedProgress.Percent);
                    };
                    combinedProgress.StatusChanged += delegate(object s, EventArgs e)
                    {
                        m.SetStatus(combinedProgress.Info);
                    };

                    int i = 0;
                    // Every element of data is cast to T, so an element of another type throws
                    // InvalidCastException.
                    foreach (T entity in data)
                    {
                        DateTime start = DateTime.Now;
                        // Only entities for which Perform returns true count as done.
                        if (deferred.Perform(entity, combinedProgress))
                        {
                            done.Add(entity);
                        }

                        TimeSpan timeNeeded = DateTime.Now - start;
                        // Makes each entity take at least maxSpeed. Example: maxSpeed 500 ms and
                        // 120 ms of work give a sleep of 380 ms.
                        if (maxSpeed.HasValue && timeNeeded < maxSpeed)
                        {
                            TimeSpan value = maxSpeed.Value - timeNeeded;
                            System.Threading.Thread.Sleep((int)value.TotalMilliseconds);
                        }
                        i++;
                        if (data.Length > 1)
                        {
                            // Percent of entities handled. Example: 4 entities, after the third
                            // 100 / 4 * 3 = 75.
                            combinedProgress.Progress("iterate", 100.0 / (double)data.Length * (double)i);
                        }
                        // Tested after the sleep and the progress step, so the current entity is
                        // always completed.
                        if (abortSignal.IsSet)
                        {
                            break;
                        }
                    }
                }, null);
            }


            object[] em = done.ToArray();

            // Re-renders the rows of the finished entities and raises UpdateData for each shown
            // one; entities without a row are skipped.
            Update(em);
            // Aborted tells the deferred whether the run stopped early.
            deferred.Resolve(done.ToArray(), deferred.Aborted);
        }

        /// <summary>
        /// Speichert einen Eintrag, wenn OnUpdateData abonniert wurde
        /// </summary>
        public bool Save(object[] data)
        {
            // Selects the rows of data so that the re-rendering below covers exactly these
            // records.
            this.SelectedDatas = data;

            CRUDEventArgs args = new CRUDEventArgs();
            args.Path = breadcrumbNavigation1.Current.Path;
            args.Pathes = breadcrumbNavigation1.Pathes;

            // On failure, known exception types show their configured message; others are logged
            // and reported.
            if (!OnUpdateData(data, args))
            {
                if (ExceptionMessages.ContainsKey(args.Exception.GetType()))
                {
                    MessageBox.Show(ExceptionMessages[args.Exception.GetType()]);
                }
                else
                {
                    log.Fatal(Texts._("Fehler beim Aktualisieren: " + args.Error), args.Exception, false);
                    ExceptionHandler.Error(Texts._("Fehler beim Aktualisieren: " + args.Error), args.Exception);
                }
                inMode[(int)CRUDMode.Update] = false;
                return false;
            }

            int i = 0;
            // Items are rendered again from their own Tag; records without a row are not rendered.
            foreach (ListViewItem item in SelectedItems)
            {
                OnListItem(item, item.Tag, filter, args.Path, ListItemArgs.ListItemContext.List);
                i++;
            }

            OnModified();

            return true;
        }

        /// <summary>
        /// Calls Update(object) for each record, so UpdateData is raised once per record.
        /// </summary>
        public void Update(object[] data)
        {
            foreach (object o in data)
            {
                Update(o);
            }
        }

        /// <summary>
        /// Rows are found by reference; records without a row are skipped. The row's item is
        /// unchecked and rendered again.
        /// </summary>
        public void Uncheck(params object[] data)
        {
            foreach (var d in data)
            {
                var r = rows.SingleOrDefault(m => m.Tag == d);

                if (r == null)
                    continue;

                r.Item.Checked = false;

                OnListItem(r.Item, d, this.filter, CurrentPath, ListItemArgs.ListItemContext.List);

                updateRows(r);
            }
        }

        /// <summary>
        /// Converts an object into a ListViewItem. Depends of course on the ListItem Event.
        /// In difference to the populated ListViewItem, the Item is not checked because the populating item on check runs an action to the db
        /// </summary>
        public ListViewItem ToListViewItem(object data)
        {
            // Only renders; the record is stored as Tag by OnListItem.
            var li = new ListViewItem();
            OnListItem(li, data, Filter, breadcrumbNavigation1.CurrentPath, ListItemArgs.ListItemContext.List);
            return li;
        }
        #endregion
        #endregion

        #region methods

        /// <summary>
        /// Adds a filter button whose Tag is the filter value. The first button added is checked,
        /// and Filter takes the first value when it is still null. Example: AddFilter("All", null)
        /// keeps Filter null, so the next AddFilter sets Filter to its value, and the Filter setter
        /// then checks that second button instead of the first.
        /// </summary>
        public void AddFilter(string s, object value, bool bold=false, Image image = null)
        {
            filters[s] = value;

            ToolStripButton button = new ToolStripButton();
            button.Text = s;
            button.Image = image;
            button.Tag = value;
            button.Click += button_FilterClick;

            // Only the first button of the strip starts checked.
            button.Checked = tsFilter.Items.Count == 0;

            button.DisplayStyle = ToolStripItemDisplayStyle.Text;

            // With an image, an empty caption shows the image alone, otherwise image and text.
            if (image != null)
            {
                if (string.IsNullOrEmpty(s))
                {
                    button.DisplayStyle = ToolStripItemDisplayStyle.Image;
                }
                else
                {
                    button.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
                }
            }

            if (bold)
                button.Font = new Font(button.Font, FontStyle.Bold);

            tsFilter.Items.Add(button);

            // The strip is hidden until the first filter is added.
            tsFilter.Visible = tsFilter.Items.Count > 0;

            if (Filter == null)
                Filter = value;
        }

        /// <summary>
        /// Adds a filter group: a main button showing the first caption and filter, an arrow button
        /// whose Tag holds the captions, the filters and the main button for the drop-down, and a
        /// closing separator. captions and filters must be parallel arrays of the same length, and
        /// empty arrays make First throw.
        /// </summary>
        public void AddFilterGroup(string[] captions, object[] filters)
        {
            // A separator is only added when the strip does not already end with one.
            if (tsFilter.Items.Count > 0 && !(tsFilter.Items[tsFilter.Items.Count - 1] is ToolStripSeparator))
                tsFilter.Items.Add(new ToolStripSeparator());

            ToolStripButton button = new ToolStripButton();
            button.Text = captions.First();
            button.Tag = filters.First();
            button.Click += button_FilterClick;

            // The main button is checked when no filter is active yet.
            if (Filter == null)
                button.Checked = true;

            tsFilter.Items.Add(button);

            tsFilter.Visible = true;

            ToolStripButton buttonGroup = new ToolStripButton();
            buttonGroup.Image = Resources.arrow_down;
            buttonGroup.Tag = new Dictionary<string, object>() { { "captions", captions }, { "filters", filters }, { "button",button } };
            buttonGroup.Click += button_FilterGroupClick;

            tsFilter.Items.Add(buttonGroup);
            tsFilter.Items.Add(new ToolStripSeparator());

            if (Filter == null)
                Filter = filters.First();
        }

        /// <summary>
        /// Loads records of the current list directly through PopulateList on the calling thread,
        /// in chunks of at most 500. With all, fetching starts at chunk 0 and continues until
        /// TotalCount or maxCount is reached or the returned list has no next page; otherwise only
        /// the current page is loaded. Example: TotalCount 1200 and maxCount 1000 give two chunks
        /// of 500, and 1000 records are returned.
        /// Needs a paginated list in pnlTable.Tag.
        /// </summary>
        public IEnumerable<T> GetPopulateItems<T>(bool all = true, int maxCount = 1000) where T : class
        {
            // The current level must be paginated, because pl is dereferenced without a check.
            var pl = pnlTable.Tag as IPaginatedList;
            var params_ = breadcrumbNavigation1.Current.Tag as PopulateParams;

            // The total of records with all, otherwise the page size of the current page.
            int count = all ? pl.TotalCount : pl.PageSize;

            PopulateListEventArgs args = new PopulateListEventArgs();
            args.InThread = false;
            // Chunks of at most 500; a count of 0 gives a page size of 0.
            args.PageSize = Math.Min(500, count);
            args.PageIndex = all ? 0 : pl.PageIndex;
            args.Search = params_.Search;
            args.Filter = params_.Filter;
            args.Path = params_.Path;
            args.Pathes = breadcrumbNavigation1.Pathes;
            args.AdvancedSearch = params_.AdvancedSearch;
            args.ListViewItems = new List<ListViewItem>();
            args.SortColumn = params_.SortColumn;
            args.SortOrder = params_.SortOrder;

            OnPopulateList(args);

            List<T> items = new List<T>();
            // Cast throws when the handler returns records that are not T.
            items.AddRange(args.Items.Cast<T>());

            // Stops as soon as the returned Items are not paginated. The result is not trimmed, so
            // maxCount 700 with TotalCount 1200 still returns two chunks, 1000 records.
            while (items.Count < count && items.Count < maxCount && (args.Items as IPaginatedList)?.HasNextPage == true)
            {
                args.PageIndex++;
                OnPopulateList(args);
                items.AddRange(args.Items.Cast<T>());
            }

            return items.ToArray();
        }


        /// <summary>
        /// Loads the records below path with the current level's search, filter, advanced search
        /// and sort, on the calling thread; the hierarchical export uses it for every level. Chunk
        /// size and the stop count come from the current level's paginated list.
        /// </summary>
        public IEnumerable<T> GetPopulateItems<T>(object path, bool all = true) where T : class
        {

            var pl = pnlTable.Tag as IPaginatedList;
            bool hasPages = pl != null;

            // When the current level is not paginated, a new PaginatedList supplies the counts and
            // hasPages is false, so only the first call's records are returned.
            if (pl == null)
                pl = new PaginatedList<object>(1, 1000, 1000);

            var params_ = breadcrumbNavigation1.Current.Tag as PopulateParams;

            int count = all ? pl.TotalCount : pl.PageSize;

            PopulateListEventArgs args = new PopulateListEventArgs();
            args.InThread = false;
            args.PageSize = Math.Min(500, count);
            args.PageIndex = all ? 0 : pl.PageIndex;
            args.Search = params_.Search;
            args.Filter = params_.Filter;
            args.Path = path;
            args.Pathes = breadcrumbNavigation1.Pathes;
            args.AdvancedSearch = params_.AdvancedSearch;
            args.ListViewItems = new List<ListViewItem>();
            args.SortColumn = params_.SortColumn;
            args.SortOrder = params_.SortOrder;

            OnPopulateList(args);

            List<T> items = new List<T>();
            items.AddRange(args.Items.Cast<T>());

            // & evaluates both operands, and the result equals the && form.
            while (items.Count < count & hasPages && (args.Items as IPaginatedList)?.HasNextPage == true)
            {
                args.PageIndex++;
                OnPopulateList(args);
                items.AddRange(args.Items.Cast<T>());
            }

            return items.ToArray();
        }

        /// <summary>
        /// Asks for a space-separated path and resolves it with OpenPath(string); bound to the 'o'
        /// key.
        /// </summary>
        private void diveIntoPath()
        {
            using (FormInputDialog dialog = new FormInputDialog())
            {

                var path = dialog.Execute(Texts._("Pfad öffnen"), "");

                if (!String.IsNullOrEmpty(path))
                {
                    OpenPath(path);
                }
            }
        }
        /// <summary>
        /// Asks for a 1-based page number, rejects text, 0 and numbers above TotalPages, and loads
        /// page number minus one. Example: "3" loads PageIndex 2. Populate(int) rebuilds the
        /// parameters from the current filter, path and advanced search, without a search text.
        /// </summary>
        private void gotoPage(IPaginatedList paginatedList)
        {
            using (FormInputDialog dialog = new FormInputDialog())
            {

                var page = dialog.Execute(Texts._("Seite"), "");

                if (!String.IsNullOrEmpty(page))
                {
                    int i = 0;
                    if (!int.TryParse(page, out i) || i < 1 || i > paginatedList.TotalPages)
                    {
                        MessageBox.Show(Texts._("Die eingegebene Seitenzahl ist ungültig."));
                        return;
                    }

                    Populate(Convert.ToInt16(page) - 1);
                }

            }

        }

        protected void populateFilterToolStrip()
        {
        }

        /// <summary>
        /// A drop-down entry moves its caption and filter onto the group's main button and clicks
        /// it, which applies the filter through button_FilterClick.
        /// </summary>
        private void button_FilterGroupItemClick(object sender, EventArgs e)
        {

            var d = (sender as ToolStripMenuItem).Tag as Dictionary<string, object>;
            string caption = d["caption"] as string;
            object filter = d["filter"];
            ToolStripButton button = d["button"] as ToolStripButton;

            button.Text = caption;
            button.Tag = filter;
            button.PerformClick();
        }

        /// <summary>
        /// Builds a menu of the group's entries below the main button and checks the entry whose
        /// filter is the same object as Filter; == on object compares references, so equal boxed
        /// values are not checked.
        /// </summary>
        private void button_FilterGroupClick(object sender, EventArgs e)
        {

            var d = (sender as ToolStripButton).Tag as Dictionary<string, object>;
            string[] captions = d["captions"] as string[];
            object[] filters = d["filters"] as object[];
            ToolStripButton button = d["button"] as ToolStripButton;



            ContextMenuStrip cm = new ContextMenuStrip();

            for (int i = 0; i < captions.Length; i++)
            {

                var e_ = new Dictionary<string, object>();
                e_.Add("caption", captions[i]);
                e_.Add("filter", filters[i]);
                e_.Add("button", button);

                cm.AddMenuItem(captions[i], new EventHandler(button_FilterGroupItemClick), e_).Checked = filters[i] == Filter;

            }


            // Screen point at the bottom left of the main button, so the menu opens beneath it.
            Point p = tsFilter.PointToScreen(new Point(button.Bounds.Location.X, button.Bounds.Bottom));


            cm.Show(p, ToolStripDropDownDirection.BelowRight);


        }

        /// <summary>
        /// Sets Filter, which updates the check marks, and clears the search box; with
        /// immediatePopulate and stored parameters, it also stores the filter, resets path and
        /// search and reloads.
        /// </summary>
        private void button_FilterClick(object sender, EventArgs e)
        {
            Filter = (sender as ToolStripButton).Tag;
            // Clearing the text raises TextChanged; with ImmediateSearch that starts a search,
            // which the reload below then stops.
            searchTextBox.Text = "";
            if (immediatePopulate && breadcrumbNavigation1.Current.Tag is PopulateParams)
            {
                (breadcrumbNavigation1.Current.Tag as PopulateParams).Filter = (sender as ToolStripButton).Tag;
                (breadcrumbNavigation1.Current.Tag as PopulateParams).Path = null;
                // Returns the navigation to the root level, matching the null path stored above.
                breadcrumbNavigation1.CurrentPath = null;
                (breadcrumbNavigation1.Current.Tag as PopulateParams).Search = null;
                Populate(breadcrumbNavigation1.Current.Tag as PopulateParams, false);

            }
        }

        private int? saveSelection()
        {
            return -1;
        }

        #region loadinglabelAndPanel
        /// <summary>
        /// Centres the loading panel in the control, resets the progress bar to marquee and enables
        /// the abort button as requested. Example: a 1464 x 745 control and a 382 x 134 panel give
        /// location (541, 305).
        /// </summary>
        protected void showLoading(bool abort, string text = null)
        {
            
            // Without text the default loading caption is shown.
            if (text == null)
                text = Texts._("Laden.. Bitte warten");

            LoadingLabell.Text = text;
            pnlLoading.Location = new Point((this.Width / 2) - (pnlLoading.Width / 2), (this.Height / 2) - (pnlLoading.Height / 2));
            pnlLoading.Visible = true;
            // Reset to marquee each time because ProgressFunc switches the bar to blocks.
            progressBar1.Style = ProgressBarStyle.Marquee;
            btnAbort.Enabled = abort;
        }

        protected void hideLoading()
        {
            pnlLoading.Visible = false;
        }
        #endregion

        #endregion

        #region eventhandling

        /// <summary>
        /// Enter clicks the search button; Handled keeps the text box from processing the Enter
        /// character.
        /// </summary>
        private void searchTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)Keys.Enter)
            {
                e.Handled = true;
                btnSearch.PerformClick();
            }
        }

        /// <summary>
        /// Lets the handler fill the in-place dialog's inputs for the records.
        /// </summary>
        protected virtual void OnCreateDialogInPlace(IDialogInPlace dialog, object[] data)
        {
            if (CreateDialogInPlace != null)
            {
                CreateDialogInPlace(this, dialog, data, new CreateDialogArgs { Path = breadcrumbNavigation1.Current.Path, Pathes = breadcrumbNavigation1.Pathes });
            }
        }

        /// <summary>
        /// data is passed by reference, so the handler may replace the array.
        /// </summary>
        protected virtual void OnUpdateVarInPlace(UpdateDirection direction, ref object[] data, UpdateVarArgs args)
        {
            if (UpdateVarInplace != null)
            {
                UpdateVarInplace(this, direction, ref data, args);
            }
        }

        /// <summary>
        /// The dialog for a mode: ViewDialog for View, then a cached dialog that can handle the
        /// data, then (Inplace with UpdateVarInplace) a FormDialogInplace laid over the item's row,
        /// then the CreateDialog handler's dialog (cached when it can be recycled), then Dialog.
        /// Throws when there is none.
        /// </summary>
        protected IDialog getDialog(object[] data, CRUDMode mode, ListViewItem item = null, object tag = null)
        {
            // View prefers ViewDialog over every other source.
            if (ViewDialog != null && mode == CRUDMode.View)
                return ViewDialog;

            // Reuses a cached dialog of the same mode only when it reports it can handle these
            // records.
            var cachedDialog = dialogCache.FirstOrDefault(m => m.Mode == mode && m.Dialog.CanHandle(mode, data) == true);
            if (cachedDialog != null)
                return cachedDialog.Dialog;

            // In-place dialogs are created new each time and never cached.
            if (UpdateVarInplace != null && Inplace)
            {
                var dialog = new FormDialogInplace();
                dialog.Mode = mode;

                // Over the item's row, or over the header for a new record.
                Control row = (Control)rows.FirstOrDefault(m => item != null && m.Item == item) ?? rowHeader;
                // Positions the dialog at the screen position of the row or header found above.
                dialog.SetClientScreenPosition(row.PointToScreen(Point.Empty));

                OnCreateDialogInPlace(dialog, data);
                // Value transfers go through dialog_UpdateVar, which forwards them to
                // UpdateVarInplace.
                dialog.UpdateVar += dialog_UpdateVar;
                dialog.FitToInputTable(dialog.InputTable, true, true);

                return dialog;
            }

            // The CreateDialog handler may supply a dialog; null falls through to Dialog.
            var d = OnCreateDialog(data, mode, tag);
            if (d != null)
            {
                if (d.CanRecycle())
                {
                    // Trims from the end while more than 10 are cached, then adds, so the cache
                    // holds at most 11. Example: 11 entries become 10, then 11 again.
                    while (dialogCache.Count > 10)
                        dialogCache.Remove(dialogCache.Last());

                    dialogCache.Add(new CachedDialog { Dialog = d, Mode = mode });
                }

                return d;
            }

            // The dialog set through the Dialog property is the last choice.
            if (Dialog != null)
                return Dialog;

            throw new Exception("No Dialog given");
        }

        /// <summary>
        /// Returns the dialog a CreateDialog handler put into args.Dialog, or null without a
        /// handler or when the handler set none.
        /// </summary>
        protected virtual IDialog OnCreateDialog(object[] data, CRUDMode mode, object tag = null)
        {
            CreateDialogArgs args = new CreateDialogArgs();
            args.Path = breadcrumbNavigation1.Current.Path;
            args.Pathes = breadcrumbNavigation1.Pathes;
            args.Filter = filter;
            args.Tag = tag;

            if (CreateDialog != null)
                CreateDialog(this, data, mode, args);

            return args.Dialog;
        }

        /// <summary>
        /// Wraps the dialog's request in new arguments naming the dialog, the in-place dialog and
        /// its input table, forwards it to UpdateVarInplace and copies Success, HasMore and the
        /// errors back.
        /// </summary>
        void dialog_UpdateVar(object sender, UpdateDirection direction, ref object[] data, UpdateVarArgs args)
        {
            UpdateVarArgs newArgs = new UpdateVarArgs();
            newArgs.Dialog = sender as IDialog;
            newArgs.InplaceDialog = sender as IDialogInPlace;
            newArgs.Success = args.Success;
            newArgs.Index = args.Index;
            newArgs.InputTable = sender is IDialogInPlace ? (sender as IDialogInPlace).InputTable : null;

            OnUpdateVarInPlace(direction, ref data, newArgs);

            args.Success = newArgs.Success;
            args.HasMore = newArgs.HasMore;
            args.Errors.AddRange(newArgs.Errors);

        }



        protected void resetSelection(int? index)
        {
        }

        protected void updateMultiSelectListview()
        {


        }
        #endregion

        #region override
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Refreshes the buttons once the handlers attached by the host are in place.
            updateEnabled();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);

            // Keeps the loading panel centred while it is shown.
            if (LoadingLabell.Visible)
                showLoading(true);

            Arrange();
        }

        /// <summary>
        /// Hides the row panel while rows are rendered and aligned so it does not repaint row by
        /// row; the finally block shows it again even when rendering throws.
        /// </summary>
        public void Arrange()
        {
            try
            {
              pnlRows.Hide();
              updateRows();

              alignRows();
            }
            finally
            {
                pnlRows.Show();
            }
        }

        /// <summary>
        /// Every control of the panel is cast to CRUDTableRow, so the panel must hold only rows.
        /// Each row is cleared and pooled before the controls are removed.
        /// </summary>
        protected void clearRows()
        {
            foreach(var c in pnlRows.Controls.Cast<CRUDTableRow>())
            {
                c.Clear();
                cachedRows.Add(c);
            }

            pnlRows.Controls.Clear();
        }

        protected CRUDTableRow createRow()
        {
            // Pooled rows keep the handlers attached when they were created, so reuse never
            // attaches them twice.
            if (cachedRows.Any())
            {
                var row = cachedRows.First();
                cachedRows.Remove(row);
                return row;
            }

            // A new row takes the keys and the double-click that the hidden listView1 had.
            var created = new CRUDTableRow();
            created.KeyDown += listView1_KeyDown;
            created.KeyUp += listView1_KeyUp;
            created.KeyPress += listView1_KeyPress;
            created.DoubleClick += listView1_ItemActivate;
            return created;
        }

        /// <summary>
        /// Renders the given rows, or every data row when none is passed, with the current columns
        /// and spacing; the header is drawn only when no rows are passed. Does nothing while
        /// updates are suspended.
        /// </summary>
        protected void updateRows(params CRUDTableRow[] rows)
        {
            if (inUpdate > 0)
                return;
            


            // The row height is measured once. The sample text covers tall and descending letters;
            // with a text height of 16 and padding 4, 16 + 8 = 24 is raised to the minimum of 26.
            if (rowHeight < 0)
            {
                using (Graphics g = Graphics.FromImage(new Bitmap(10, 10)))
                {
                    SizeF s=  g.MeasureString("Qqg|HH", Font);
                    rowHeight= Math.Max(26, (int)s.Height + rowPadding * 2);
                }
            }

            if (!rows.Any())
            {
                rowHeader.Table = this;

                rowHeader.Update(totalColumns, 0, rowHeight, columnSpacing, Font, rowHeader.ForeColor);
            }

            int index = 1;
            // Rows without a record, such as the placeholder, are not rendered here.
            foreach (var r in this.rows.Where(m=>m.Tag!=null && (!rows.Any() || rows.Contains(m))))
            {

                // Each render builds a new toolbar for the row, filled by OnPopulateToolStrip with
                // the edit, delete and preview buttons for that record, so the buttons reflect the
                // current modes.
                ToolStrip toolStrip = new ToolStrip();
                ContextMenuStrip contextMenu = new ContextMenuStrip();

                toolStrip.Tag = 1;
                OnPopulateToolStrip(toolStrip, new object[] { r.Tag }, new CRUDEventArgs());
                // Filled when it opens (a right-click selects the row first).
                contextMenu.Opening += (s, e) => { contextMenu.Items.Clear(); pouplateContextMenu(contextMenu, Point.Empty); e.Cancel = contextMenu.Items.Count == 0; };

                // The base colour is reset before striping, so rendering the same row again does
                // not darken it twice.
                r.NormalColor = pnlRows.BackColor;
                r.ForeColor = pnlRows.ForeColor;

                r.Table = this;
                r.Update(r.Item, totalColumns, rowPadding, rowHeight, columnSpacing, Font, this.ForeColor, toolStrip, contextMenu);

                // Every second rendered row is 5 darker per channel; a window colour of 255 gives
                // 250.
                if (index % 2 == 0)
                {
                    r.NormalColor = Color.FromArgb(255, r.NormalColor.R - 5, r.NormalColor.G - 5, r.NormalColor.B - 5);
                }
                index++;
            }
        }

        /// <summary>
        /// Stacks rows from the top with rowSpacing between them and gives every row and the header
        /// the sum of the column widths. Example: row height 26 and spacing 4 give tops 0, 30 and
        /// 60.
        /// </summary>
        protected void alignRows(params CRUDTableRow[] rows)
        {
            int top = 0;
            var maxWidth = totalColumns.Sum(m => m.Width);
            rowHeader.Width = maxWidth;

            foreach (var r in this.rows.Where(m=> !rows.Any() || rows.Contains(m)))
            {
                r.Top = top;
                r.Width = maxWidth;
                top += r.Height + rowSpacing;
            }
        }
        #endregion

        #region onevents
        /// <summary>
        /// The data events share one pattern: the handler reports through args.Success, and without
        /// a handler the step counts as successful.
        /// </summary>
        protected virtual bool OnCreateData(object data, CRUDEventArgs args)
        {
            if (CreateData != null)
            {
                CreateData(this, data, args);
                return args.Success;
            }

            return true;
        }

        protected virtual bool OnCheckedData(object data, bool isChecked, CRUDEventArgs args)
        {
            if (CheckedData != null)
            {
                CheckedData(this, data, isChecked, args);
                return args.Success;
            }

            return true;
        }

        protected virtual bool OnUpdateData(object[] data, CRUDEventArgs args)
        {
            if (UpdateData != null)
            {
                UpdateData(this, data, args);
                return args.Success;
            }

            return true;
        }

        /// <summary>
        /// Returns the handler's copy, or null without a handler, in which case Create opens a
        /// blank record.
        /// </summary>
        protected virtual object OnCopyData(object data, CRUDEventArgs args)
        {
            if (CopyData != null)
            {
                return CopyData(this, data, args);
            }

            return null;
        }

        protected virtual bool OnViewData(object[] data, CRUDEventArgs args)
        {
            if (ViewData != null)
            {
                ViewData(this, data, args);
                return args.Success;
            }

            return true;
        }

        protected virtual bool OnDeleteData(object[] data, CRUDEventArgs args)
        {
            if (DeleteData != null)
            {
                DeleteData(this, data, args);
                return args.Success;
            }

            return true;
        }

        protected virtual bool OnUndoData(object[] data, CRUDEventArgs args)
        {
            if (UndoData != null)
            {
                UndoData(this, data, args);
                return args.Success;
            }

            return true;
        }

        /// <summary>
        /// Cancel set by the handler stops the mode before any dialog opens.
        /// </summary>
        protected virtual bool OnBeginMode(CRUDMode mode, object[] data)
        {
            BeginModeArgs args = new BeginModeArgs(null);
            args.Path = breadcrumbNavigation1.Current.Path;
            args.Filter = Filter;
            args.Pathes = breadcrumbNavigation1.Pathes;

            if (BeginMode != null)
            {
                BeginMode(this, mode, data, args);
            }

            return !args.Cancel;
        }

        protected ImageList getImageList()
        {
            return smallImageList;
        }


        /// <summary>
        /// Stores the image's index in its Tag, so the same Image object is added to the list only
        /// once. The small image list must be set, or adding throws.
        /// </summary>
        protected int getImageIndex(Image image)
        {
            if (image.Tag != null)
            {
                return Convert.ToInt16(image.Tag);
            }


            var i = getImageList();

            i.Images.Add(image);

            image.Tag = i.Images.Count - 1;

            return i.Images.Count - 1;
        }

        #endregion

        #region events

        /// <summary>
        /// Switches auto refresh off so that timer ticks cannot start loads after the handle is
        /// gone; AutoRefresh stays false afterwards.
        /// </summary>
        protected override void OnHandleDestroyed(EventArgs e)
        {
            autoRefresh = false;
            autoRefreshTimer.Stop();
            base.OnHandleDestroyed(e);
        }

        /// <summary>
        /// Hands the input table and the current advanced search to the SaveSearch handler.
        /// </summary>
        protected virtual void OnSaveSearch()
        {
            if (SaveSearch != null)
            {
                SaveSearch(this, inputTable1, this.getAdvancedSearch());
            }
        }

        /// <summary>
        /// Renders a record into a list item: the Tag comes through GetData, the colours are reset,
        /// ListItem fills text and subitems, and in hierarchical mode an arrow image is set when
        /// OpenPath is enabled and the handler chose no image. During threaded loads this runs on
        /// the worker thread, together with the ListItem and UpdateMode handlers.
        /// </summary>
        protected virtual void OnListItem(ListViewItem item, object o, object filter, object path, ListItemArgs.ListItemContext context = ListItemArgs.ListItemContext.List)
        {
            item.Tag = getDataToListItem(o);

            item.BackColor = pnlRows.BackColor;
            item.ForeColor = pnlRows.ForeColor;

            if (ListItem != null)
            {
                ListItem(this, item, item.Tag, new ListItemArgs { ForeColor = this.ForeColor, Filter = filter, Context = context, Path = path });
            }

            
            
            if (hierarchical)
            {
                ModeEventArgs e = new ModeEventArgs();
                e.Enabled = false;

                // The result only decides the arrow image; the item is rendered either way.
                OnUpdateMode(CRUDMode.OpenPath, e, new object[] { item.Tag });

                if (e.Enabled && item.ImageIndex < 0)
                {
                    item.ImageIndex = getImageIndex(arrowRightImage);
                }
            }
        }

        protected virtual void QueueOnListItem(ListViewItem item, object o)
        {

            if (!asyncQueued.ContainsKey(item.Tag))
            {
                asyncQueued.Add(item.Tag, true);
                item.Text = "...";
                queueWorker.QueueAction(this, queueWorkerFinished, this, o, delegate (MultiThreadedQueueWorker.Item m)
                {
                    ListViewItem li = new ListViewItem();
                    li.Tag = o;

                    return li;
                });
            }

        }

        /// <summary>
        /// Adds status and progress callbacks that marshal to the UI thread, keeps the arguments on
        /// the abort button and raises PopulateList. The callbacks are added on every call, so
        /// arguments reused for several calls collect several of them.
        /// </summary>
        protected virtual void OnPopulateList(PopulateListEventArgs args)
        {
            args.StatusFunc += delegate(string status)
            {
                Action action = delegate ()
                {
                    LoadingLabell.Text = status;
                };

                // Invoke waits for the UI thread; a disposed control drops the update.
                if (!this.HasBeenDisposed())
                    this.Invoke(action);
            };

            args.ProgressFunc += delegate (double percent)
            {
                Action action = delegate ()
                {
                    if (progressBar1.Style != ProgressBarStyle.Blocks)
                    {
                        progressBar1.Style = ProgressBarStyle.Blocks;
                    }
                    // The progress bar keeps its default range, so handlers must report 0 to 100;
                    // other values make the assignment throw.
                    progressBar1.Value = (int)(percent);
                };

                if (!this.HasBeenDisposed())
                    this.Invoke(action);
            };

            btnAbort.Tag = args;
            if (PopulateList != null)
            {
                PopulateList(this, args);
            }
        }

        /// <summary>
        /// Shows a wait cursor while the handler fills the markup viewer.
        /// </summary>
        protected virtual void OnPreviewData(object sender, object[] data, CRUDEventArgs args)
        {
            if (PreviewData != null)
            {
                Cursor.Current = Cursors.WaitCursor;
                PreviewData(this, data, args, this.MarkupViewer);
                Cursor.Current = Cursors.Default;
            }
        }

        protected void schedulePreview(object[] data)
        {
        }

        protected virtual void OnSelectionChanged()
        {
            if (SelectionChanged != null)
            {
                SelectionChanged(this);
            }
        }

        /// <summary>
        /// Passes the mouse press on to this control's MouseDown.
        /// </summary>
        private void listView1_MouseDown(object sender, MouseEventArgs e)
        {
            base.OnMouseDown(e);
        }

        private ContextMenuStrip createContextMenu(Point location, bool clipBoard = true)
        {
            ContextMenuStrip cm = new ContextMenuStrip();

            pouplateContextMenu(cm, location, clipBoard);

            return cm;
        }

        /// <summary>
        /// Builds the context menu: open, check all or none, select, view, create, edit, copy and
        /// delete when their modes allow, then copies of the enabled, captioned toolbar items not
        /// marked as built in, then export and refresh entries; finally the PopulateContextMenu
        /// handler may change the menu.
        /// </summary>
        private void pouplateContextMenu(ContextMenuStrip cm, Point location, bool clipBoard = true)
        {

            if (Hierarchical && modeIsEnabled(CRUDMode.OpenPath))
            {
                cm.AddMenuItem(Texts._("Öffnen"), new EventHandler(contextOpenPath_Click));
            }

            if (CheckBoxes && rows.Count > 0)
            {
                cm.AddMenuItem(Texts._("Alle markieren"), new EventHandler(contextSelectAll_Click));
                cm.AddMenuItem(Texts._("Alle entmarkieren"), new EventHandler(contextSelectNone_Click));
            }

            if (DataActivated != null && SelectedItems.Length != 0)
            {
                cm.AddMenuItem(Texts._("Auswählen"), new EventHandler(contextSelect_Click), null, Properties.Resources.btn_select);
            }

            if (modeIsEnabled(CRUDMode.View))
            {
                cm.AddMenuItem(Texts._("Ansehen"), new EventHandler(contextView_Click), null, SELTARIX.Components.Properties.Resources.Zooms);
            }

            if (modeIsEnabled(CRUDMode.Create))
            {
                cm.AddMenuItem(Texts._("Hinzufügen"), new EventHandler(contextCreate_Click), null, SELTARIX.Components.Properties.Resources.btn_add);
            }

            if (modeIsEnabled(CRUDMode.Update))
            {
                cm.AddMenuItem(Texts._("Bearbeiten"), new EventHandler(contextUpdate_Click), null, Properties.Resources.btn_edit);
            }

            if (CopyData != null && modeIsEnabled(CRUDMode.Update))
            {
                cm.AddMenuItem(Texts._("Kopieren"), new EventHandler(contextCopy_Click));
            }

            if (modeIsEnabled(CRUDMode.Delete))
            {
                cm.AddSeparator();
                cm.AddMenuItem(Texts._("Löschen"), new EventHandler(contextDelete_Click), null, Properties.Resources.btn_delete);
            }

            // Refreshes the toolbar first, so the Enabled states copied below are current.
            updateEnabled();

            foreach (object o in toolStrip1.Items)
            {
                if (o is ToolStripButton)
                {
                    // Convert.ToInt64 turns a null Tag into 0, so untagged items are copied.
                    if (Convert.ToInt64((o as ToolStripButton).Tag) != 123456 && (o as ToolStripButton).Enabled)
                    {
                        ToolStripButton btn = o as ToolStripButton;
                        if (String.IsNullOrEmpty(btn.Text))
                        {
                            continue;
                        }

                        // The menu item keeps the toolbar button as its Tag, and
                        // toolStripItem_Click clicks that button.
                        cm.AddMenuItem(btn.Text, new EventHandler(toolStripItem_Click), btn, btn.Image);
                    }
                }
                else if (o is ToolStripDropDownItem)
                {
                    if (Convert.ToInt64((o as ToolStripDropDownItem).Tag) != 123456 && (o as ToolStripDropDownItem).Enabled && (o as ToolStripDropDownItem).Visible)
                    {
                        ToolStripDropDownItem btn = o as ToolStripDropDownItem;
                        if (String.IsNullOrEmpty(btn.Text))
                        {
                            continue;
                        }

                        cm.AddMenuItem(btn.Text, new EventHandler(toolStripItem_Click), btn, btn.Image);
                    }
                }
            }

            // Export entries appear only when data rows are shown and at least one exporter is
            // registered; "all" needs a paginated list and the hierarchical entry a hierarchical
            // table.
            if (!Empty && AutoExport && Exporter.Count > 0)
            {
                cm.AddSeparator();
                cm.AddMenuItem(Texts._("Exportieren"), new EventHandler(contextExport_Click));

                if (pnlTable.Tag is IPaginatedList)
                {
                    cm.AddMenuItem(Texts._("Alle exportieren"), new EventHandler(contextExportAll_Click));
                }

                if (Hierarchical)
                {
                    cm.AddMenuItem(Texts._("Exportieren(inkl. Hierarchie)"), new EventHandler(contextExport_Hierachical_Click));
                }
            }

            if (PopulateList != null)
            {
                cm.AddSeparator();
                cm.AddMenuItem(Texts._("Aktualisieren"), new EventHandler(refreshExport_Click));
            }

            // The handler gets the selected records and runs last.
            OnPopulateContextMenu(cm, this.SelectedDatas);
        }

        private void contextSelectAll_Click(object sender, EventArgs e)
        {
            CheckAll();
        }

        private void contextOpenPath_Click(object sender, EventArgs e)
        {
            OpenPath();
        }

        /// <summary>
        /// Selects exactly the rows whose Tag is in data, without moving the focus, then refreshes
        /// the buttons.
        /// </summary>
        public void Select(object[] data)
        {
            foreach(CRUDTableRow r in rows)
            {
                r.Selected = data.Contains(r.Tag);
            }

            updateEnabled();

        }

        /// <summary>
        /// Ganze Liste check.
        /// </summary>
        public void CheckAll()
        {
            // The placeholder row is never checked.
            foreach (var r in rows.Where(m => m.Tag != null))
            {
                r.Checked = true;
            }

            updateEnabled();
        }

        /// <summary>
        /// Ganze Liste ungecheckt
        /// </summary>
        public void CheckNothing()
        {
            foreach (var r in rows)
            {
                r.Checked = false;
            }

            updateEnabled();
        }

        private void contextSelectNone_Click(object sender, EventArgs e)
        {
            CheckNothing();
        }

        public void PerformClick(bool click)
        {
            foreach (CRUDTableRow r in rows)
            {
                r.UpdateStates(this, click);
            }
        }

        private void toolStripItem_Click(object sender, EventArgs e)
        {
            if ((sender as ToolStripItem).Tag is ToolStripButton)
            {
                ((sender as ToolStripItem).Tag as ToolStripButton).PerformClick();
            }
            else if ((sender as ToolStripItem).Tag is ToolStripDropDownItem)
            {
                ((sender as ToolStripItem).Tag as ToolStripDropDownItem).PerformClick();
            }
        }

        private void contextCreate_Click(object sender, EventArgs e)
        {
            Create();
        }

        private void contextUpdate_Click(object sender, EventArgs e)
        {

            Edit();
        }

        /// <summary>
        /// CopyData makes a copy of the first selected record, which Create opens as a new record;
        /// a null copy opens a blank one.
        /// </summary>
        private void contextCopy_Click(object sender, EventArgs e)
        {
            Create(OnCopyData(SelectedData, new SELTARIX.Components.Args.CRUDEventArgs()));
        }

        private void contextView_Click(object sender, EventArgs e)
        {
            View();
        }

        private void contextSelect_Click(object sender, EventArgs e)
        {
            Activate();
        }

        private void contextDelete_Click(object sender, EventArgs e)
        {
            Delete();
        }

        /// <summary>
        /// Exports the actual output in the ListView into a CSV format 
        /// </summary>
        private void exportItems(string filename, IEnumerable<object> items)
        {
            // Path.GetExtension returns the extension with its dot, e.g. ".csv", which matches
            // DefaultExt.
            CRUDTable.ListExporter le = Exporter.SingleOrDefault(m => m.DefaultExt.ToLower() == System.IO.Path.GetExtension(filename).ToLower());
            if (le == null)
            {
                MessageBox.Show("Dieses Format kann nicht exportiert werden.");
                return;
            }

            try
            {

                ListExportEventArgs eventArgs = new ListExportEventArgs();
                eventArgs.Columns = new List<string>();
                eventArgs.Widths = new List<int>();
                // The records are taken through GetData in the Export context and handed to the
                // ListExport handler as Data.
                eventArgs.Data = ((items.ToList()).ConvertAll((m) =>
                {
                    return getDataFromListItem(m as ListViewItem, SELTARIX.Components.Args.GetDataArgs.GetDataContext.Export);
                })).ToList();

                // The call with null data lets the handler add extra column captions and widths.
                OnListExport(null, eventArgs);

                List<ColumnHeader> columnHeaders = new List<ColumnHeader>();
                List<int> widths = new List<int>();

                foreach (object o in Columns)
                {
                    columnHeaders.Add(o as ColumnHeader);
                    widths.Add((o as ColumnHeader).Width);
                }

                // Extra columns follow the list's own columns in the order the handler added them.
                foreach (string s in eventArgs.Columns)
                {
                    columnHeaders.Add(new ColumnHeader() { Text = s });
                }

                foreach (int i in eventArgs.Widths)
                {
                    widths.Add(i);
                }

                // The exporter receives the items as shown plus the combined column and width
                // lists.
                le.Export(this, filename, items, columnHeaders, widths, eventArgs);
            }
            catch (Exception exp)
            {
                log.Error(Texts._("Fehler beim Exportieren: ") + exp.Message, exp);
                MessageBox.Show(Texts._("Fehler beim Exportieren: ") + exp.Message);
            }

            MessageBox.Show(Texts._("Export beendet"));
        }

        /// <summary>
        /// Exports the rows of the current page exactly as rendered.
        /// </summary>
        private void contextExport_Click(object sender, EventArgs e)
        {

            System.Windows.Forms.SaveFileDialog sfd = new SaveFileDialog();

            sfd.Title = Texts._("Exportieren");
            // One filter entry per exporter; the tab-separated exporter alone yields its caption
            // followed by "|*.csv".
            sfd.Filter = (Exporter.OrderBy(m => m.Priority)).ListStringCombine(m => m.Caption + "|*" + m.DefaultExt, "|");

            sfd.FileName = breadcrumbNavigation1.Current.Text;
            if (breadcrumbNavigation1.Current.Path != null)
            {
                sfd.FileName = breadcrumbNavigation1.Current.Text;
            }

            if (sfd.ShowDialog() != DialogResult.OK)
                return;

            // Only data rows are exported, in display order.
            exportItems(sfd.FileName, rows.Where(m => m.Tag != null).Select(m => m.Item));
        }

        /// <summary>
        /// Exports the whole hierarchy below the current level breadth-first: each level is loaded
        /// through GetPopulateItems, every record is rendered and exported, and records allowing
        /// OpenPath are queued for their own level. Only the current level's total is checked
        /// against the 10000 limit.
        /// </summary>
        private void contextExport_Hierachical_Click(object sender, EventArgs e)
        {
            var pl = pnlTable.Tag as IPaginatedList;

            if (pl != null && pl.TotalCount > 10000)
            {
                MessageBox.Show(Texts._("Diese Datenquelle enthält zuviele Datensätze."));
                return;
            }

            System.Windows.Forms.SaveFileDialog sfd = new SaveFileDialog();

            sfd.Title = Texts._("Alles exportieren");
            sfd.Filter = (Exporter.OrderBy(m => m.Priority)).ListStringCombine(m => m.Caption + "|*" + m.DefaultExt, "|");
            sfd.FileName = breadcrumbNavigation1.Current.Text;


            if (sfd.ShowDialog() != DialogResult.OK)
                return;

            PopulateParams param = breadcrumbNavigation1.Current.Tag as PopulateParams;

            Queue<Object> pathes = new Queue<object>();
            pathes.Enqueue(param.Path);

            // Serves only as a container; its Filter and Path stay null, so ListItem gets null for
            // both.
            PopulateListEventArgs args = new PopulateListEventArgs();
            args.ListViewItems = new List<ListViewItem>();

            while (pathes.Count > 0)
            {

                foreach (var c in GetPopulateItems<object>(pathes.Dequeue()))
                {

                    var item = new ListViewItem();
                    OnListItem(item, c, args.Filter, args.Path, ListItemArgs.ListItemContext.List);
                    args.ListViewItems.Add(item);

                    // A record is descended into when OpenPath is enabled for it alone.
                    if (modeIsEnabled(CRUDMode.OpenPath, new[] { c }))
                        pathes.Enqueue(c);
                }
            }

            exportItems(sfd.FileName, args.ListViewItems);

        }

        /// <summary>
        /// Exports all pages and refuses lists above 10000 records.
        /// </summary>
        private void contextExportAll_Click(object sender, EventArgs e)
        {

            if ((pnlTable.Tag as IPaginatedList) != null && (pnlTable.Tag as IPaginatedList).TotalCount > 10000)
            {
                MessageBox.Show(Texts._("Diese Datenquelle enthält zuviele Datensätze."));
                return;
            }

            System.Windows.Forms.SaveFileDialog sfd = new SaveFileDialog();

            sfd.Title = Texts._("Alles exportieren");
            sfd.Filter = (Exporter.OrderBy(m => m.Priority)).ListStringCombine(m => m.Caption + "|*" + m.DefaultExt, "|");
            sfd.FileName = breadcrumbNavigation1.Current.Text;

            if (sfd.ShowDialog() != DialogResult.OK)
                return;

            PopulateParams param = (breadcrumbNavigation1.Current.Tag as PopulateParams);
            var args = new PopulateListEventArgs { Path = param.Path, ListViewItems = new List<ListViewItem>() };

            // Loads all pages, up to 10000 records, synchronously on the UI thread.
            foreach (object o in GetPopulateItems<object>(true, 10000))
            {
                var item = new ListViewItem();
                // Filter and path passed to ListItem are null here, because args only sets Path.
                OnListItem(item, o, args.Filter, args.Path, ListItemArgs.ListItemContext.List);
                args.ListViewItems.Add(item);
            }

            exportItems(sfd.FileName, args.ListViewItems);
        }



        private void refreshExport_Click(object sender, EventArgs e)
        {
            Repopulate();
        }
        #endregion

        #region public

        /// <summary>
        /// Nestable; rendering stays suspended until the matching EndUpdate.
        /// </summary>
        public void BeginUpdate()
        {
            inUpdate++;
            pnlRows.Visible = false;
        }

        /// <summary>
        /// Lowers the counter, never below zero, renders and aligns all rows and shows the panel.
        /// Rendering only happens when the counter reached zero, but alignment and showing happen
        /// at every EndUpdate, a nested one included.
        /// </summary>
        public void EndUpdate()
        {
            inUpdate--;
            if (inUpdate < 0)
                inUpdate = 0;

            updateRows();
            alignRows();
             
            if (!pnlRows.Visible)
                pnlRows.Visible = true;


        }

        /// <summary>
        /// The UI-thread part of a load: UpdateColumns may adjust the columns to the result, the
        /// rows are rebuilt inside BeginUpdate and EndUpdate, an empty result gets a placeholder
        /// row, and pnlTable.Tag takes the result for paging. Then buttons and page labels are
        /// refreshed, the worker is cleared and the loading panel hidden.
        /// </summary>
        protected void populateList(PopulateListEventArgs args, TimeSpan timeNeeded)
        {

            if (UpdateColumns != null && args.Items != null)
            {
                // Raised before the rows are built, so column changes apply to this result.
                UpdateColumns(this, args.Items.ToArray(), Columns, new EventArgs());
            }

            if (IsGS)
            {
                lblLoadingTime.Text = Texts.Format("Ladezeit: {0}", timeNeeded);
            }

            var selectionIndex = saveSelection();

            BeginUpdate();

            // Old rows are pooled and reused by createRow below.
            clearRows();

            if (args.Items != null && !args.Aborted)
            {
                int i = 0;

                foreach (ListViewItem item in args.ListViewItems)
                {
                    CRUDTableRow r = createRow();
                    r.Tag = item.Tag;
                    r.Item = item;
                    i++;
                    pnlRows.Controls.Add(r);

                    if (args.Selected != null && item.Tag == args.Selected)
                    {
                        selectionIndex = listView1.Items.Count - 1;
                    }
                }
            }

            if (!args.Aborted)
            {
                // With checkboxes no placeholder row is added.
                if (!checkBoxes)
                {

                    if (args.ListViewItems == null || args.ListViewItems.Count() == 0)
                    {
                        var item = new ListViewItem();

                        // The handler may set EmptyMessage; otherwise a default text is shown.
                        item.Text = args.EmptyMessage != null ? args.EmptyMessage : Texts._("<Keine Einträge gefunden>");

                        var r = createRow();
                        r.Item = item;
                        r.Empty = true;
                        pnlRows.Controls.Add(r);
                    }
                }
            }

            // Renders and aligns all new rows in one pass.
            EndUpdate();

            resetSelection(selectionIndex);

            if (!args.Aborted)
            {
                // An aborted load keeps the previous paging information.
                pnlTable.Tag = args.Items;
            }

            updateEnabled();
            updatePages();
            lock (currentPopulateWorkerLock)
            {
                currentPopulateWorker = null;
            }
            hideLoading();
        }

        /// <summary>
        /// Worker body of a load: it raises PopulateList, descends automatically through
        /// single-record levels when AutoOpenPath allows it, renders each record with ListItem on
        /// this thread, and hands the result to populateList, on the UI thread when threaded. Stop
        /// requests are honoured between these steps.
        /// </summary>
        protected void populateListInThread(object data)
        {
            loading++;
            try
            {
                var pw = data as PopulateWorker;
                var populateParams = pw.PopulateParams;

                System.Threading.Thread.CurrentThread.CurrentCulture = pw.CurrentCulture;
                System.Threading.Thread.CurrentThread.CurrentUICulture = pw.CurrentUICulture;

                PopulateListEventArgs args = null;
                TimeSpan timeNeeded = TimeSpan.FromMilliseconds(0);

                bool change = false;
                // The caption of the current breadcrumb is extended for every automatic descent
                // and applied on the UI thread. Example: "Root" with one child "A" becomes "Root »
                // A".
                string breadCrumbCaption = breadcrumbNavigation1.Current.Text;
                var currentBreadCrumb = breadcrumbNavigation1.Current;
                // Each round queries again with the updated path; populateParams is the object
                // stored on the breadcrumb, so later reloads start at the descended level.
                do
                {
                    change = false;

                    args = new PopulateListEventArgs();
                    args.InThread = populateParams.InThread;
                    args.PageSize = pageSize;
                    args.PageIndex = populateParams.PageIndex;
                    args.Search = populateParams.Search;
                    args.Filter = populateParams.Filter;
                    args.Path = populateParams.Path;
                    args.Pathes = breadcrumbNavigation1.Pathes;
                    args.AdvancedSearch = populateParams.AdvancedSearch;
                    args.AbortSignal = pw.AbortSignal;
                    args.Refresh = pw.Refresh;
                    args.SortColumn = populateParams.SortColumn;
                    args.SortOrder = populateParams.SortOrder;

                    DateTime start = DateTime.Now;
                    OnPopulateList(args);
                    timeNeeded = DateTime.Now - start;

                    //open path if only 1 item is available
                    if (autoOpenPath && args.Path != null && args.Items != null && args.Items.Count() == 1 && modeIsEnabled(CRUDMode.OpenPath, new[] { args.Items.First() }, true) && !modeIsEnabled(CRUDMode.Create, new[] { args.Items.First() }, true) && !modeIsEnabled(CRUDMode.Delete, new[] { args.Items.First() }, true) && !modeIsEnabled(CRUDMode.Update, new[] { args.Items.First() }, true) && !modeIsEnabled(CRUDMode.View, new[] { args.Items.First() }, true))
                    {
                        // The chain of records is extended by the one descended into and stored on
                        // the current breadcrumb.
                        List<object> pathes = new List<object>();
                        if (breadcrumbNavigation1.Current.Pathes != null)
                            pathes.AddRange(breadcrumbNavigation1.Current.Pathes);

                        pathes.Add(args.Items.First());

                        populateParams.Path = args.Items.First();
                        breadcrumbNavigation1.Current.Pathes = pathes.ToArray();

                        ListViewItem li = new ListViewItem();
                        // The record is rendered only to get its caption for the breadcrumb.
                        OnListItem(li, args.Items.First(), args.Filter, args.Path, ListItemArgs.ListItemContext.List);

                        if (breadCrumbCaption != null)
                            breadCrumbCaption += " » ";

                        breadCrumbCaption += li.Text;
                        // Another round queries the level below the single record.
                        change = true;

                    }
                }
                while (change && !pw.ShouldStop);

                // Nothing is rendered once a stop was requested.
                if (!pw.ShouldStop)
                {
                    args.ListViewItems = new List<ListViewItem>();

                    if (args.Items != null)
                    {
                        foreach (object o in args.Items)
                        {
                            ListViewItem li = new ListViewItem();

                            li.Tag = o;
                            // A stop is checked after every rendered record.
                            OnListItem(li, o, args.Filter, args.Path, ListItemArgs.ListItemContext.List);
                            args.ListViewItems.Add(li);
                            if (pw.ShouldStop)
                            {
                                break;
                            }
                        }
                    }
                }



                // Lowered before the UI step, so populateList's updateEnabled sees modes enabled
                // again.
                loading--;

                // An aborted result is discarded and leaves the rows as they were.
                args.Aborted = pw.ShouldStop;

                if (!args.Aborted)
                {
                    // Threaded loads marshal to the UI thread; synchronous ones render directly.
                    if (args.InThread)
                    {
                        Action populateListAction = () =>
                    {
                        populateList(args, timeNeeded);
                        resetSelection(populateParams.Selection);

                        // The caption changes only after automatic descents.
                        if (currentBreadCrumb.Text != breadCrumbCaption)
                        {
                            currentBreadCrumb.Text = breadCrumbCaption;
                        }
                    };

                        if (!populateParams.listView.HasBeenDisposed())
                            populateParams.listView.Invoke(populateListAction);
                    }
                    else
                    {
                        populateList(args, timeNeeded);
                    }
                }
            }
            catch (Exception exp)
            {
                // Errors are logged and shown, and the loading panel is hidden on the UI thread.
                loading--;
                log.Error(Texts._("Fehler beim Laden der Listview"), exp);
                ExceptionHandler.Error(Texts._("Fehler beim Laden der Listview"), exp);

                Action action = () =>
                {
                    hideLoading();
                };

                if (!this.HasBeenDisposed())
                    this.Invoke(action);
            }
        }

        /// <summary>
        /// Checks the mode for the currently selected records.
        /// </summary>
        protected virtual bool modeIsEnabled(CRUDMode mode)
        {
            return modeIsEnabled(mode, SelectedDataItems);
        }

        /// <summary>
        /// In design mode every mode is enabled; during a load none is, unless ignoreLoading is
        /// set. Otherwise fixed rules apply, and an UpdateMode handler is asked only when they
        /// allow the mode, so it can disable but not enable it. Example: Update with two selected
        /// records and MultiSelect off is refused without asking the handler.
        /// </summary>
        protected virtual bool modeIsEnabled(CRUDMode mode, object[] selectedDataItems, bool ignoreLoading = false)
        {

            if (DesignMode)
            {
                return true;
            }

            if ((!ignoreLoading) && loading > 0)
            {
                return false;
            }

            ModeEventArgs e = new ModeEventArgs();
            e.ToolStrip = toolStrip1;
            e.Enabled = mode != CRUDMode.OpenPath;
            e.Pathes = breadcrumbNavigation1.Pathes;

            switch (mode)
            {

                case CRUDMode.Update:

                    
                    // Update needs write access, visibility and one record, or several with
                    // MultiSelect.
                    e.Enabled = !readOnly && modeIsVisible(mode, selectedDataItems) && (selectedDataItems.Length == 1 || (multiSelect && selectedDataItems.Length > 1));

                    break;
                case CRUDMode.OpenPath:
                    // OpenPath needs exactly one record.
                    e.Enabled = !readOnly && modeIsVisible(mode, selectedDataItems) && selectedDataItems.Length == 1;
                    break;
                case CRUDMode.View:

                    // View follows the same count rule as Update.
                    e.Enabled = !readOnly && modeIsVisible(mode, selectedDataItems) && (selectedDataItems.Length == 1 || (multiSelect && selectedDataItems.Length > 1));

                    break;
                case CRUDMode.Delete:
                    // Delete allows several records only with MultiDelete.
                    e.Enabled = !readOnly && modeIsVisible(mode, selectedDataItems) && (selectedDataItems.Length == 1 || (multiDelete && selectedDataItems.Length > 1));
                    break;

                default:
                    // Create and the other modes need no selection.
                    e.Enabled = !readOnly && modeIsVisible(mode, selectedDataItems);
                    break;
            }

            if (e.Enabled)
            {
                // UpdateMode is raised twice for an enabled mode: from modeIsVisible with Visible
                // set, then here with Enabled set.
                OnUpdateMode(mode, e, selectedDataItems);
            }

            return e.Enabled;
        }

        protected virtual bool modeIsVisible(CRUDMode mode)
        {
            return modeIsVisible(mode, SelectedDataItems);
        }
        protected virtual void OnUpdateMode(CRUDMode mode, ModeEventArgs args, object[] data)
        {
            if (UpdateMode != null)
            {
                UpdateMode(this, mode, args, data);
            }
        }

        /// <summary>
        /// Update, Create and Delete are visible when their handler is attached or Inplace is set,
        /// Update also needs CanUpdate, View needs ViewData or ViewDialog, and other modes start
        /// visible. An UpdateMode handler may then hide a visible mode.
        /// </summary>
        protected virtual bool modeIsVisible(CRUDMode mode, object[] selectedDataItems)
        {
            if (DesignMode)
            {
                return true;
            }

            var args = new ModeEventArgs() { ToolStrip = toolStrip1, Visible = true, Pathes = breadcrumbNavigation1.Pathes };

            switch (mode)
            {

                case CRUDMode.Delete:
                    args.Visible = DeleteData != null || Inplace;
                    break;
                case CRUDMode.Update:
                    args.Visible = CanUpdate && (UpdateData != null || Inplace);
                    break;
                case CRUDMode.Create:
                    args.Visible = CreateData != null || Inplace;
                    break;
                case CRUDMode.View:
                    args.Visible = ViewData != null || ViewDialog != null;
                    break;

            }

            if (args.Visible)
            {
                OnUpdateMode(mode, args, selectedDataItems);
            }

            return args.Visible;

        }

        /// <summary>
        /// Raised at the end of every updateEnabled.
        /// </summary>
        protected virtual void OnUpdateEnabled()
        {
            if (UpdateEnabled != null)
            {
                UpdateEnabled(this, new EventArgs());
            }
        }

        /// <summary>
        /// With null data it fills the main toolbar through the handler only; with data it builds
        /// the edit, delete and preview buttons of one row for that record and then calls the
        /// handler.
        /// </summary>
        protected virtual void OnPopulateToolStrip(ToolStrip toolStrip, object[] data, CRUDEventArgs args)
        {

            if (data != null)
            {

                
                if (modeIsVisible(CRUDMode.Update, data))
                {

                    var btnEdit = new SELTARIX.Components.Controls.ToolStripButton.Primary();
                    btnEdit.Image = SELTARIX.Components.Classes.FontAwesome.fa.GetImage("pencil", 16, FontStyle.Regular, btnEdit.ForeColor);

                    btnEdit.Name = "update";
                    // Enabled state is computed for this record at render time.
                    btnEdit.Enabled = modeIsEnabled(CRUDMode.Update, data);
                    // Edit(data) selects this row's record before editing it.
                    btnEdit.Click += delegate (object s, EventArgs e) {
                        Edit(data);
                    };
                    btnEdit.ToolTipText = Texts._("Bearbeiten");
                    toolStrip.Items.Add(btnEdit);
                }

                if (modeIsVisible(CRUDMode.Delete, data))
                {

                    var btnDelete = new SELTARIX.Components.Controls.ToolStripButton.Danger();
                    btnDelete.Image = SELTARIX.Components.Classes.FontAwesome.fa.GetImage("times", 16, FontStyle.Regular, btnDelete.ForeColor);
         
                    btnDelete.Name = "delete";
                    btnDelete.Enabled = modeIsEnabled(CRUDMode.Delete, data);
                    // Delete(data) selects the record and asks for confirmation.
                    btnDelete.Click += delegate (object s, EventArgs e) {
                        Delete(data);
                    };
                    btnDelete.ToolTipText = Texts._("Löschen");
                    toolStrip.Items.Add(btnDelete);
                }

                if (PreviewData != null)
                {

                    var btnView = new SELTARIX.Components.Controls.ToolStripButton.Default();
                    btnView.Image = SELTARIX.Components.Classes.FontAwesome.fa.GetImage("search", 16, FontStyle.Regular, btnView.ForeColor);

                    btnView.Name = "view";

                    btnView.Click += delegate (object s, EventArgs e) {

                        // Selects the row's record, then previews the selection with the current
                        // path and search.
                        Select(data);
                        OnPreviewData(this, SelectedDatas, new CRUDEventArgs { Path = breadcrumbNavigation1.CurrentPath, Pathes = breadcrumbNavigation1.Pathes, Search = SearchText, AdvancedSearch = getAdvancedSearch() });
                    
                    
                    };
                    
                    btnView.ToolTipText = Texts._("Anzeigen");


                    toolStrip.Items.Add(btnView);
                }
            }

            if (PopulateToolStrip != null)
            {
                PopulateToolStrip(this, toolStrip, data, args);
            }
        }

        protected virtual void OnPopulateContextMenu(ContextMenuStrip contextMenuStrip, object[] data)
        {
            if (PopulateContextMenu != null)
            {
                PopulateContextMenu(this, contextMenuStrip, data);
            }
        }

        /// <summary>
        /// Public because exporters call it for every row.
        /// </summary>
        public virtual void OnListExport(object data, ListExportEventArgs args)
        {
            if (ListExport != null)
            {
                ListExport(this, data, args);
            }
        }

        


        #endregion

        #region private toolStripItem

        /// <summary>
        /// Refreshes the toolbar: it fills the main toolbar once, lets the handler update its own
        /// buttons, and sets the create button, search buttons, paging controls and toolbar
        /// visibility from the modes and from pnlTable.Tag.
        /// </summary>
        protected void updateEnabled()
        {
            // Null before InitializeComponent has run.
            if (ButtonCreate == null)
            {
                return;
            }

            // toolStrip1.Tag marks the main toolbar as filled, so the handler runs only once.
            if (toolStrip1.Tag == null && PopulateToolStrip != null)
            {
                toolStrip1.Tag = 1;
                OnPopulateToolStrip(toolStrip1, null, new CRUDEventArgs());
            }

            if (PopulateToolStrip != null)
            {
                ModeEventArgs args = new ModeEventArgs();
                args.ToolStrip = toolStrip1;
                args.Enabled = true;

                // Raised with the toolbar so the handler can adapt its own buttons to the
                // selection; the returned state is not used here.
                OnUpdateMode(CRUDMode.View, args, SelectedDataItems);

            }


            ButtonCreate.Enabled = modeIsEnabled(CRUDMode.Create);
            ButtonCreate.Visible = modeIsVisible(CRUDMode.Create);

            // The advanced search buttons only appear when the search panel has inputs; saving
            // also needs a SaveSearch handler.
            btnAdvancedSearch.Visible = inputTable1.Inputs.Count > 0;
            btnSaveAdvancedSearch.Visible = inputTable1.Inputs.Count > 0 && SaveSearch != null;

            var paginatedList = pnlTable.Tag as IPaginatedList;
            bool paginated = paginatedList != null;

            PagesSeparator.Visible = (modeIsVisible(CRUDMode.Create) || modeIsVisible(CRUDMode.Update) || modeIsVisible(CRUDMode.Delete)) && paginated;
            PagesSeparator2.Visible = paginated;
            PagesSeparator3.Visible = paginated;
			
			pagesLabel.Visible=paginated;
			totalCountLabel.Visible=paginated;
			LabelPages.Visible = paginated;
			ButtonNextPage.Visible = paginated;
			ButtonPrevPage.Visible = paginated;

            cbPageSizes.Visible = paginated;
            // Labels are disabled for an empty result.
            LabelPages.Enabled = paginated && paginatedList.TotalCount > 0;
            pagesLabel.Enabled = paginated && paginatedList.TotalCount > 0;
            totalCountLabel.Enabled = paginated && paginatedList.TotalCount > 0;
            ButtonNextPage.Enabled = paginated && paginatedList.HasNextPage;
            ButtonPrevPage.Enabled = paginated && paginatedList.HasPreviousPage;

            // Without a visible mode, a PopulateToolStrip handler or paging, the toolbar is
            // hidden.
            toolStrip1.Visible = ShowToolBar && (modeIsVisible(CRUDMode.Create) || modeIsVisible(CRUDMode.Update) || modeIsVisible(CRUDMode.Delete) || PopulateToolStrip != null || paginated);

            if (MarkupViewer != null)
            {
                // Reloading a preview needs a selection.
                MarkupViewer.CanReload = (SelectedDataItems.Length > 0);
            }

            OnUpdateEnabled();
        }

        public void UpdateButtons()
        {
            updateEnabled();
        }


        /// <summary>
        /// Writes the 1-based page number and at least 1 as the page count. Example: PageIndex 0
        /// and TotalPages 0 show page 1 of 1.
        /// </summary>
        protected void updatePages()
        {

            IPaginatedList paginatedList = pnlTable.Tag as IPaginatedList;

            if (paginatedList != null)
            {
                pagesLabel.Text = Texts.Format("Seite {0} von {1}", paginatedList.PageIndex + 1, Math.Max(1, paginatedList.TotalPages));
                totalCountLabel.Text = "(" + Texts.Format("{0} Einträge", paginatedList.TotalCount) + ")";
            }

        }

        /// <summary>
        /// Raises SelectionChanged, then refreshes the buttons for the new selection.
        /// </summary>
        private void listView1_SelectedIndexChanged(object sender, EventArgs e)
        {
            OnSelectionChanged();
            updateEnabled();

        }

        private void ButtonCreate_Click(object sender, EventArgs e)
        {
            Create();
        }

        private void ButtonEdit_Click(object sender, EventArgs e)
        {
            Edit();
        }

        private void ButtonDelete_Click(object sender, EventArgs e)
        {
            Delete();
        }

        /// <summary>
        /// Character keys from listView1 and every row: 'o' asks for a path, 'g' for a page,
        /// Backspace goes up, Enter edits unless Ctrl is held, '+' and '-' change the page. Nothing
        /// happens during a load.
        /// </summary>
        private void listView1_KeyPress(object sender, KeyPressEventArgs e)
        {

            if (loading > 0)
            {
                return;
            }

            if (e.KeyChar == 'o' && Hierarchical && ShowSearch)
            {
                e.Handled = true;
                diveIntoPath();
                return;
            }

            if (e.KeyChar == 'g')
            {
                IPaginatedList paginatedList = pnlTable.Tag as IPaginatedList;
                // Tests the record count, not the page count.
                if (!(paginatedList == null) && paginatedList.TotalCount > 1)
                {
                    e.Handled = true;
                    gotoPage(paginatedList);
                    return;
                }
            }

            // Backspace only acts inside a level below the root.
            if (e.KeyChar == 8 && Hierarchical && CurrentPath != null)
            {
                e.Handled = true;
                PrevPath();
            }

            if (e.KeyChar == 13 && modeIsEnabled(CRUDMode.Update) && !Control.ModifierKeys.HasFlag(Keys.Control))
            {
                e.Handled = true;
                // A second Enter while the edit dialog is open is swallowed.
                if (!inMode[(int)CRUDMode.Update])
                {
                    Edit();
                }

                return;
            }

            if (e.KeyChar == '+' && this.pnlTable.Tag is IPaginatedList)
            {
                e.Handled = true;
                NextPage();
                return;
            }

            if (e.KeyChar == '-' && this.pnlTable.Tag is IPaginatedList)
            {
                e.Handled = true;
                PreviousPage();
            }
        }

        /// <summary>
        /// Insert creates. Delete deletes only when pnlTable or a row in it has focus. Ctrl+F
        /// toggles the filter panel and focuses the search box when it is shown. Ctrl+C creates a
        /// copy through CopyData. Ctrl+F2 shows the selected records in a property grid. F5
        /// reloads and F6 previews.
        /// </summary>
        private void listView1_KeyUp(object sender, KeyEventArgs e)
        {
  
            // Nothing happens during a load.
            if (loading > 0)
            {
                return;
            }

            if (e.KeyCode == Keys.Insert && modeIsEnabled(CRUDMode.Create))
            {
                Create();
            }

            // Only when the table holds the focus, so Delete typed elsewhere in the control is not
            // taken.
            if (e.KeyCode == Keys.Delete && modeIsEnabled(CRUDMode.Delete) && SelectedItems.Length != 0 && pnlTable.ContainsFocus)
            {
                Delete();
            }

            // Toggles the find panel and focuses its text box when it is shown.
            if (e.KeyCode == Keys.F && e.Modifiers.HasFlag(Keys.Control))
            {
                e.Handled = true;
                ShowFilter = !showFilter;
                if (ShowFilter && !filterTextBox.Focused)
                    filterTextBox.Focus();
            }

            // Ctrl+C creates a new record from a copy of the first selected one.
            if (e.KeyCode == Keys.C && e.Modifiers.HasFlag(Keys.Control) && CopyData != null && SelectedDatas.Length > 0)
            {
                Create(OnCopyData(SelectedData, new SELTARIX.Components.Args.CRUDEventArgs()));
            }


            // Also true for the same Ctrl+F, so when the search panel is visible the search box
            // ends up with the focus.
            if (e.KeyCode == Keys.F && pnlSearch.Visible && e.Modifiers.HasFlag(Keys.Control))
            {
                searchTextBox.Focus();
            }

            // Reads the live modifier state instead of e.Modifiers.
            if (e.KeyCode == Keys.F2 && Control.ModifierKeys.HasFlag(Keys.Control) && SelectedDatas.Length > 0)
            {
                using (var fd = new FormPropertyGrid())
                {
                    fd.Execute(SelectedDatas);
                }
            }

            // Reloads the current level with its stored parameters.
            if (e.KeyCode == Keys.F5)
            {
                Repopulate();
                 e.Handled = false;
            }

            if (e.KeyCode == Keys.F6)
            {
                Preview();
                e.Handled = false;
            }
        }

        /// <summary>
        /// Previews the selection with the current path, search and advanced search.
        /// </summary>
        public void Preview()
        {
                    OnPreviewData(this, SelectedDatas, new CRUDEventArgs { Path = breadcrumbNavigation1.CurrentPath, Pathes = breadcrumbNavigation1.Pathes, Search = SearchText, AdvancedSearch = getAdvancedSearch() });
        }

        /// <summary>
        /// Selects the rows of data first.
        /// </summary>
        public void Preview(object[] data)
        {
            SelectedDatas = data;
            Preview();
        }

        /// <summary>
        /// Reloads the current level with its stored page, search, filter and sort, passing
        /// refresh; before the first load it builds fresh parameters for page 0.
        /// </summary>
        public void Repopulate()
        {
            if (breadcrumbNavigation1.Current.Tag == null)
            {
                Populate(0,null, true, true);
            }
            else
            {
                Populate(breadcrumbNavigation1.Current.Tag as PopulateParams,true);
            }
        }

        /// <summary>
        /// Tries, in order: opening the path when the pointer is within 30 pixels of the left edge
        /// or Ctrl is held, Activate, Edit without Ctrl, View, the ItemActivate event, and finally
        /// opening the path. Example: a double click at X 12 on an openable record opens it.
        /// </summary>
        private void listView1_ItemActivate(object sender, EventArgs e)
        {
            if (loading > 0)
            {
                return;
            }


            if (Hierarchical && modeIsEnabled(CRUDMode.OpenPath))
            {

                if (this.PointToClient(Cursor.Position).X < 30 || Control.ModifierKeys.HasFlag(Keys.Control))
                {
                    OpenPath();
                    return;
                }
            }


            // Activate returns false without a DataActivated handler, so the next step runs.
            if (Activate())
            {
                return;
            }

            if (modeIsEnabled(CRUDMode.Update) && !Control.ModifierKeys.HasFlag(Keys.Control))
            {
                Edit();
                return;
            }

            if (View())
                return;

            if (ItemActivate != null)
            {
                ItemActivate(this, e);
                return;
            }

            if (Hierarchical && modeIsEnabled(CRUDMode.OpenPath))
            {
                OpenPath();
            }
        }

        private void btnPrevPage_Click(object sender, EventArgs e)
        {
            PreviousPage();
        }

        private void ButtonNextPage_Click(object sender, EventArgs e)
        {
            NextPage();
        }

        /// <summary>
        /// Loads page 0 with the search box's text.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            Populate(0, searchTextBox.Text);
        }

        /// <summary>
        /// Raises Modified, then UpdateFilter for every filter button so the handler can refresh
        /// the buttons after a data change.
        /// </summary>
        protected virtual void OnModified()
        {
            if (Modified != null)
            { 
                Modified(this, new SELTARIX.Components.Args.ModifiedArgs());
            }

            foreach (object o in tsFilter.Items)
                if (o is ToolStripButton)
                    onUpdateFilter((o as ToolStripButton).Tag, o);
        }


        #endregion

        /// <summary>
        /// With ImmediateSearch every change starts a load.
        /// </summary>
        private void searchTextBox_TextChanged(object sender, EventArgs e)
        {
            if (immediateSearch)
            {
                button1_Click(sender, e);
            }
        }

        private void searchTextBox_KeyDown(object sender, KeyEventArgs e)
        {

        }

        private void ButtonView_Click(object sender, EventArgs e)
        {
            View();
        }

        private void listView1_DrawItem(object sender, DrawListViewItemEventArgs e)
        {
            if (DrawItem != null)
            {
                DrawItem(this, e.Item, e.Item.Tag, e);
            }

            e.DrawDefault = true;
        }

        private void queueWorkerFinished(object sender, FinishedEventArgs e)
        {
        }

        private void listView1_DrawColumnHeader(object sender, DrawListViewColumnHeaderEventArgs e)
        {
            e.DrawDefault = true;
        }

        /// <summary>
        /// Ignored while updates are suspended. Otherwise it raises CheckedData for the item's
        /// record and renders the item again.
        /// </summary>
        private void listView1_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            if (inUpdate > 0)
                return;

            object data=getDataFromListItem(e.Item, GetDataArgs.GetDataContext.Datas);


            OnCheckedData(data, e.Item.Checked, new CRUDEventArgs() { Item = e.Item });

            if (data != null)
                OnListItem(e.Item, data, Filter, breadcrumbNavigation1.CurrentPath, ListItemArgs.ListItemContext.List);
        }



        /// <summary>
        /// One shot: the timer disables itself and previews the records stored in its Tag.
        /// </summary>
        private void tmrPreview_Tick(object sender, EventArgs e)
        {
            tmrPreview.Enabled = false;

            OnPreviewData(this, tmrPreview.Tag as object[], new CRUDEventArgs());
        }

        /// <summary>
        /// Loads the newly current breadcrumb with its stored parameters, so a level keeps its
        /// page, search and sort; without stored parameters it builds fresh ones.
        /// </summary>
        private void breadcrumbNavigation1_PathChanged(object sender, EventArgs args)
        {
            if (breadcrumbNavigation1.Current.Tag == null)
            {
                Populate();
            }
            else
            {
                Populate(breadcrumbNavigation1.Current.Tag as PopulateParams);
            }
        }

        private void listView1_DoubleClick(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// By now the host has set its properties, so the search inputs and the page size menu are
        /// built with those values.
        /// </summary>
        private void CRUDListView_Load(object sender, EventArgs e)
        {
            updateMultiSelectListview();

            if (showSearch && inputTable1.Inputs.Count == 0)
            {
                onPopulateSearchPanel();
            }

            updatePageSizes();

            updateListView();
        }

        /// <summary>
        /// Lets the PopulateSearchPanel handler add inputs. If it added any, the search box is
        /// appended as the "Search" input, the table is realized and the advanced panel sized to
        /// its bounding box plus 12, or to the handler's Height; Prepare and Read then create and
        /// show the initial values, stored on the advanced panel. If the handler adds nothing, it
        /// is raised again before each later load.
        /// </summary>
        private void onPopulateSearchPanel()
        {
            var args = new CRUDEventArgs();
            args.Path = breadcrumbNavigation1.Current.Path;
            args.Pathes = breadcrumbNavigation1.Pathes;

            if (PopulateSearchPanel != null)
            {
                PopulateSearchPanel(this, inputTable1, args);
            }

            if (inputTable1.Inputs.Count > 0)
            {
                inputTable1.Inputs.AddStringWithTextBox(searchTextBox, "Search", null, null, null, null, false, null, null, true);
                inputTable1.Realize();

                if (!args.Height.HasValue)
                    pnlAdvancedSearch.Height = inputTable1.BoundingBox.Height + 12;
                else
                    pnlAdvancedSearch.Height = args.Height.Value;

                object[] data = null;

                // Prepare first lets the handler create the array, Read then lets it show the
                // values.
                onUpdateVarSearchPanel(UpdateDirection.Prepare, ref data);
                onUpdateVarSearchPanel(UpdateDirection.Read, ref data);

                pnlAdvancedSearch.Tag = data;
            }
        }

        private void onUpdateVarSearchPanel(UpdateDirection direction, ref object[] data)
        {
            if (UpdateVarSearchPanel != null)
            {
                UpdateVarSearchPanel(this, direction, ref data, new UpdateVarArgs { InputTable = inputTable1 });
            }
        }

        private void onUpdateFilter(object filter, object component)
        {
            if (UpdateFilter != null)
            {
                UpdateFilter(this, filter, component);
            }
        }

        /// <summary>
        /// Filters on every keystroke.
        /// </summary>
        private void filterTextBox_TextChanged(object sender, EventArgs e)
        {
            filterList(filterTextBox.Text);
        }

        /// <summary>
        /// Greys the rows without s in any cell and selects the first that has it; the box turns
        /// red when none has. The text is kept in Tag for F3 (next match); empty s shows all rows.
        /// </summary>
        private void filterList(string s)
        {
            filterTextBox.Tag = string.IsNullOrEmpty(s) ? null : s;
            filterTextBox.BackColor = SystemColors.Window;

            CRUDTableRow first = null;
            foreach (var r in rows.Where(m => m.Tag != null))
            {
                // Case-insensitive through ToUpper; "ab" matches a cell "xABy".
                bool match = string.IsNullOrEmpty(s) || r.Item.SubItems.Cast<ListViewItem.ListViewSubItem>().Any(m => m.Text.ToUpper().Contains(s.ToUpper()));
                r.Item.ForeColor = match ? pnlRows.ForeColor : Color.Silver;
                // Every selection is cleared so only the first match ends up selected.
                r.Selected = false;
                r.Invalidate();

                if (match && first == null && !string.IsNullOrEmpty(s))
                    first = r;
            }

            if (first != null)
                first.Selected = true;
            else if (!string.IsNullOrEmpty(s))
                filterTextBox.BackColor = Color.Red;

            updateEnabled();
        }

        private void filterTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {

        }

        /// <summary>
        /// Escape closes the panel. F3 looks for the next item after the first selected one whose
        /// cell contains the stored text; items passed over are deselected, and a message appears
        /// when no further match exists.
        /// </summary>
        private void filterTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyData == Keys.Escape)
            {
                e.Handled = true;
                ShowFilter = false;
            }

            if (e.KeyData == Keys.F3 && filterTextBox.Tag != null)
            {

                bool firstSelect = false;
                foreach (ListViewItem selectItem in rows.Select(m=>m.Item))
                {

                    if (firstSelect)
                    {
                        foreach (ListViewItem.ListViewSubItem s in selectItem.SubItems)
                        {

                            if (s.Text.ToUpper().Contains(Convert.ToString(filterTextBox.Tag).ToUpper()))
                            {

                                selectItem.Selected = true;
                                selectItem.Focused = true;
                                selectItem.EnsureVisible();
                                return;
                            }
                        }
                    }
                    else if (selectItem.Selected)
                    {
                        firstSelect = true;
                    }

                    selectItem.Selected = false;
                }

                MessageBox.Show(Texts._("Das Ende der Suche wurde erreicht."));
            }
        }

        /// <summary>
        /// Ctrl+Left and Ctrl+Right move to the previous or next filter button, wrapping at both
        /// ends, store it and reload. Example: with three buttons and the third checked, Ctrl+Right
        /// selects the first.
        /// </summary>
        private void listView1_KeyDown(object sender, KeyEventArgs e)
        {

            if (tsFilter.Visible && !e.KeyData.HasFlag(Keys.Delete))
            {
                if (e.KeyData.HasFlag(Keys.Right) || e.KeyData.HasFlag(Keys.Left))
                {
                    if (e.Modifiers.HasFlag(Keys.Control))
                    {
                        e.Handled = true;
                        for (int i = 0; i < tsFilter.Items.Count; i++)
                        {
                            if ((tsFilter.Items[i] as ToolStripButton).Checked)
                            {
                                if (e.KeyData.HasFlag(Keys.Right))
                                {
                                    if (i == tsFilter.Items.Count - 1)
                                    {
                                        Filter = tsFilter.Items[0].Tag;
                                    }
                                    else
                                    {
                                        Filter = tsFilter.Items[i + 1].Tag;
                                    }
                                }
                                else
                                {
                                    if (i == 0)
                                    {
                                        Filter = tsFilter.Items[tsFilter.Items.Count - 1].Tag;
                                    }
                                    else
                                    {
                                        Filter = tsFilter.Items[i - 1].Tag;
                                    }
                                }

                                (breadcrumbNavigation1.Current.Tag as PopulateParams).Filter = Filter;
                                Populate(breadcrumbNavigation1.Current.Tag as PopulateParams);
                                return;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stops the current load; its result is discarded, and the loading panel is hidden at
        /// once.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            lock (currentPopulateWorkerLock)
            {
                currentPopulateWorker.RequestStop();
                btnAbort.Enabled = false;
            }

            hideLoading();
        }

        private void button2_Click_1(object sender, EventArgs e)
        {
            ShowFilter = false;
        }

        private void btnAdvancedSearch_Click(object sender, EventArgs e)
        {
            ShowAdvancedSearch = !ShowAdvancedSearch;
        }

        private void btnSaveAdvancedSearch_Click(object sender, EventArgs e)
        {
            OnSaveSearch();
        }

        /// <summary>
        /// ColumnClick and Populate it... 
        /// </summary>
        private void listView1_ColumnClick(object sender, ColumnClickEventArgs e)
        {


            // Clicking the sorted column again toggles the order; another column sorts ascending.
            // The stored parameters are changed, so the level keeps its sort, and a level must
            // have been loaded. The stored column's DisplayIndex is compared with the clicked
            // column's index.
            var param = breadcrumbNavigation1.Current.Tag as PopulateParams;

            

            if (param.SortColumn == null || param.SortColumn.DisplayIndex != e.Column)
            {

                param.SortColumn = Columns[e.Column];
                param.SortOrder = SortOrder.Ascending;
            }
            else
            {
                if (param.SortOrder == SortOrder.Ascending)
                {
                    param.SortOrder = SortOrder.Descending;
                }
                else
                {
                    param.SortOrder = SortOrder.Ascending;
                }
            }

            // Reloads with refresh set.
            Populate(param, true);
        }

        /// <summary>
        /// timer1 runs with the default 100 ms interval and updates every row's state on each tick.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            foreach (CRUDTableRow row in rows)
            {
                row.UpdateStates(this);
            }
        }

        /// <summary>
        /// A click in the empty area of the panel is passed to every row.
        /// </summary>
        private void pnlRows_Click(object sender, EventArgs e)
        {
            PerformClick(true);
        }

        #region designer

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton ButtonCreate;
        private System.Windows.Forms.ToolStripSeparator PagesSeparator;
        private System.Windows.Forms.ToolStripLabel LabelPages;
        private System.Windows.Forms.ToolStripButton ButtonPrevPage;
        private System.Windows.Forms.ToolStripButton ButtonNextPage;
        private System.Windows.Forms.Panel pnlSearch;
        private TextBox searchTextBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnSearch;
        private System.Windows.Forms.ToolStripSeparator PagesSeparator2;
        private System.Windows.Forms.ToolStripSeparator PagesSeparator3;
        protected System.Windows.Forms.ToolStripLabel pagesLabel;
        private System.Windows.Forms.ToolStrip tsFilter;
        private System.Windows.Forms.Timer tmrPreview;
        private BreadcrumbNavigation breadcrumbNavigation1;
        private System.Windows.Forms.Timer tmrCheckAll;
        private System.Windows.Forms.ToolStripLabel totalCountLabel;
        private System.Windows.Forms.Panel pnlFilter;
        private TextBox filterTextBox;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label LoadingLabell;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Panel pnlLoading;
        private System.Windows.Forms.Button btnAbort;
        private System.Windows.Forms.Button button2;
        private Panel panel1;
        private System.Windows.Forms.Panel pnlAdvancedSearch;
        private InputTable inputTable1;
        private System.Windows.Forms.Button btnAdvancedSearch;
        private System.Windows.Forms.Button btnSaveAdvancedSearch;
        private System.Windows.Forms.ToolStripLabel lblLoadingTime;
        private System.Windows.Forms.ToolStripDropDownButton cbPageSizes;
        private System.Windows.Forms.TreeView treeView1;
        private Panel pnlTable;
        /// <summary>
        /// Not docked and beneath the docked panels in z-order; its Columns define the table's
        /// columns, and its key and activation handlers are reused by every row.
        /// </summary>
        private ListView listView1;
        private SELTARIX.Components.Classes.FolderBrowserDialogEx folderBrowserDialogEx1;
        private Panel pnlRows;
        /// <summary>
        /// Drawn as the header row; its client width also sets the width of the actions column.
        /// </summary>
        private CRUDTableRow rowHeader;
        private System.Windows.Forms.Timer timer1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out the child controls. Docked controls are processed from the last
        /// added one, so from top to bottom the order is search panel, find panel, filter strip,
        /// breadcrumbs, table, with the toolbar at the bottom and the loading panel floating above.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CRUDTable));
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.ButtonCreate = new System.Windows.Forms.ToolStripButton();
            this.PagesSeparator = new System.Windows.Forms.ToolStripSeparator();
            this.LabelPages = new System.Windows.Forms.ToolStripLabel();
            this.ButtonPrevPage = new System.Windows.Forms.ToolStripButton();
            this.PagesSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.pagesLabel = new System.Windows.Forms.ToolStripLabel();
            this.totalCountLabel = new System.Windows.Forms.ToolStripLabel();
            this.cbPageSizes = new System.Windows.Forms.ToolStripDropDownButton();
            this.PagesSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.ButtonNextPage = new System.Windows.Forms.ToolStripButton();
            this.lblLoadingTime = new System.Windows.Forms.ToolStripLabel();
            this.pnlSearch = new System.Windows.Forms.Panel();
            this.pnlAdvancedSearch = new System.Windows.Forms.Panel();
            this.tsFilter = new System.Windows.Forms.ToolStrip();
            this.tmrPreview = new System.Windows.Forms.Timer(this.components);
            this.tmrCheckAll = new System.Windows.Forms.Timer(this.components);
            this.pnlFilter = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.button2 = new System.Windows.Forms.Button();
            this.LoadingLabell = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.pnlLoading = new System.Windows.Forms.Panel();
            this.btnAbort = new System.Windows.Forms.Button();
            this.treeView1 = new System.Windows.Forms.TreeView();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.pnlTable = new Panel();
            this.pnlRows = new Panel();
            this.rowHeader = new CRUDTableRow();
            this.breadcrumbNavigation1 = new BreadcrumbNavigation();
            this.filterTextBox = new TextBox();
            this.panel1 = new Panel();
            this.searchTextBox = new TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.btnAdvancedSearch = new System.Windows.Forms.Button();
            this.btnSaveAdvancedSearch = new System.Windows.Forms.Button();
            this.btnSearch = new System.Windows.Forms.Button();
            this.inputTable1 = new InputTable();
            this.listView1 = new ListView();
            this.folderBrowserDialogEx1 = new SELTARIX.Components.Classes.FolderBrowserDialogEx();
            this.toolStrip1.SuspendLayout();
            this.pnlSearch.SuspendLayout();
            this.pnlAdvancedSearch.SuspendLayout();
            this.pnlFilter.SuspendLayout();
            this.pnlLoading.SuspendLayout();
            this.pnlTable.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.toolStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.ButtonCreate,
            this.PagesSeparator,
            this.LabelPages,
            this.ButtonPrevPage,
            this.PagesSeparator2,
            this.pagesLabel,
            this.totalCountLabel,
            this.cbPageSizes,
            this.PagesSeparator3,
            this.ButtonNextPage,
            this.lblLoadingTime});
            this.toolStrip1.Location = new System.Drawing.Point(0, 720);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(1464, 25);
            this.toolStrip1.TabIndex = 0;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // ButtonCreate
            // 
            this.ButtonCreate.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ButtonCreate.Name = "ButtonCreate";
            this.ButtonCreate.Size = new System.Drawing.Size(73, 22);
            this.ButtonCreate.Text = "Hinzufügen";
            this.ButtonCreate.Click += new System.EventHandler(this.ButtonCreate_Click);
            // 
            // PagesSeparator
            // 
            this.PagesSeparator.Name = "PagesSeparator";
            this.PagesSeparator.Size = new System.Drawing.Size(6, 25);
            // 
            // LabelPages
            // 
            this.LabelPages.Name = "LabelPages";
            this.LabelPages.Size = new System.Drawing.Size(42, 22);
            this.LabelPages.Text = "Seiten:";
            // 
            // ButtonPrevPage
            // 
            this.ButtonPrevPage.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.ButtonPrevPage.Image = ((System.Drawing.Image)(resources.GetObject("ButtonPrevPage.Image")));
            this.ButtonPrevPage.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ButtonPrevPage.Name = "ButtonPrevPage";
            this.ButtonPrevPage.Size = new System.Drawing.Size(67, 22);
            this.ButtonPrevPage.Text = "<< Zurück";
            this.ButtonPrevPage.Click += new System.EventHandler(this.btnPrevPage_Click);
            // 
            // PagesSeparator2
            // 
            this.PagesSeparator2.Name = "PagesSeparator2";
            this.PagesSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // pagesLabel
            // 
            this.pagesLabel.Name = "pagesLabel";
            this.pagesLabel.Size = new System.Drawing.Size(86, 22);
            this.pagesLabel.Text = "toolStripLabel1";
            // 
            // totalCountLabel
            // 
            this.totalCountLabel.Name = "totalCountLabel";
            this.totalCountLabel.Size = new System.Drawing.Size(86, 22);
            this.totalCountLabel.Text = "toolStripLabel1";
            // 
            // cbPageSizes
            // 
            this.cbPageSizes.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.cbPageSizes.Image = ((System.Drawing.Image)(resources.GetObject("cbPageSizes.Image")));
            this.cbPageSizes.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.cbPageSizes.Name = "cbPageSizes";
            this.cbPageSizes.Size = new System.Drawing.Size(56, 22);
            this.cbPageSizes.Text = "Anzahl";
            // 
            // PagesSeparator3
            // 
            this.PagesSeparator3.Name = "PagesSeparator3";
            this.PagesSeparator3.Size = new System.Drawing.Size(6, 25);
            // 
            // ButtonNextPage
            // 
            this.ButtonNextPage.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.ButtonNextPage.Image = ((System.Drawing.Image)(resources.GetObject("ButtonNextPage.Image")));
            this.ButtonNextPage.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.ButtonNextPage.Name = "ButtonNextPage";
            this.ButtonNextPage.Size = new System.Drawing.Size(61, 22);
            this.ButtonNextPage.Text = "Weiter>>";
            this.ButtonNextPage.Click += new System.EventHandler(this.ButtonNextPage_Click);
            // 
            // lblLoadingTime
            // 
            this.lblLoadingTime.Name = "lblLoadingTime";
            this.lblLoadingTime.Size = new System.Drawing.Size(86, 22);
            this.lblLoadingTime.Text = "toolStripLabel1";
            // 
            // pnlSearch
            // 
            this.pnlSearch.Controls.Add(this.panel1);
            this.pnlSearch.Controls.Add(this.pnlAdvancedSearch);
            this.pnlSearch.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlSearch.Location = new System.Drawing.Point(0, 0);
            this.pnlSearch.Margin = new System.Windows.Forms.Padding(5);
            this.pnlSearch.Name = "pnlSearch";
            this.pnlSearch.Padding = new System.Windows.Forms.Padding(6);
            this.pnlSearch.Size = new System.Drawing.Size(1464, 48);
            this.pnlSearch.TabIndex = 2;
            // 
            // pnlAdvancedSearch
            // 
            this.pnlAdvancedSearch.Controls.Add(this.inputTable1);
            this.pnlAdvancedSearch.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlAdvancedSearch.Location = new System.Drawing.Point(6, 40);
            this.pnlAdvancedSearch.Margin = new System.Windows.Forms.Padding(5);
            this.pnlAdvancedSearch.Name = "pnlAdvancedSearch";
            this.pnlAdvancedSearch.Padding = new System.Windows.Forms.Padding(6);
            this.pnlAdvancedSearch.Size = new System.Drawing.Size(1452, 2);
            this.pnlAdvancedSearch.TabIndex = 10;
            this.pnlAdvancedSearch.Visible = false;
            // 
            // tsFilter
            // 
            this.tsFilter.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.tsFilter.Location = new System.Drawing.Point(0, 93);
            this.tsFilter.Name = "tsFilter";
            this.tsFilter.Size = new System.Drawing.Size(1464, 25);
            this.tsFilter.TabIndex = 5;
            this.tsFilter.Text = "toolStrip2";
            // 
            // tmrPreview
            // 
            this.tmrPreview.Interval = 1000;
            this.tmrPreview.Tick += new System.EventHandler(this.tmrPreview_Tick);
            // 
            // pnlFilter
            // 
            this.pnlFilter.Controls.Add(this.filterTextBox);
            this.pnlFilter.Controls.Add(this.label2);
            this.pnlFilter.Controls.Add(this.button2);
            this.pnlFilter.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlFilter.Location = new System.Drawing.Point(0, 48);
            this.pnlFilter.Margin = new System.Windows.Forms.Padding(5);
            this.pnlFilter.Name = "pnlFilter";
            this.pnlFilter.Padding = new System.Windows.Forms.Padding(6);
            this.pnlFilter.Size = new System.Drawing.Size(1464, 45);
            this.pnlFilter.TabIndex = 8;
            // 
            // label2
            // 
            this.label2.Dock = System.Windows.Forms.DockStyle.Left;
            this.label2.Location = new System.Drawing.Point(6, 6);
            this.label2.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(69, 33);
            this.label2.TabIndex = 0;
            this.label2.Text = "Filter";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // button2
            // 
            this.button2.Dock = System.Windows.Forms.DockStyle.Right;
            this.button2.Location = new System.Drawing.Point(1333, 6);
            this.button2.Margin = new System.Windows.Forms.Padding(5);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(125, 33);
            this.button2.TabIndex = 3;
            this.button2.Text = "Schließen";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click_1);
            // 
            // LoadingLabell
            // 
            this.LoadingLabell.BackColor = System.Drawing.SystemColors.Window;
            this.LoadingLabell.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.LoadingLabell.Location = new System.Drawing.Point(5, 8);
            this.LoadingLabell.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.LoadingLabell.Name = "LoadingLabell";
            this.LoadingLabell.Size = new System.Drawing.Size(324, 20);
            this.LoadingLabell.TabIndex = 3;
            this.LoadingLabell.Text = "Laden.. Bitte warten";
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(10, 41);
            this.progressBar1.Margin = new System.Windows.Forms.Padding(5);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(359, 19);
            this.progressBar1.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progressBar1.TabIndex = 6;
            this.progressBar1.Value = 100;
            // 
            // pnlLoading
            // 
            this.pnlLoading.BackColor = System.Drawing.SystemColors.Window;
            this.pnlLoading.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlLoading.Controls.Add(this.btnAbort);
            this.pnlLoading.Controls.Add(this.progressBar1);
            this.pnlLoading.Controls.Add(this.LoadingLabell);
            this.pnlLoading.Location = new System.Drawing.Point(371, 292);
            this.pnlLoading.Margin = new System.Windows.Forms.Padding(5);
            this.pnlLoading.Name = "pnlLoading";
            this.pnlLoading.Size = new System.Drawing.Size(382, 134);
            this.pnlLoading.TabIndex = 7;
            // 
            // btnAbort
            // 
            this.btnAbort.Location = new System.Drawing.Point(129, 72);
            this.btnAbort.Margin = new System.Windows.Forms.Padding(5);
            this.btnAbort.Name = "btnAbort";
            this.btnAbort.Size = new System.Drawing.Size(125, 35);
            this.btnAbort.TabIndex = 7;
            this.btnAbort.Text = "Abbrechen";
            this.btnAbort.UseVisualStyleBackColor = true;
            this.btnAbort.Click += new System.EventHandler(this.button2_Click);
            // 
            // treeView1
            // 
            this.treeView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeView1.Location = new System.Drawing.Point(0, 0);
            this.treeView1.Margin = new System.Windows.Forms.Padding(5);
            this.treeView1.Name = "treeView1";
            this.treeView1.Size = new System.Drawing.Size(1464, 745);
            this.treeView1.TabIndex = 9;
            this.treeView1.Visible = false;
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // pnlTable
            // 
            this.pnlTable.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.pnlTable.Controls.Add(this.pnlRows);
            this.pnlTable.Controls.Add(this.rowHeader);
            this.pnlTable.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlTable.Location = new System.Drawing.Point(0, 166);
            this.pnlTable.Margin = new System.Windows.Forms.Padding(5);
            this.pnlTable.Name = "pnlTable";
            this.pnlTable.Size = new System.Drawing.Size(1464, 554);
            this.pnlTable.TabIndex = 10;
            // 
            // pnlRows
            // 
            this.pnlRows.AutoScroll = true;
            this.pnlRows.BackColor = System.Drawing.SystemColors.Window;
            this.pnlRows.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlRows.Location = new System.Drawing.Point(0, 49);
            this.pnlRows.Margin = new System.Windows.Forms.Padding(5);
            this.pnlRows.Name = "pnlRows";
            this.pnlRows.Size = new System.Drawing.Size(1460, 501);
            this.pnlRows.TabIndex = 1;
            this.pnlRows.Click += new System.EventHandler(this.pnlRows_Click);
            // 
            // rowHeader
            // 
            this.rowHeader.BackColor = System.Drawing.SystemColors.Window;
            this.rowHeader.Checked = false;
            this.rowHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.rowHeader.Empty = false;
            this.rowHeader.Header = true;
            this.rowHeader.IsFocused = false;
            this.rowHeader.IsMouseOver = false;
            this.rowHeader.Item = null;
            this.rowHeader.Location = new System.Drawing.Point(0, 0);
            this.rowHeader.Margin = new System.Windows.Forms.Padding(0);
            this.rowHeader.Name = "rowHeader";
            this.rowHeader.NormalColor = System.Drawing.SystemColors.Window;
            this.rowHeader.Selected = false;
            this.rowHeader.SelectedColor = System.Drawing.SystemColors.Highlight;
            this.rowHeader.Size = new System.Drawing.Size(1460, 49);
            this.rowHeader.TabIndex = 0;
            this.rowHeader.Table = null;
            // 
            // breadcrumbNavigation1
            // 
            this.breadcrumbNavigation1.AutoSize = true;
            this.breadcrumbNavigation1.Dock = System.Windows.Forms.DockStyle.Top;
            this.breadcrumbNavigation1.Location = new System.Drawing.Point(0, 118);
            this.breadcrumbNavigation1.Margin = new System.Windows.Forms.Padding(6);
            this.breadcrumbNavigation1.Name = "breadcrumbNavigation1";
            this.breadcrumbNavigation1.Size = new System.Drawing.Size(1464, 48);
            this.breadcrumbNavigation1.TabIndex = 6;
            this.breadcrumbNavigation1.Visible = false;
            this.breadcrumbNavigation1.PathChanged += new System.EventHandler(this.breadcrumbNavigation1_PathChanged);
            // 
            // filterTextBox
            // 
            this.filterTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.filterTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 13F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.filterTextBox.Location = new System.Drawing.Point(75, 6);
            this.filterTextBox.Margin = new System.Windows.Forms.Padding(5);
            this.filterTextBox.Name = "filterTextBox";
            this.filterTextBox.NullableSelector = null;
            this.filterTextBox.Size = new System.Drawing.Size(1258, 27);
            this.filterTextBox.TabIndex = 1;
            this.filterTextBox.TextChanged += new System.EventHandler(this.filterTextBox_TextChanged);
            this.filterTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.filterTextBox_KeyDown);
            this.filterTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.filterTextBox_KeyPress);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.searchTextBox);
            this.panel1.Controls.Add(this.label1);
            this.panel1.Controls.Add(this.btnAdvancedSearch);
            this.panel1.Controls.Add(this.btnSaveAdvancedSearch);
            this.panel1.Controls.Add(this.btnSearch);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(6, 6);
            this.panel1.Margin = new System.Windows.Forms.Padding(5);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(1452, 31);
            this.panel1.TabIndex = 11;
            // 
            // searchTextBox
            // 
            this.searchTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.searchTextBox.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.searchTextBox.Location = new System.Drawing.Point(69, 0);
            this.searchTextBox.Margin = new System.Windows.Forms.Padding(5);
            this.searchTextBox.Name = "searchTextBox";
            this.searchTextBox.NullableSelector = null;
            this.searchTextBox.Size = new System.Drawing.Size(1008, 26);
            this.searchTextBox.TabIndex = 1;
            this.searchTextBox.TextChanged += new System.EventHandler(this.searchTextBox_TextChanged);
            this.searchTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.searchTextBox_KeyDown);
            this.searchTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.searchTextBox_KeyPress);
            // 
            // label1
            // 
            this.label1.Dock = System.Windows.Forms.DockStyle.Left;
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Margin = new System.Windows.Forms.Padding(5, 0, 5, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(69, 31);
            this.label1.TabIndex = 0;
            this.label1.Text = "Suche:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btnAdvancedSearch
            // 
            this.btnAdvancedSearch.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnAdvancedSearch.Location = new System.Drawing.Point(1077, 0);
            this.btnAdvancedSearch.Margin = new System.Windows.Forms.Padding(5);
            this.btnAdvancedSearch.Name = "btnAdvancedSearch";
            this.btnAdvancedSearch.Size = new System.Drawing.Size(125, 31);
            this.btnAdvancedSearch.TabIndex = 3;
            this.btnAdvancedSearch.Text = "Erweitert >";
            this.btnAdvancedSearch.UseVisualStyleBackColor = true;
            this.btnAdvancedSearch.Click += new System.EventHandler(this.btnAdvancedSearch_Click);
            // 
            // btnSaveAdvancedSearch
            // 
            this.btnSaveAdvancedSearch.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnSaveAdvancedSearch.Location = new System.Drawing.Point(1202, 0);
            this.btnSaveAdvancedSearch.Margin = new System.Windows.Forms.Padding(5);
            this.btnSaveAdvancedSearch.Name = "btnSaveAdvancedSearch";
            this.btnSaveAdvancedSearch.Size = new System.Drawing.Size(125, 31);
            this.btnSaveAdvancedSearch.TabIndex = 4;
            this.btnSaveAdvancedSearch.Text = "Speichern";
            this.btnSaveAdvancedSearch.UseVisualStyleBackColor = true;
            this.btnSaveAdvancedSearch.Click += new System.EventHandler(this.btnSaveAdvancedSearch_Click);
            // 
            // btnSearch
            // 
            this.btnSearch.BackColor = System.Drawing.SystemColors.Control;
            this.btnSearch.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnSearch.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnSearch.Location = new System.Drawing.Point(1327, 0);
            this.btnSearch.Margin = new System.Windows.Forms.Padding(5);
            this.btnSearch.Name = "btnSearch";
            this.btnSearch.Size = new System.Drawing.Size(125, 31);
            this.btnSearch.TabIndex = 2;
            this.btnSearch.Text = "Suchen";
            this.btnSearch.UseVisualStyleBackColor = false;
            this.btnSearch.Click += new System.EventHandler(this.button1_Click);
            // 
            // inputTable1
            // 
            this.inputTable1.AlternateBackground = false;
            this.inputTable1.AutoConstraints = false;
            this.inputTable1.AutoScroll = true;
            this.inputTable1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.inputTable1.Filter = false;
            this.inputTable1.FirstLabelBold = false;
            this.inputTable1.ForwardWheelMessage = true;
            this.inputTable1.Location = new System.Drawing.Point(6, 6);
            this.inputTable1.Margin = new System.Windows.Forms.Padding(5);
            this.inputTable1.ModifiedInputs = null;
            this.inputTable1.MouseHover = true;
            this.inputTable1.Name = "inputTable1";
            this.inputTable1.Offset = 0;
            this.inputTable1.Size = new System.Drawing.Size(1440, 0);
            this.inputTable1.SortGroups = true;
            this.inputTable1.TabIndex = 0;
            this.inputTable1.VerticalCenter = false;
            // 
            // listView1
            // 
            this.listView1.HideSelection = false;
            this.listView1.Location = new System.Drawing.Point(631, 299);
            this.listView1.Margin = new System.Windows.Forms.Padding(5);
            this.listView1.Name = "listView1";
            this.listView1.Size = new System.Drawing.Size(199, 146);
            this.listView1.TabIndex = 11;
            this.listView1.UseCompatibleStateImageBehavior = false;
            // 
            // folderBrowserDialogEx1
            // 
            this.folderBrowserDialogEx1.Description = "";
            this.folderBrowserDialogEx1.DontIncludeNetworkFoldersBelowDomainLevel = false;
            this.folderBrowserDialogEx1.NewStyle = true;
            this.folderBrowserDialogEx1.RootFolder = System.Environment.SpecialFolder.Desktop;
            this.folderBrowserDialogEx1.SelectedPath = "";
            this.folderBrowserDialogEx1.ShowBothFilesAndFolders = false;
            this.folderBrowserDialogEx1.ShowEditBox = true;
            this.folderBrowserDialogEx1.ShowFullPathInEditBox = true;
            this.folderBrowserDialogEx1.ShowNewFolderButton = true;
            // 
            // CRUDTable
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.pnlLoading);
            this.Controls.Add(this.pnlTable);
            this.Controls.Add(this.breadcrumbNavigation1);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.tsFilter);
            this.Controls.Add(this.pnlFilter);
            this.Controls.Add(this.pnlSearch);
            this.Controls.Add(this.treeView1);
            this.Controls.Add(this.listView1);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Margin = new System.Windows.Forms.Padding(5);
            this.Name = "CRUDTable";
            this.Size = new System.Drawing.Size(1464, 745);
            this.Load += new System.EventHandler(this.CRUDListView_Load);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.pnlSearch.ResumeLayout(false);
            this.pnlAdvancedSearch.ResumeLayout(false);
            this.pnlFilter.ResumeLayout(false);
            this.pnlFilter.PerformLayout();
            this.pnlLoading.ResumeLayout(false);
            this.pnlTable.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        /// <summary>
        /// Looks up each caption by its key with the layout text as default; the constructor calls
        /// it right after the controls are created.
        /// </summary>
        public void TranslateComponents()
        {
            ButtonCreate.Text = Texts._("SELTARIX.Components.Components.CRUDTable.ButtonCreate.Text", "Hinzufügen");
            LabelPages.Text = Texts._("SELTARIX.Components.Components.CRUDTable.LabelPages.Text", "Seiten:");
            ButtonPrevPage.Text = Texts._("SELTARIX.Components.Components.CRUDTable.ButtonPrevPage.Text", "<< Zurück");
            pagesLabel.Text = Texts._("SELTARIX.Components.Components.CRUDTable.pagesLabel.Text", "toolStripLabel1");
            totalCountLabel.Text = Texts._("SELTARIX.Components.Components.CRUDTable.totalCountLabel.Text", "toolStripLabel1");
            cbPageSizes.Text = Texts._("SELTARIX.Components.Components.CRUDTable.cbPageSizes.Text", "Anzahl");
            ButtonNextPage.Text = Texts._("SELTARIX.Components.Components.CRUDTable.ButtonNextPage.Text", "Weiter>>");
            lblLoadingTime.Text = Texts._("SELTARIX.Components.Components.CRUDTable.lblLoadingTime.Text", "toolStripLabel1");
            tsFilter.Text = Texts._("SELTARIX.Components.Components.CRUDTable.tsFilter.Text", "toolStrip2");
            label2.Text = Texts._("SELTARIX.Components.Components.CRUDTable.label2.Text", "Filter");
            button2.Text = Texts._("SELTARIX.Components.Components.CRUDTable.button2.Text", "Schließen");
            LoadingLabell.Text = Texts._("SELTARIX.Components.Components.CRUDTable.LoadingLabell.Text", "Laden.. Bitte warten");
            btnAbort.Text = Texts._("SELTARIX.Components.Components.CRUDTable.btnAbort.Text", "Abbrechen");
            label1.Text = Texts._("SELTARIX.Components.Components.CRUDTable.label1.Text", "Suche:");
            btnAdvancedSearch.Text = Texts._("SELTARIX.Components.Components.CRUDTable.btnAdvancedSearch.Text", "Erweitert >");
            btnSaveAdvancedSearch.Text = Texts._("SELTARIX.Components.Components.CRUDTable.btnSaveAdvancedSearch.Text", "Speichern");
            btnSearch.Text = Texts._("SELTARIX.Components.Components.CRUDTable.btnSearch.Text", "Suchen");
        }

        #endregion
    }
}
