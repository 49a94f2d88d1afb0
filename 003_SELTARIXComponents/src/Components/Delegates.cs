/*
 * Declares the callback signatures through which list, dialog and CRUD components hand work to
 * their hosts. Most take the sender, the affected data (usually an object array) and an args
 * object the handler reads or fills. A few return a value instead: breadcrumbs, a copy, a control,
 * a bool or converted data. Types.CRUDMode, DataDirection and UpdateDirection tell a handler which
 * operation it is asked to perform.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SELTARIX.Components.Args;
using SELTARIX.Components.Classes;
using SELTARIX.Components.Components;
using SELTARIX.Components.Interfaces;
using SELTARIX.Library;
using SELTARIX.Library.Markup;

namespace SELTARIX.Components.Components
{
    public delegate void WidgetDialogHandler(object sender, WidgetControl widgetControl, EventArgs e);
}

namespace SELTARIX.Components.Delegates
{
    public delegate void ActivatedHandler(object sender, object[] data, CRUDEventArgs args);

    public delegate void BeginModeHandler(object sender, Types.CRUDMode mode, object[] data, BeginModeArgs args);

    public delegate List<Breadcrumb> BreadcrumbPopulateHandler(object sender, object path);

    /// <summary>
    /// Reports its answer through the out parameter, which the handler must assign before
    /// returning.
    /// </summary>
    public delegate void CanHandleHandler(object sender, Types.CRUDMode mode, object[] data, out bool canHandle);

    public delegate void ChangedHandler(object sender, EventArgs args);

    /// <summary>
    /// Returns the copied object directly rather than through the args.
    /// </summary>
    public delegate object CopyHandler(object sender, object data, CRUDEventArgs args);

    public delegate void CreateDialogHandler(object sender, object[] data, Types.CRUDMode mode, CreateDialogArgs args);

    public delegate void CreateDialogInPlaceHandler(object sender, IDialogInPlace dialog, object[] data,
        CreateDialogArgs args);

    public delegate void CreateHandler(object sender, object data, CRUDEventArgs args);

    public delegate void CreateInputControlHandler(object sender, Control control, CreateInputControlArgs args);

    public delegate void DataCheckedHandler(object sender, object data, bool isChecked, CRUDEventArgs args);

    public delegate void DataHandler(object sender, object data, CRUDEventArgs args);

    public delegate void DeleteHandler(object sender, object[] data, CRUDEventArgs args);

    public delegate void DrawItemHandler(object sender, ListViewItem item, object data, DrawListViewItemEventArgs e);

    public delegate void EndModeHandler(object sender, Types.CRUDMode mode, object[] data, EndModeArgs args);

    public delegate bool FinishedHandler(object sender, EventArgs args);

    /// <summary>
    /// One signature serves both directions: direction says whether data comes from a list item or
    /// goes to one, and the returned object is the converted result.
    /// </summary>
    public delegate object GetDataHandler(object sender, Types.DataDirection direction, object data, GetDataArgs args);

    public delegate void ListExportHandler(object sender, object data, ListExportEventArgs args);

    public delegate void ListItemHandler(object sender, ListViewItem item, object data, ListItemArgs e);

    /// <summary>
    /// Unlike most handlers here, data comes after the args parameter.
    /// </summary>
    public delegate void ModeHandler(object sender, Types.CRUDMode mode, ModeEventArgs args,
        object[] data);

    public delegate void ModifiedHandler(object sender, ModifiedArgs args);

    public delegate Control NeedControlHandler(object sender, EventArgs args);

    public delegate void PopulateContextMenuHandler(object sender, ContextMenuStrip contextMenuStrip, object[] data);

    /// <summary>
    /// Receives one PopulateListEventArgs that carries the request in and, through Items or
    /// ListViewItems, the results back out.
    /// </summary>
    public delegate void PopulateListHandler(object sender, PopulateListEventArgs args);

    public delegate void PopulateSearchPanelHandler(object sender, InputTable inputTable,
        CRUDEventArgs args);

    public delegate void PopulateToolStripDataHandler(object sender, ToolStrip toolStrip, object[] data,
        CRUDEventArgs e);

    public delegate void PopulateToolStripHandler(object sender, ToolStrip toolStrip);

    public delegate void PreviewHandler(object sender, object[] data, CRUDEventArgs args,
        IMarkupViewerControl preview);

    public delegate void SaveSearchPanelHandler(object sender, InputTable inputTable, object search);
    public delegate void SelectionChangedHandler(object sender);

    public delegate void UndoHandler(object sender, object[] data, CRUDEventArgs args);

    /// <summary>
    /// Receives the ListView header collection itself, so the handler can add, remove or reorder
    /// columns in place.
    /// </summary>
    public delegate void UpdateColumnsHandler(object sender, object[] data, System.Windows.Forms.ListView.ColumnHeaderCollection columns,
        EventArgs args);

    public delegate void UpdateFilterHandler(object sender, object filter, object component);

    public delegate void UpdateHandler(object sender, object[] data, CRUDEventArgs args);

    /// <summary>
    /// data is passed by ref, so the handler may replace the whole array, not just its elements,
    /// and the caller sees the new array. args collects errors and cancellation.
    /// </summary>
    public delegate void UpdateVarHandler(object sender, Types.UpdateDirection direction, ref object[] data,
        UpdateVarArgs args);

    public delegate void ViewHandler(object sender, object[] data, CRUDEventArgs args);
}
