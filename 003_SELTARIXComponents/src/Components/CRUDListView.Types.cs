/*
 * Holds the nested helper types of the CRUD list view and the routine that sets its control
 * captions. TranslateComponents gives each button, label and tool strip its text through Texts._,
 * passing a key built from the control name and a German text. ListExporter sets the contract for
 * writing the list to a file, and CSVListExporter implements it as a tab-separated UTF-8 file.
 * PopulateParams carries paging, search, filter, sort and checkbox state to a PopulateWorker,
 * which runs a caller-supplied routine on a new thread and offers a cooperative stop.
 * CRUDListDeferred stores callbacks registered through its On* methods, and each matching call
 * throws until its callback is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using SELTARIX.Library;
using SELTARIX.Library.Classes;
using SELTARIX.Library.Logging;
using SELTARIX.Components.Classes;
using static SELTARIX.Components.Classes.Types;
using SELTARIX.Components.Forms;
using SELTARIX.Components.Interfaces;
using System.IO;
using System.Globalization;
using System.Collections;
using SELTARIX.Locale;
using SELTARIX.Components.Args;

namespace SELTARIX.Components.Components {
    public partial class CRUDListView : UserControl, IModifyable {
        public object Filter { get; set; }

        /// <summary>
        /// Overwrites whatever captions the designer assigned, so it has to run after all these
        /// controls have been created; otherwise the first assignment throws on a null control.
        /// </summary>
        public void TranslateComponents() {
            ButtonCreate.Text = Texts._("SELTARIX.Components.Components.CRUDListView.ButtonCreate.Text","Hinzufügen");
            ButtonEdit.Text = Texts._("SELTARIX.Components.Components.CRUDListView.ButtonEdit.Text","Bearbeiten");
            ButtonView.Text = Texts._("SELTARIX.Components.Components.CRUDListView.ButtonView.Text","Ansehen");
            ButtonDelete.Text = Texts._("SELTARIX.Components.Components.CRUDListView.ButtonDelete.Text","Löschen");
            LabelPages.Text = Texts._("SELTARIX.Components.Components.CRUDListView.LabelPages.Text","Seiten:");
            ButtonPrevPage.Text = Texts._("SELTARIX.Components.Components.CRUDListView.ButtonPrevPage.Text","<< Zurück");
            pagesLabel.Text = Texts._("SELTARIX.Components.Components.CRUDListView.pagesLabel.Text","toolStripLabel1");
            totalCountLabel.Text = Texts._("SELTARIX.Components.Components.CRUDListView.totalCountLabel.Text","toolStripLabel1");
            cbPageSizes.Text = Texts._("SELTARIX.Components.Components.CRUDListView.cbPageSizes.Text","Anzahl");
            ButtonNextPage.Text = Texts._("SELTARIX.Components.Components.CRUDListView.ButtonNextPage.Text","Weiter>>");
            label1.Text = Texts._("SELTARIX.Components.Components.CRUDListView.label1.Text","Suche:");
            btnAdvancedSearch.Text = Texts._("SELTARIX.Components.Components.CRUDListView.btnAdvancedSearch.Text","Erweitert >");
            btnSaveAdvancedSearch.Text = Texts._("SELTARIX.Components.Components.CRUDListView.btnSaveAdvancedSearch.Text","Speichern");
            btnSearch.Text = Texts._("SELTARIX.Components.Components.CRUDListView.btnSearch.Text","Suchen");
            tsFilter.Text = Texts._("SELTARIX.Components.Components.CRUDListView.tsFilter.Text","toolStrip2");
            label2.Text = Texts._("SELTARIX.Components.Components.CRUDListView.label2.Text","Filter");
            button2.Text = Texts._("SELTARIX.Components.Components.CRUDListView.button2.Text","Schließen");
            LoadingLabell.Text = Texts._("SELTARIX.Components.Components.CRUDListView.LoadingLabell.Text","Laden.. Bitte warten");
            StatusLabel.Text = Texts._("SELTARIX.Components.Components.CRUDListView.StatusLabel.Text","Laden.. Bitte warten");
            btnAbort.Text = Texts._("SELTARIX.Components.Components.CRUDListView.btnAbort.Text","Abbrechen");
            tsCheckBoxes.Text = Texts._("SELTARIX.Components.Components.CRUDListView.tsCheckBoxes.Text","toolStrip3");
            toolStripLabel1.Text = Texts._("SELTARIX.Components.Components.CRUDListView.toolStripLabel1.Text","Auswahl:");
            toolStripLabel3.Text = Texts._("SELTARIX.Components.Components.CRUDListView.toolStripLabel3.Text","Einträge");
            btnCheckBoxesAll.Text = Texts._("SELTARIX.Components.Components.CRUDListView.btnCheckBoxesAll.Text","Alle wählen");
            toolStripButton2.Text = Texts._("SELTARIX.Components.Components.CRUDListView.toolStripButton2.Text","Umkehren");
            toolStripButton1.Text = Texts._("SELTARIX.Components.Components.CRUDListView.toolStripButton1.Text","Entfernen");
            toolStripLabel2.Text = Texts._("SELTARIX.Components.Components.CRUDListView.toolStripLabel2.Text","Liste:");
            btnDeleteCheckbox.Text = Texts._("SELTARIX.Components.Components.CRUDListView.btnDeleteCheckbox.Text","Löschen");
            btnSaveCheckboxes.Text = Texts._("SELTARIX.Components.Components.CRUDListView.btnSaveCheckboxes.Text","Speichern");
            btnLoadCheckboxes.Text = Texts._("SELTARIX.Components.Components.CRUDListView.btnLoadCheckboxes.Text","Laden");
            btnImportCheckboxes.Text = Texts._("SELTARIX.Components.Components.CRUDListView.btnImportCheckboxes.Text","Importieren");
            tsSearchWords.Text = Texts._("SELTARIX.Components.Components.CRUDListView.tsSearchWords.Text","toolStrip2");
        }

        /// <summary>
        /// Base class for export formats. Caption and DefaultExt describe the format, and Export
        /// receives the owning list view, the target file, the rows, the visible columns with their
        /// widths, and event arguments whose Tag an implementation may forward per row.
        /// </summary>
        public abstract class ListExporter {

            public abstract void Export(
               CRUDListView listView,
               string filename,
               IEnumerable<object> items,
               List<ColumnHeader> columns,
               List<int> widths,
               ListExportEventArgs columnEventArgs);

            /// <summary>
            /// Gets the caption.
            /// </summary>
            /// <value>The caption.</value>
            public string Caption {
                get;
                set;
            }
            /// <summary>
            /// Gets the default ext.
            /// </summary>
            /// <value>The default ext.</value>
            public string DefaultExt {
                get;
                set;
            }

            /// <summary>
            /// Numeric rank of the exporter; the CSV exporter sets it to 100 in its constructor.
            /// </summary>
            public int Priority {
                get;
                set;
            }

        }

        /// <summary>
        /// Defines a csv list exporter class
        /// </summary>
        public class CSVListExporter: ListExporter {
            #region Constructor/Destructor

            /// <summary>
            /// Logger scoped to the CSV exporter type; it is created once for each exporter
            /// instance.
            /// </summary>
            protected ContextLog log = new ContextLog(typeof(CSVListExporter));

            /// <summary>
            /// Csv list exporter.
            /// </summary>
            public CSVListExporter() {
                // Caption and extension are fixed here, so every instance describes the same
                // tab-separated text format.
                this.Caption = Texts._("Textdatei(Tab getrennt)");
                this.DefaultExt = ".csv";
                this.Priority = 100;
            }

            #endregion

            #region Export data

            /// <summary>
            /// Exports the specified filename.
            /// </summary>
            /// <param name="filename">The filename.</param>
            /// <param name="columns">The columns.</param>
            /// <param name="widths">The widths.</param>
            public override void Export(
                CRUDListView listView,
                string filename,
                IEnumerable<object> items,
                List<ColumnHeader> columns,
                List<int> widths,
                ListExportEventArgs columnEventArgs
            ) {
                // Starts as null so the finally block closes the writer only if it was actually
                // opened.
                StreamWriter sw = null;

                try {
                    // Deleting first means the File.Exists check passed to the StreamWriter below
                    // is false, so the file is always created fresh instead of appended to.
                    if (File.Exists(filename)) {
                        File.Delete(filename);
                    }

                    sw = new StreamWriter(filename, File.Exists(filename), Encoding.UTF8);

                    StringBuilder head = new StringBuilder();

                    // Header row: column texts joined by tabs. A column with null text still gets
                    // its separating tab, so later cells keep their positions; for example,
                    // columns "Name", null, "Ort" give "Name\t\tOrt".
                    for (int i = 0; i < columns.Count; i++) {
                        ColumnHeader col = columns[i];

                        if (i > 0) {
                            head.Append("\t");
                        }

                        if (col.Text != null) {
                            // Passing null as the replacement removes each exact
                            // Environment.NewLine sequence, which keeps a multi-line caption on
                            // one line. A lone line-feed that doesn't match that sequence is left
                            // as it is.
                            head.Append(col.Text.Replace(Environment.NewLine, null));
                        }
                    }

                    sw.WriteLine(head.ToString());

                    // Body:
                    foreach (ListViewItem lvi in items) {

                        // Get by item subitem
                        List<ListViewItem.ListViewSubItem> subItems = new List<ListViewItem.ListViewSubItem>();

                        // The enclosing loop casts each object in items to ListViewItem and throws
                        // InvalidCastException on anything else. In WinForms, SubItems also holds
                        // the item's own text as entry 0, so this list starts with the first
                        // visible column.
                        foreach (var item in lvi.SubItems) {
                            subItems.Add(item as ListViewItem.ListViewSubItem);
                        }

                        // Events need a custom clone
                        var exportArgs = new ListExportEventArgs();

                        // A fresh argument object is built for each row so that cells added by a
                        // handler for one row never carry over into the next. Only the Tag comes
                        // from the caller's arguments.
                        exportArgs.Items = new List<string>();
                        exportArgs.Tag = columnEventArgs.Tag;   // Pass on the column args

                        // Handlers get the data object behind the row, looked up in the Export
                        // context, and may append strings to exportArgs.Items. Those strings
                        // become extra cells after the visible ones; a row with 3 subitems and 2
                        // added strings writes 5 cells, even if the header has only 3.
                        listView.OnListExport(
                            listView.getDataFromListItem(
                                lvi, GetDataArgs.GetDataContext.Export
                            ), exportArgs
                        );

                        foreach (string s in exportArgs.Items) {
                            subItems.Add(
                                new ListViewItem.ListViewSubItem() { Text = s }
                            );
                        }

                        StringBuilder body = new StringBuilder();

                        // Cells are joined exactly like the header: a tab before every cell but
                        // the first, null text left empty, newline sequences removed.
                        for (int i = 0; i < subItems.Count; i++) {
                            ListViewItem.ListViewSubItem subItem = subItems[i];

                            if (i > 0) {
                                body.Append("\t");
                            }

                            if (subItem.Text != null) {
                                body.Append(subItem.Text.Replace(Environment.NewLine, null));
                            }
                        }

                        sw.WriteLine(body.ToString());
                    }
                } finally {
                    // Runs even when a handler or the file access throws, so the file handle is
                    // released. Rows written before the failure stay in the file.
                    if (sw != null) {
                        sw.Close();
                    }
                }
            }

            #endregion

        }

        /// <summary>
        /// Worker params.
        /// </summary>
        public class PopulateParams {
            #region Constructors

            /// <summary>
            /// Leaves every property at its default: page 0, SortOrder Ascending, everything else
            /// null or false.
            /// </summary>
            public PopulateParams() {
                // No-Op
            }

            /// <summary>
            /// Creates a copy of populate params.
            /// </summary>
            /// <param name="other"></param>
            public PopulateParams(PopulateParams other) {
                // Shallow copy: arrays and objects such as Words, ListViewItems, Filter and
                // CheckBoxes are shared with the source, not duplicated. OpenPath, Worksheet and
                // the finished handler are not copied and keep their defaults.
                this.PageIndex = other.PageIndex;
                this.Search = other.Search;
                this.listView = other.listView;
                this.InThread = other.InThread;
                this.Filter = other.Filter;
                this.Path = other.Path;
                this.AdvancedSearch = other.AdvancedSearch;
                this.Selection = other.Selection;
                this.Words = other.Words;
                this.ListViewItems = other.ListViewItems;
                this.SortColumn = other.SortColumn;
                this.SortOrder = other.SortOrder;
                this.CheckBoxes = other.CheckBoxes;
            }

            #endregion

            #region Public properties

            /// <summary>
            /// The page index.
            /// </summary>
            public int PageIndex { get; set; }
            /// <summary>
            /// The search.
            /// </summary>
            public string Search { get; set; }
            /// <summary>
            /// List view.
            /// </summary>
            public Control listView { get; set; }
            /// <summary>
            /// Open Path
            /// </summary>
            public bool OpenPath { get; set; }
            /// <summary>
            /// In thread.
            /// </summary>
            public bool InThread { get; set; }
            /// <summary>
            /// Finished event.
            /// </summary>
            public EventHandler finished;

            public object Filter { get; set; }

            public object AdvancedSearch { get; set; }

            public object Path { get; set; }

            /// <summary>
            /// Nullable so that "no selection" can be told apart from index 0.
            /// </summary>
            public int? Selection { get; set; }

            public string[] Words { get; set; }

            public ListViewItem[] ListViewItems { get; set; }

            public ColumnHeader SortColumn { get; set; }

            /// <summary>
            /// A public field rather than a property; new parameter sets sort ascending unless told
            /// otherwise.
            /// </summary>
            public SortOrder SortOrder = SortOrder.Ascending;

            public ListCheckboxes CheckBoxes { get; set; }

            public Worksheet Worksheet { get; set; }

            #endregion

        }

        /// <summary>
        /// Worker.
        /// </summary>
        public class PopulateWorker {
            /// <summary>
            /// Volatile because RequestStop writes it from one thread while the worker reads it
            /// through ShouldStop on another; without it the reading thread could keep a stale
            /// false.
            /// </summary>
            private volatile bool _shouldStop;

            public PopulateParams PopulateParams { get; set; }

            /// <summary>
            /// Created in the constructor and set by RequestStop together with the stop flag.
            /// </summary>
            public Signal AbortSignal { get; set; }

            public System.Globalization.CultureInfo CurrentCulture { get; set; }

            public System.Globalization.CultureInfo CurrentUICulture { get; set; }

            public bool Refresh { get; set; }

            /// <summary>
            /// Finished event.
            /// </summary>
            public Action Finished { get; set; }

            /// <summary>
            /// Captures the culture of the thread that builds the worker. Start does not apply
            /// these values, so the thread routine has to copy them onto its own thread for
            /// formatting and translated texts to match the UI.
            /// </summary>
            public PopulateWorker(PopulateParams populateParams) {
                this.PopulateParams = populateParams;
                this.AbortSignal = new Signal();
                this.CurrentCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
                this.CurrentUICulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
            }

            /// <summary>
            /// Each call starts a new foreground thread and hands this worker to it as the
            /// parameter, so the routine must cast its argument back to PopulateWorker. A
            /// foreground thread keeps the process alive until the routine returns.
            /// </summary>
            public void Start(ParameterizedThreadStart threadStart) {
                var instance = this;
                var thread = new Thread(threadStart);
                thread.Start(instance);
            }

            /// <summary>
            /// A cooperative stop: the thread is not interrupted, so the routine must check
            /// ShouldStop or the signal and exit by itself. The flag is never reset, so a stopped
            /// worker stays stopped.
            /// </summary>
            public void RequestStop() {
                this._shouldStop = true;
                this.AbortSignal.Set();
            }
            public bool ShouldStop {
                get { return this._shouldStop; }
            }

        }

        /// <summary>
        /// Bundles the data array and the CRUD event arguments into one object.
        /// </summary>
        private class PreviewParams {
            public object[] Data { get; set; }

            /// <summary>
            /// Gets or sets the args.
            /// </summary>
            /// <value>The args.</value>
            public CRUDEventArgs Args { get; set; }
        }

        /// <summary>
        /// Pairs a dialog with the CRUD mode it was built for.
        /// </summary>
        private class CachedDialog {
            /// <summary>
            /// Gets or sets the mode.
            /// </summary>
            /// <value>The mode.</value>
            public CRUDMode Mode { get; set; }

            /// <summary>
            /// Gets or sets the dialog.
            /// </summary>
            /// <value>The dialog.</value>
            public IDialog Dialog { get; set; }
        }

        /// <summary>
        /// Defines a deferred methods list
        /// </summary>
        public class CRUDListDeferred<T, R> : Deferred<T, R>
           where T : class
           where R : class
        {
            /// <summary>
            /// Each callback stays null until its On* method registers it; registering again
            /// replaces the earlier callback.
            /// </summary>
            protected Action<bool, object> saveFunc;

            protected Action<object> updateFunc;

            protected Action<object> uncheckFunc;

            protected Action<Action> onMainThreadFunc;

            public void OnSave(Action<bool, object> saveFunc) {
                this.saveFunc = saveFunc;
            }

            public void OnUpdate(Action<object> updateFunc) {
                this.updateFunc = updateFunc;
            }

            public void OnUncheck(Action<object> uncheckFunc) {
                this.uncheckFunc = uncheckFunc;
            }

            public void OnMainThreadFunc(Action<Action> onMainThreadFunc) {
                this.onMainThreadFunc = onMainThreadFunc;
            }

            /// <summary>
            /// The callback receives the flag first and the data second, the reverse of this
            /// method's parameter order. The exception names the missing callback field, not an
            /// argument of this method.
            /// </summary>
            public void Save(object data, bool updateItem=false) {
                if (this.saveFunc==null) {
                    throw new ArgumentNullException("saveFunc");
                }

                this.saveFunc(updateItem, data);
            }

            public void Update(object data) { 
                if (this.updateFunc == null) {
                    throw new ArgumentNullException("updateFunc");
                }

                this.updateFunc(data);
            }

            /// <summary>
            /// Calls the callback once per argument, in order. With no arguments nothing is called,
            /// but the method still throws if no callback was registered.
            /// </summary>
            public void Uncheck(params object[] data) { 
                if (this.uncheckFunc == null) {
                    throw new ArgumentNullException("uncheckFunc");
                }

                foreach (var item in data) {
                    this.uncheckFunc(item);
                }
            }

            /// <summary>
            /// Passes the action on unchanged; which thread it runs on depends entirely on the
            /// function registered through OnMainThreadFunc.
            /// </summary>
            public void OnMainThread(Action d) {
                if (this.onMainThreadFunc == null) {
                    throw new ArgumentNullException("onMainThreadFunc");
                }

                this.onMainThreadFunc(d);
            }

        }
    }
}
