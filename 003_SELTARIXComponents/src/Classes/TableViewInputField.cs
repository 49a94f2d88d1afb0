/*
 * Defines a list-style input field and its column descriptions. TableViewInputField starts as a
 * vertical ListView kind, 500 by 200, in Details view, with an empty observable column collection.
 * It exposes public delegates for dialogs, in-place editing, list-item filling and CRUD mode
 * changes, for the code that builds the list to call. Its copy constructor copies the base
 * settings, then these.
 */
using System;
using System.Windows.Forms;
using SELTARIX.Components.Args;
using SELTARIX.Components.Collections;
using SELTARIX.Components.Components;
using SELTARIX.Components.Interfaces;

namespace SELTARIX.Components.Classes


{
    public class InputFieldColumn
    {
        public string Text { get; set; }
        public int Width { get; set; }

        public System.Windows.Forms.HorizontalAlignment TextAlign { get; set; }
    }


    public class TableViewInputField : InputField
    {
        public TableViewInputField()
        {
            // Base fields are written directly, so Changed is not raised. Because the kind is
            // ListView, AsDropDown can turn this field into DropDownListView.
            inputType = InputType.ListView;
            orientation = InputOrientation.Vertical;
            width = 500;
            height = 200;
            View = View.Details;
            Columns = new InputFieldColumnCollection();
            CreateOnPlus = true;
            
        }

        /// <summary>
        /// Columns is assigned, not copied, so both fields share one collection. CreateOnPlus is
        /// set to true whatever the source holds.
        /// </summary>
        public TableViewInputField(TableViewInputField other) : base(other)
        {
            Columns = other.Columns;
            Dialog = other.Dialog;
            ViewDialog = other.ViewDialog;
            CreateDialogInPlace = other.CreateDialogInPlace;
            UpdateVarInplace = other.UpdateVarInplace;
            ListItem = other.ListItem;
            BeginMode = other.BeginMode;
            UpdateMode = other.UpdateMode;
            ListviewToText = other.ListviewToText;
            View = other.View;
            InPlace = other.InPlace;
            CreateOnPlus = true;
        }

        public InputFieldColumnCollection Columns { get; set; }


        public IDialog Dialog { get; set; }
        public IViewDialog ViewDialog { get; set; }

        public View View { get; set; }

        public bool InPlace { get; set; }
        public bool CreateOnPlus { get; set; }

        public Action<IDialogInPlace, object[], CreateDialogArgs> CreateDialogInPlace;
        public Func<Types.UpdateDirection, object[], UpdateVarArgs, object[]> UpdateVarInplace;
        public Action<ListViewItem, object, ListItemArgs> ListItem;
        public Action<Types.CRUDMode, object[], BeginModeArgs> BeginMode;
        public Action<Types.CRUDMode, ModeEventArgs, object[]> UpdateMode;
        public Func<CRUDListView, string> ListviewToText;
    }

    /// <summary>
    /// ObservableCollection raises CollectionChanged whenever a column is added, removed or
    /// replaced.
    /// </summary>
    public class InputFieldColumnCollection : System.Collections.ObjectModel.ObservableCollection<InputFieldColumn> {
        public InputFieldColumnCollection()
        {

        }


    }
}
