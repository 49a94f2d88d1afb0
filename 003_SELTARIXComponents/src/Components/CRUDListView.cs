/*
 * Shows a pageable, searchable list of records with a create, view, edit and delete toolbar, where
 * the host supplies the data and row contents through events such as PopulateList and ListItem.
 * Each breadcrumb keeps its query settings as a PopulateParams in its Tag. SilentRepopulate copies
 * the current breadcrumb's settings and starts a PopulateWorker, whose thread runs
 * autoRefreshInThread. That method compares the new results with the existing rows by primary key
 * through getID, then uses Invoke to do either a full repopulate or a per-row redraw on the UI
 * thread. The currentPopulateWorker field, guarded by currentPopulateWorkerLock, allows only one
 * such refresh at a time, and closing the parent form asks it to stop.
 */
using System;
using System.IO;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Threading;
using System.Collections.Generic;

using SELTARIX.Library;
using SELTARIX.Library.Extensions;

using SELTARIX.Components.Classes;
using static SELTARIX.Components.Classes.Types;

using SELTARIX.Components;
using SELTARIX.Components.Args;
using SELTARIX.Components.Delegates;

using SELTARIX.Locale;

using SELTARIX.Components.Extensions;

using SELTARIX.Library.Logging;

using System.Reflection;
using SELTARIX.Components.Interfaces;
using PagedList;
using TELSALIA.Clone;

namespace SELTARIX.Components.Components {
    public partial class CRUDListView : UserControl, SELTARIX.Components.Interfaces.IModifyable {

        public static Boolean IsGS { get; set; }

        /// <summary>
        /// Runs once before the type is first used; the static field initializer for Exporter has
        /// already run by then, so the CSV exporter is added to a list shared by every instance.
        /// </summary>
        static CRUDListView() {

            Exporter.Add(new CSVListExporter());
        }

        protected override void DestroyHandle() {
            base.DestroyHandle();
        }

        /// <summary>
        /// Static, so an exporter added through any instance is seen by all instances.
        /// </summary>
        public static List<ListExporter> Exporter = new List<ListExporter>();
        public static Boolean AutoExport = true;

        /// <summary>
        /// Set while a background refresh runs; SilentRepopulate starts nothing while it is
        /// non-null, and autoRefreshInThread clears it when its own worker finishes.
        /// </summary>
        protected PopulateWorker currentPopulateWorker = null;
        /// <summary>
        /// Guards starting, clearing and stopping currentPopulateWorker, which happen on the UI
        /// thread, the worker thread and in FormClosing.
        /// </summary>
        protected object currentPopulateWorkerLock = new object();

        public static Dictionary<Type, String> ExceptionMessages = new Dictionary<Type, String>();

        /// <summary>
        /// Static, so a value stored by one instance is visible to all instances.
        /// </summary>
        private static object copyClipboard = null;

        protected Image arrowRightImage = global::SELTARIX.Components.Properties.Resources.icon_folder_black;
        protected Image descendingImage = global::SELTARIX.Components.Properties.Resources.SortDescending;
        protected Image ascendingImage = global::SELTARIX.Components.Properties.Resources.SortAscending;
        protected Signal abortSignal = new Signal();
        protected Form parentForm = null;
        protected ContextLog log = new ContextLog(typeof(CRUDListView));

        protected Dictionary<Object, Boolean> asyncQueued = new Dictionary<Object, bool>();
        /// <summary>
        /// Aborted for this control in form_FormClosing.
        /// </summary>
        protected MultiThreadedQueueWorker queueWorker = new MultiThreadedQueueWorker();

        /// <summary>
        /// Handed out as the same instance through Filters, so callers change this dictionary
        /// directly.
        /// </summary>
        protected Dictionary<string, object> filters = new Dictionary<string, object>();
        
        protected List<ListViewItem> filterBuffer = new List<ListViewItem>();

        protected ImageList smallImageList = null, largeImageList = null;
        /// <summary>
        /// A Windows Forms timer raises Tick on the UI thread, which is why SilentRepopulate can
        /// read controls such as cbCheckBoxes without Invoke.
        /// </summary>
        protected System.Windows.Forms.Timer autoRefreshTimer = new System.Windows.Forms.Timer();

        /// <summary>
        /// One flag per CRUDMode, indexed by casting the enum to int; CRUDMode.Count gives the
        /// array length.
        /// </summary>
        protected bool[] inMode = new bool[(int)CRUDMode.Count];

        protected int loading = 0;

        protected Boolean readOnly = false;
        protected Boolean canExport = true;
        protected Boolean checkBoxes = false;

        protected bool showToolBar = true;
        protected string[] searchWords = new string[] { };

        protected bool autoOpenPath = false;
        protected bool autoRefresh = false;
        protected bool searchInRoot = false;
        /// <summary>
        /// In milliseconds, so the default is 30 seconds; it reaches the timer only when
        /// AutoRefresh or AutoRefreshInterval is set.
        /// </summary>
        protected int autoRefreshInterval = 30000;
        protected IKeyStore keyStore = null;

        protected bool multiSelect = false;
        protected bool asyncListItems = false;
        private bool showSearch = false;
        private bool clearSearchText = true;
        private bool columnsSortable = true;
        private bool showAdvancedSearch = false;
        private ListCheckboxes recentCheckboxes = null;
        private bool recents = false;
        protected bool advancedCheckboxes = false;
        private bool showFilter = false;
        private bool hierarchical = false;
        private bool immediateSearch = false;
        private bool immediatePopulate = true;
        /// <summary>
        /// Rows per page; updatePageSizes adds this value to the fixed page size choices in the
        /// menu.
        /// </summary>
        private int pageSize = 60;
        private List<CachedDialog> dialogCache = new List<CachedDialog>();
        protected System.Windows.Forms.View listView = System.Windows.Forms.View.Details;

        protected Boolean multiDelete = true;

        protected object filter;
        protected int inUpdate;

        protected Dictionary<string, Action> keyFuncs = new Dictionary<string, Action>();
        /// <summary>
        /// Maps a status label to a function that builds that label's text from an array of
        /// objects.
        /// </summary>
        protected Dictionary<ToolStripLabel, Func<object[], string>> sumsFuncs = new Dictionary<ToolStripLabel, Func<object[], string>>();

        /// <summary>
        /// Hidden from the designer's property grid and never written into designer code; it is set
        /// through MarkupViewer.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        protected IMarkupViewerControl markupViewer = null;

        private IContainer components;
        private ToolStrip toolStrip1;
        private ToolStripButton ButtonCreate;
        private ToolStripButton ButtonView;
        private ToolStripButton ButtonDelete;
        private ListView listView1;
        private ToolStripSeparator deleteSeparator;
        private ToolStripSeparator PagesSeparator;
        private ToolStripLabel LabelPages;
        private ToolStripButton ButtonPrevPage;
        private ToolStripButton ButtonNextPage;
        private System.Windows.Forms.Panel pnlSearch;
        private TextBox searchTextBox;
        private Label label1;
        private Button btnSearch;
        private ToolStripSeparator PagesSeparator2;
        private ToolStripSeparator PagesSeparator3;
        protected ToolStripLabel pagesLabel;
        private ToolStripButton ButtonEdit;
        private ToolStrip tsFilter;
        private System.Windows.Forms.Timer tmrPreview;
        private BreadcrumbNavigation breadcrumbNavigation1;
        private System.Windows.Forms.Timer tmrCheckAll;
        private ToolStripLabel totalCountLabel;
        private System.Windows.Forms.Panel pnlFilter;
        private TextBox filterTextBox;
        private Label label2;
        private Label LoadingLabell;
        private ProgressBar progressBar1;
        private System.Windows.Forms.Panel pnlLoading;
        private Button btnAbort;
        private Button button2;
        private Panel panel1;
        private System.Windows.Forms.Panel pnlAdvancedSearch;
        private InputTable inputTable1;
        private Button btnAdvancedSearch;
        private Button btnSaveAdvancedSearch;
        private ToolStripDropDownButton cbPageSizes;
        private TreeView treeView1;
        private ToolStrip tsCheckBoxes;
        private ToolStripLabel toolStripLabel1;
        private ToolStripLabel lblCheckCount;
        private ToolStripButton toolStripButton1;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripLabel toolStripLabel2;
        private ToolStripLabel toolStripLabel3;
        private ToolStripComboBox cbCheckBoxes;
        private ToolStripButton btnDeleteCheckbox;
        private ToolStripButton btnSaveCheckboxes;
        private ToolStripButton btnLoadCheckboxes;
        private ToolStripButton btnCheckBoxesAll;
        private Label StatusLabel;
        private ToolStripButton btnImportCheckboxes;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStrip tsSearchWords;
        private System.Windows.Forms.Timer tmrImmediateSearch;
        private DataGridView dataGridView1;
        private ToolStripButton toolStripButton2;

        public event SELTARIX.Components.Delegates.ListExportHandler ListExport;

        public event EventHandler ItemActivate;
        public event EventHandler SearchClicked;
        public event DataHandler SilentNewItemFound;
        public event SelectionChangedHandler SelectionChanged;

        public event PopulateListHandler PopulateList;
        public event PopulateListHandler BeforePopulateList;

        public event ListItemHandler ListItem;
        public event DrawItemHandler DrawItem;
        public event CreateHandler CreateData;
        public event CopyHandler CopyData;
        public event SELTARIX.Components.Delegates.UpdateHandler UpdateData;
        public event ViewHandler ViewData;
        public event DeleteHandler DeleteData;

        public event UndoHandler UndoData;
        public event ActivatedHandler DataActivated;

        public event UpdateVarHandler UpdateVarInplace;
        public event CreateDialogInPlaceHandler CreateDialogInPlace;
        public event UpdateColumnsHandler UpdateColumns;

        public event CreateDialogHandler CreateDialog;
        public event EventHandler UpdateEnabled;

        public event SELTARIX.Components.Delegates.ModeHandler UpdateMode;
        public event BeginModeHandler BeginMode;
        public event EndModeHandler EndMode;
        public event PopulateToolStripHandler PopulateToolStrip;
        public event PopulateContextMenuHandler PopulateContextMenu;

        public event DataCheckedHandler CheckedData;
        public event PreviewHandler PreviewData;

        public event PopulateSearchPanelHandler PopulateSearchPanel;
        public event UpdateVarHandler UpdateVarSearchPanel;
        public event SELTARIX.Components.Delegates.SaveSearchPanelHandler SaveSearch;
        public event SELTARIX.Components.Delegates.GetDataHandler GetData;
        public event UpdateFilterHandler UpdateFilter;

        /// <summary>
        /// Returns the live dictionary rather than a copy, so entries added by callers are kept
        /// here.
        /// </summary>
        public Dictionary<string, object> Filters {
            get {
                return filters;
            }
        }

        /// <summary>
        /// Stores the list in the field and passes it on to the inner ListView only when that
        /// control exists.
        /// </summary>
        public ImageList SmallImageList {
            get {
                return smallImageList;
            }
            set {
                smallImageList = value;
                if (listView1 != null) {
                    listView1.SmallImageList = value;
                }
            }
        }

        public ImageList LargeImageList {
            get {
                return largeImageList;
            }
            set {
                largeImageList = value;
                if (listView1 != null) {
                    listView1.LargeImageList = value;
                }
            }
        }

        /// <summary>
        /// Outside design mode, a change goes straight to updateEnabled so the toolbar state
        /// matches.
        /// </summary>
        public Boolean ReadOnly {

            get {
                return readOnly;
            }
            set {
                readOnly = value;

                if (!DesignMode) {
                    updateEnabled();
                }
            }
        }

        public Boolean CanExport {
            get {
                return canExport;
            }
            set {
                canExport = value;
            }
        }

        /// <summary>
        /// The inner list shows boxes when either this flag or advancedCheckboxes is set; for
        /// example, CheckBoxes = false with AdvancedCheckboxes on still shows them.
        /// </summary>
        public Boolean CheckBoxes {
            get {
                return checkBoxes;
            }
            set {
                checkBoxes = value;
                listView1.CheckBoxes = (value || advancedCheckboxes);
            }
        }

        public bool ShowToolBar {
            get { return showToolBar; }
            set {
                showToolBar = value;
                updateEnabled();
            }
        }

        /// <summary>
        /// Assigning the array rebuilds the search word display through updateSearchWords; changing
        /// the array's elements in place does not.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string[] SearchWords {
            get { return searchWords; }
            set {
                searchWords = value;
                updateSearchWords();
            }
        }

        public bool AutoOpenPath {
            get { return autoOpenPath; }
            set {
                autoOpenPath = value;
                updateEnabled();
            }
        }

        /// <summary>
        /// Sets the interval before enabling, so the timer starts counting with the current
        /// autoRefreshInterval.
        /// </summary>
        public bool AutoRefresh {
            get { return autoRefresh; }
            set {
                autoRefresh = value;
                autoRefreshTimer.Interval = autoRefreshInterval;
                autoRefreshTimer.Enabled = value;
            }
        }

        public bool SearchInRoot {
            get { return searchInRoot; }
            set {
                searchInRoot = value;
            }
        }

        /// <summary>
        /// Pushes the value to the timer at once; a Windows Forms Timer throws
        /// ArgumentOutOfRangeException for an interval below 1.
        /// </summary>
        public int AutoRefreshInterval {
            get { return autoRefreshInterval; }
            set {
                autoRefreshInterval = value;
                autoRefreshTimer.Interval = value;
            }
        }

        public IKeyStore KeyStore {
            get { return keyStore; }
            set { keyStore = value; }
        }

        public Dictionary<string, object> Exports = new Dictionary<string, object>();
        public bool Inplace { get; set; }

        /// <summary>
        /// Reads and writes the root breadcrumb's Path; the constructor starts it at null.
        /// </summary>
        public object RootPath {
            get {
                return breadcrumbNavigation1.Root.Path;
            }
            set {
                breadcrumbNavigation1.Root.Path = value;
            }
        }

        /// <summary>
        /// Runs on the PopulateWorker thread with that worker as data. It asks the host for the
        /// current page, compares the result with the snapshot in pp.ListViewItems, and marshals
        /// the needed UI update back with Invoke.
        /// </summary>
        protected void autoRefreshInThread(object data) {

            try {

                PopulateWorker worker = data as PopulateWorker;

                var pp = worker.PopulateParams;

                // Gives the worker thread the culture captured in the worker, so number and date
                // formatting in the handlers matches the UI thread.
                Thread.CurrentThread.CurrentCulture = worker.CurrentCulture;
                Thread.CurrentThread.CurrentUICulture = worker.CurrentCulture;

                // poblar list view o llamar evento populate list en thread
                PopulateListEventArgs args = new PopulateListEventArgs();

                args.InThread = pp.InThread;
                // Uses the control's current PageSize rather than the stored params, so a page
                // size change applies to the next refresh.
                args.PageSize = PageSize;
                args.PageIndex = pp.PageIndex;
                args.Search = pp.Search;
                args.Filter = pp.Filter;
                args.Path = pp.Path;
                args.Pathes = breadcrumbNavigation1.Pathes;
                // The handler gets the worker's signal, so RequestStop from form_FormClosing can
                // end a long load early.
                args.AbortSignal = worker.AbortSignal;
                args.AdvancedSearch = pp.AdvancedSearch;
                args.SortColumn = pp.SortColumn;
                args.SortOrder = pp.SortOrder;

                // Measures how long the host's load takes; populateList receives the duration.
                var now = DateTime.Now;

                OnPopulateList(args);

                var timeNeeded = DateTime.Now - now;

                var change = false;

                // Collects rows whose contents changed while the set of IDs stayed the same; these
                // rows are redrawn in place instead of rebuilding the list.
                var needOnListItem = new List<ListViewItem>();

                if (!worker.ShouldStop) {

                    args.ListViewItems = new List<ListViewItem>();

                    if (args.Items != null) {

                        // A lazy query over the snapshot that skips rows without a Tag; it is
                        // re-run on each pass of the loops below.
                        var currentItems = pp.ListViewItems.Where(m => m.Tag != null);

                        // Stops at the first returned item whose ID is not among the current rows.
                        // For example, current IDs 1 and 2 with results 1, 2 and 3: item 3 sets
                        // change, SilentNewItemFound is raised once for it, and the loop ends.
                        foreach (var item in args.Items) {

                            // SingleOrDefault throws InvalidOperationException when two rows share
                            // an ID, and the catch below then ends this refresh.
                            if (currentItems.SingleOrDefault(m => getID(m.Tag).Equals(getID(item))) == null) {

                                change = true;

                                if (SilentNewItemFound != null) {

                                    SilentNewItemFound(this, item, new CRUDEventArgs());
                                    break;
                                }
                                break;
                            }

                            if (worker.ShouldStop) {
                                break;
                            }
                        }

                        // Second pass, from the other side: a current row missing from the results
                        // counts as a change. For a row still present, a fresh row is built so its
                        // icon and cell texts can be compared.
                        foreach (var item in currentItems) {

                            var found = args.Items.SingleOrDefault(m => getID(m).Equals(getID(item.Tag)));

                            if (found == null) {

                                change = true;
                                break;
                            }

                            var newItem = new ListViewItem();
                            OnListItem(newItem, found, args.Filter, args.Path, ListItemArgs.ListItemContext.List, false);

                            // The fresh object replaces the Tag, so updateList redraws the row
                            // from the new data.
                            if (item.ImageIndex != newItem.ImageIndex)
                            {
                                item.Tag = found;
                                needOnListItem.Add(item);
                            }
                            else
                            {
                                // Compares cell texts by position; the first difference marks the
                                // row once and stops comparing.
                                for (var i = 0; i < item.SubItems.Count; i++)
                                {
                                    if (item.SubItems[i].ToString() != newItem.SubItems[i].ToString())
                                    {
                                        item.Tag = found;
                                        needOnListItem.Add(item);
                                        break;
                                    }
                                }
                            }

                            if (worker.ShouldStop)
                            {
                                break;
                            }
                        }

                        // A structural change rebuilds every row from args.Items into
                        // args.ListViewItems, which populateList consumes.
                        if (change && !worker.ShouldStop) {
                            foreach (var item in args.Items) {

                                var i = new ListViewItem();
                                i.Tag = item;

                                OnListItem(i, item, args.Filter, args.Path, ListItemArgs.ListItemContext.List, false);

                                args.ListViewItems.Add(i);

                                if (worker.ShouldStop) {
                                    break;
                                }
                            }
                        }
                    } else {

                        // No items from the host counts as a change only when rows are shown, so
                        // an empty result clears a filled list and leaves an empty one alone.
                        if (listView1.Items.Count > 0) {

                            change = true;
                        }

                    }
                }

                if (!worker.ShouldStop) {
                    // A structural change takes precedence and does a full populateList followed
                    // by restoring the saved selection; with only content differences, just the
                    // affected rows are redrawn.
                    if (change || needOnListItem.Count > 0) {

                        Action action = () => {

                            populateList(args, timeNeeded);

                            resetSelection(pp.Selection);
                        };

                        Action toList = () => {
                            updateList(needOnListItem, args.Filter, args.Path);
                        };

                        // Invoke runs the action on the UI thread and waits for it; nothing is
                        // invoked once HasBeenDisposed reports the list gone.
                        if (!pp.listView.HasBeenDisposed()) {
                            if (!change) {
                                pp.listView.Invoke(toList);
                            } else {
                                pp.listView.Invoke(action);
                            }
                        }
                    }
                }

            } catch (Exception) {
            }

            // Clearing the worker reference lets SilentRepopulate start the next refresh; it runs
            // after the try block so it happens even when populating throws. A populate started
            // meanwhile keeps its own worker.
            lock (currentPopulateWorkerLock) {
                if (currentPopulateWorker == data)
                    currentPopulateWorker = null;
            }
        }

        /// <summary>
        /// Redraws existing rows in place by running the ListItem pipeline again on each row's Tag;
        /// it is called on the UI thread from autoRefreshInThread.
        /// </summary>
        protected void updateList(List<ListViewItem> items, Object filter, object path) {
            foreach (var i in items) {

                OnListItem(i, i.Tag, filter, path, ListItemArgs.ListItemContext.List, false);
            }
        }

        /// <summary>
        /// Entity Framework dynamic proxies live in this namespace and subclass the entity, so a
        /// proxy of Customer yields Customer. Any other type is returned unchanged.
        /// </summary>
        public static Type GetTypeNoProxy(object o)
        {

            var type = o.GetType();

            if (type.Namespace == "System.Data.Entity.DynamicProxies")
            {

                return type.BaseType;

            }
            return type;
        }

        /// <summary>
        /// Finds the primary key by naming convention. It tries the type's name plus ID (Customer →
        /// CustomerID), then the base type's name plus ID, then a plain ID, then the grandparent's
        /// name plus ID. It throws when none exists.
        /// </summary>
        public static object getID(object fromObject)
        {

            var type = GetTypeNoProxy(fromObject);

            var pi = type.GetProperty(type.Name + "ID");
            if (pi != null)
            {

                return pi.GetValue(fromObject, null);

            }
            else
            {

                // For example, a class Employee deriving from Person with a PersonID property
                // resolves here.
                pi = type.BaseType.GetProperty(type.BaseType.Name + "ID");
                if (pi != null)
                {

                    return pi.GetValue(fromObject, null);

                }
                else
                {

                    pi = type.GetProperty("ID");
                    if (pi != null)
                    {

                        return pi.GetValue(fromObject, null);

                    }
                    else
                    {

                        // For Manager : Employee : Person, this looks up PersonID on Employee;
                        // GetProperty also returns public properties inherited from Person.
                        pi = type.BaseType.BaseType != null ? type.BaseType.GetProperty(type.BaseType.BaseType.Name + "ID") : null;
                        if (pi != null)
                        {

                            return pi.GetValue(fromObject, null);

                        }

                        // In autoRefreshInThread this exception lands in the catch and ends that
                        // refresh.
                        throw new Exception("Primary Key not found");
                    }
                }
            }
        }

        private void autoRefreshTimer_Tick(object sender, EventArgs e) {
            SilentRepopulate();
        }


        /// <summary>
        /// Returns false when the current breadcrumb carries no params or a refresh is already
        /// running. Otherwise it starts one on a worker thread and returns true at once, not when
        /// the refresh finishes.
        /// </summary>
        public bool SilentRepopulate() {
            if (breadcrumbNavigation1.Current == null || breadcrumbNavigation1.Current.Tag == null) {
                return false;
            }

            if (currentPopulateWorker != null && currentPopulateWorker != null) {
                return false;
            }

            // Turning the timer off and back on restarts its countdown, so the next tick comes a
            // full interval after this start; it stays off when autoRefresh is false.
            autoRefreshTimer.Enabled = false;

            // The worker gets a new PopulateParams built from the current breadcrumb's, plus a
            // snapshot of the shown rows and the chosen checkbox set.
            var pp = new PopulateParams(breadcrumbNavigation1.Current.Tag as PopulateParams);
            pp.ListViewItems = ListViewItems;
            pp.CheckBoxes = cbCheckBoxes.SelectedItem as ListCheckboxes;

            lock (currentPopulateWorkerLock) {
                currentPopulateWorker = new PopulateWorker(pp);
                currentPopulateWorker.Start(autoRefreshInThread);
            }
            autoRefreshTimer.Enabled = autoRefresh;
            return true;
        }

        /// <summary>
        /// Hooks FormClosing at most once, because parentForm stays set after the first success;
        /// nothing happens in design mode.
        /// </summary>
        private void checkParentForm() {
            if (DesignMode || parentForm != null) {
                return;
            }
            parentForm = this.GetParentForm();
            if (parentForm != null) {
                parentForm.FormClosing += form_FormClosing;
            }
        }

        /// <summary>
        /// In checkbox or multi-select mode, a double-click is treated like activating the item.
        /// </summary>
        private void listView1_CheckBoxesDblClick(object sender, EventArgs e) {

            listView1_ItemActivate(this, e);
        }

        /// <summary>
        /// Builds a breadcrumb's drop-down on the UI thread. It loads up to 20 items with a fresh
        /// signal, and each item for which OnUpdateMode enables OpenPath becomes a child
        /// breadcrumb.
        /// </summary>
        private List<Breadcrumb> breadcrumbNavigation1_PopulateMenuStrip(object sender, object path) {

            var ret = new List<Breadcrumb>();

            Cursor.Current = Cursors.WaitCursor;

            var pp = (sender as Breadcrumb).Tag as PopulateParams;

            var eventargs = new PopulateListEventArgs();
            eventargs.InThread = pp.InThread;
            eventargs.PageSize = 20;
            eventargs.PageIndex = pp.PageIndex;
            eventargs.Search = pp.Search;
            eventargs.Filter = pp.Filter;
            eventargs.Path = pp.Path;
            eventargs.Pathes = breadcrumbNavigation1.Pathes;
            eventargs.AdvancedSearch = pp.AdvancedSearch;

            eventargs.AbortSignal = new Signal();
            eventargs.SortColumn = pp.SortColumn;
            eventargs.SortOrder = pp.SortOrder;

            OnPopulateList(eventargs);

            if (eventargs.Items != null)
            foreach (var item in eventargs.Items)
            {

                var lvi = new ListViewItem();
                lvi.Tag = item;

                OnListItem(lvi, item, eventargs.Filter, eventargs.Path, ListItemArgs.ListItemContext.Breadcrumb, false);

                var modeArgs = new ModeEventArgs();

                modeArgs.ToolStrip = toolStrip1;
                modeArgs.Enabled = false;

                // Enabled starts false, so an item becomes a child breadcrumb only when a mode
                // handler turns it on.
                OnUpdateMode(CRUDMode.OpenPath, modeArgs, new object[] { item });

                if (modeArgs.Enabled)
                {
                    // The child starts at page 0 with its Path set to the item, and gets this same
                    // handler so its own drop-down can nest further.
                    var pp2 = new PopulateParams(pp);
                    pp2.CheckBoxes = cbCheckBoxes.SelectedItem as ListCheckboxes;
                    pp2.PageIndex = 0;
                    pp2.Path = item;

                    var bn = new Breadcrumb();
                    bn.Text = lvi.Text;
                    bn.Path = item;
                    bn.Tag = pp2;
                    bn.PopulateMenuStrip += breadcrumbNavigation1_PopulateMenuStrip;

                    ret.Add(bn);
                }
            }

            Cursor.Current = Cursors.Default;

            return ret;
        }

        /// <summary>
        /// Stops a running silent refresh and aborts this control's queued work, so no background
        /// result reaches controls that are being closed.
        /// </summary>
        void form_FormClosing(object sender, FormClosingEventArgs e) {
            lock (currentPopulateWorkerLock) {
                if (currentPopulateWorker != null) {
                    currentPopulateWorker.RequestStop();
                }
            }
            if (queueWorker != null) {
                queueWorker.AbortAll(this);
            }
        }

        public CRUDListView()
        {

            // Creates the child controls; every step below uses them, so it must come first.
            InitializeComponent();
           

            TranslateComponents();
            updateEnabled();
            pnlSearch.Visible = false;
            pnlFilter.Visible = false;
            tsCheckBoxes.Visible = false;
            btnAdvancedSearch.Visible = false;

            pnlAdvancedSearch.Visible = false;
            dataGridView1.Visible = false;

            hideLoading();

            ButtonCreate.Image = global::SELTARIX.Components.Properties.Resources.btn_add;
            ButtonEdit.Image = global::SELTARIX.Components.Properties.Resources.btn_edit;
            ButtonDelete.Image = global::SELTARIX.Components.Properties.Resources.btn_delete;
            ButtonView.Image = global::SELTARIX.Components.Properties.Resources.btn_select;

            // Marks each toolbar item with CRUDMode.None as its initial mode tag.
            foreach (var c in toolStrip1.Items) {
                if (c is ToolStripItem) {
                    (c as ToolStripItem).Tag = CRUDMode.None;
                }
            }

            tsFilter.Visible = false;


            // The root breadcrumb has a null Path and the same drop-down handler as every other
            // breadcrumb.
            breadcrumbNavigation1.Root = new Breadcrumb();
            breadcrumbNavigation1.Root.Text = Texts._("<Alle>");
            breadcrumbNavigation1.Root.Path = null;

            breadcrumbNavigation1.Root.PopulateMenuStrip += breadcrumbNavigation1_PopulateMenuStrip;

            breadcrumbNavigation1.Controls.Add(breadcrumbNavigation1.Root);

            listView1.CheckBoxesDblClick += listView1_CheckBoxesDblClick;
            listView1.MultiSelectDblClick += listView1_CheckBoxesDblClick;

            checkParentForm();
            
            // Starts with the search panel at its collapsed height.
            updateSearchPanelHeight(false);

            updateSearchWords();

            autoRefreshTimer.Tick += autoRefreshTimer_Tick;

            btnSearch.Text = btnSearch.Text.ToUpper();

            updatePageSizes();
        }

        /// <summary>
        /// Rebuilds the page size menu from the fixed sizes plus the current PageSize, in ascending
        /// order. With the default 60 the menu offers 10, 20, 50, 60, 100 and 1000, with 60
        /// checked.
        /// </summary>
        protected void updatePageSizes() {
            cbPageSizes.DropDownItems.Clear();


            var pageSizes = new List<int>();
            pageSizes.Add(PageSize);
            pageSizes.Add(10);
            pageSizes.Add(20);
            pageSizes.Add(50);
            pageSizes.Add(100);
            pageSizes.Add(1000);

            foreach (var p in pageSizes.OrderBy(m => m)) {
                // The click handler below captures this value.
                var itemSize = p;
                var item = new ToolStripMenuItem {
                    Text = Texts.Format("{0} Einträge/Seite", p.ToString()),
                    Tag = itemSize
                };
                // Stores the chosen size, moves the check mark by comparing each entry's Tag with
                // it, and reloads, because the PageSize setter alone does not refresh.
                item.Click += (object sender, EventArgs e) => {
                    PageSize = itemSize;
                    foreach (ToolStripMenuItem menuItem in cbPageSizes.DropDownItems) {
                        menuItem.Checked = menuItem.Tag.Equals(itemSize);
                    }
                    
                    Repopulate();
                };
                item.Checked = p == PageSize;
                cbPageSizes.DropDownItems.Add(item);
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public TextBox SearchTextBox {
            get {
                return searchTextBox;
            }
        }

        /// <summary>
        /// Returns null and ignores assignments while the text box does not exist.
        /// </summary>
        public string SearchText {
            get {
                if (searchTextBox == null) {
                    return null;
                }
                return searchTextBox.Text;
            }
            set {
                if (searchTextBox == null) {
                    return;
                }
                searchTextBox.Text = value;
            }
        }

        /// <summary>
        /// Exposes the inner ListView's columns, and Content serialization makes the designer write
        /// each column into the form's code.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [MergableProperty(false)]
        public System.Windows.Forms.ListView.ColumnHeaderCollection Columns {
            get {
                return listView1.Columns;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [MergableProperty(false)]
        public ListViewGroupCollection Groups {
            get {
                return listView1.Groups;
            }
        }

        public bool ModeIsEnabled(CRUDMode mode) {
            return modeIsEnabled(mode);
        }

        public bool MultiSelect {
            get { return multiSelect; }
            set {
                multiSelect = value;
                updateMultiSelectListview();
            }
        }

        public bool MultiDelete {
            get { return multiDelete; }
            set {
                multiDelete = value;
                updateMultiSelectListview();
            }
        }

        public bool AsyncListItems {
            get { return asyncListItems; }
            set { asyncListItems = value; }
        }

        public bool ShowSearch {
            get { return showSearch; }
            set {
                showSearch = value;
                pnlSearch.Visible = value;
            }
        }

        public bool ClearSearchText {
            get { return clearSearchText; }
            set { clearSearchText = value; }
        }

        public bool ColumnsSortable {
            get { return columnsSortable; }
            set {
                columnsSortable = value;
                updateListView();
            }
        }

        public bool Recents {
            get { return recents; }
            set { recents = value; }
        }

        /// <summary>
        /// Setting the current value does nothing. The first switch while search is shown and no
        /// inputs exist fills the advanced panel through onPopulateSearchPanel.
        /// </summary>
        public bool ShowAdvancedSearch {
            get { return showAdvancedSearch; }
            set {
                if (showAdvancedSearch == value) {
                    return;
                }
                if (showSearch && inputTable1.Inputs.Count == 0) {
                    onPopulateSearchPanel();
                }
                showAdvancedSearch = value;
                if (!DesignMode) {
                    pnlAdvancedSearch.Visible = value;
                    updateSearchPanelHeight(value);
                }
            }
        }

        /// <summary>
        /// Turning this on enables list checkboxes and initializes the saved sets. Turning it off
        /// only hides their toolbar and leaves the list's CheckBoxes as it was.
        /// </summary>
        public bool AdvancedCheckboxes {
            get { return advancedCheckboxes; }
            set {
                advancedCheckboxes = value;
                tsCheckBoxes.Visible = value;
                if (value) {
                    listView1.CheckBoxes = (value || checkBoxes);
                    initCheckBoxes();
                }
            }
        }

        /// <summary>
        /// Column headers can be clicked only when sorting is allowed.
        /// </summary>
        private void updateListView() {
            listView1.HeaderStyle = columnsSortable ? ColumnHeaderStyle.Clickable : ColumnHeaderStyle.Nonclickable;
        }

        /// <summary>
        /// The height reaches past the advanced search button plus a 12-pixel margin, and also
        /// includes the advanced panel when expanded. For example, a button at Top 30 with Height
        /// 23 and a panel of 100 gives 165 expanded and 65 collapsed.
        /// </summary>
        private void updateSearchPanelHeight(bool value) {
            pnlSearch.Height = value
                ? btnAdvancedSearch.Top + btnAdvancedSearch.Height + pnlAdvancedSearch.Height + 12
                : btnAdvancedSearch.Top + btnAdvancedSearch.Height + 12;
            btnAdvancedSearch.Text = value ? Texts._("< Standard") : Texts._("Erweitert >");
        }

        public bool ShowFilter {
            get { return showFilter; }
            set {
                showFilter = value;
                pnlFilter.Visible = value;
            }
        }

        public bool Hierarchical {
            get { return hierarchical; }
            set {
                hierarchical = value;
                breadcrumbNavigation1.Visible = value;
            }
        }

        public bool ImmediateSearch {
            get { return immediateSearch; }
            set { immediateSearch = value; }
        }

        public bool ImmediatePopulate {
            get { return immediatePopulate; }
            set { immediatePopulate = value; }
        }

        /// <summary>
        /// The setter only stores the value; callers such as the page size menu call Repopulate
        /// themselves.
        /// </summary>
        public int PageSize {
            get { return pageSize; }
            set { pageSize = value; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IDialog Dialog { get; set; }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IViewDialog ViewDialog { get; set; }

        /// <summary>
        /// Each non-null assignment adds one Reload subscription on the assigned viewer.
        /// </summary>
        public IMarkupViewerControl MarkupViewer {
            get { return markupViewer; }
            set {
                markupViewer = value;
                if (value != null) {
                    value.Reload += value_Reload;
                }
            }
        }

    }
}
