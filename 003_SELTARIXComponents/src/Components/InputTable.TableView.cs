using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SELTARIX.Components.Args;
using SELTARIX.Components.Classes;
using static SELTARIX.Components.Classes.Types;

namespace SELTARIX.Components.Components
{
    /// <summary>
    /// The part of InputTable that works with CRUDListView: sub-tables (TableViewInputField) as
    /// inputs, and the in-place dialog whose inputs lie over the columns of a list row.
    /// </summary>
    public partial class InputTable
    {
        /// <summary>
        /// The records of each sub-table, as the form edits them.
        /// </summary>
        private Dictionary<CRUDListView, List<object>> tableRows = new Dictionary<CRUDListView, List<object>>();

        /// <summary>
        /// The column indexes the fields use (InputField.ColumnIndex), in order.
        /// </summary>
        public List<int> Columns
        {
            get { return Inputs.Select(m => m.ColumnIndex).Distinct().OrderBy(m => m).ToList(); }
        }

        /// <summary>
        /// Bounds for the inputs of an in-place dialog, one per column of the list row it covers.
        /// </summary>
        public List<Rectangle> RowBounds { get; } = new List<Rectangle>();

        /// <summary>
        /// Realizes the inputs; with RowBounds the i-th visible input is laid over the i-th
        /// bound, without rows and labels.
        /// </summary>
        public void ResumeInputs()
        {
            Realize();
            if (RowBounds.Count == 0)
                return;
            var fields = Inputs.Where(m => m.Control != null && m.Visible).Take(RowBounds.Count).ToList();
            for (var i = 0; i < fields.Count; i++)
            {
                Controls.Add(fields[i].Control);
                fields[i].Control.Bounds = RowBounds[i];
            }
            foreach (var row in rows)
            {
                Controls.Remove(row);
                row.Dispose();
            }
            rows.Clear();
            BoundingBox = RowBounds.Take(Math.Max(1, fields.Count)).Aggregate(Rectangle.Union);
        }

        /// <summary>
        /// A ListView or Table field is a CRUDListView on a copy of the field's records: its
        /// Create, Update and Delete change that copy, which Write hands back.
        /// </summary>
        partial void createTableControl(InputField field, ref Control control)
        {
            var table = field as TableViewInputField;
            if (table == null || (field.InputType != InputType.ListView && field.InputType != InputType.Table))
                return;

            var list = new CRUDListView();
            list.Name = field.ControlName ?? field.Name;
            list.Size = new Size(field.Width, field.Height);
            list.Wrapped().View = table.View;
            foreach (var column in table.Columns)
                list.Columns.Add(column.Text, column.Width, column.TextAlign);
            list.Dialog = table.Dialog;
            list.ViewDialog = table.ViewDialog;
            list.Inplace = table.InPlace;
            tableRows[list] = new List<object>();

            list.PopulateList += (s, args) => args.Items = tableRows[list].ToList();
            list.CreateData += (s, data, args) =>
            {
                tableRows[list].Add(data);
                args.Success = true;
            };
            list.UpdateData += (s, data, args) => args.Success = true;
            list.DeleteData += (s, data, args) =>
            {
                foreach (var d in data)
                    tableRows[list].Remove(d);
                args.Success = true;
            };
            if (table.ListItem != null)
                list.ListItem += (s, item, data, args) => table.ListItem(item, data, args);
            if (table.BeginMode != null)
                list.BeginMode += (s, mode, data, args) => table.BeginMode(mode, data, args);
            if (table.UpdateMode != null)
                list.UpdateMode += (s, mode, args, data) => table.UpdateMode(mode, args, data);
            if (table.CreateDialogInPlace != null)
                list.CreateDialogInPlace += (s, dialog, data, args) => table.CreateDialogInPlace(dialog, data, args);
            if (table.UpdateVarInplace != null)
                list.UpdateVarInplace += (object s, UpdateDirection direction, ref object[] data, UpdateVarArgs args) => data = table.UpdateVarInplace(direction, data, args);
            if (table.CreateOnPlus)
                list.Wrapped().KeyPress += (s, e) =>
                {
                    if (e.KeyChar == '+' && list.ModeIsEnabled(CRUDMode.Create))
                    {
                        e.Handled = true;
                        list.Create(null, null);
                    }
                };
            list.Disposed += (s, e) => tableRows.Remove(list);
            control = list;
        }

        /// <summary>
        /// A sub-table lists a copy of the records (an enumerable, or null for none).
        /// </summary>
        partial void setTableValue(Control control, object value, ref bool done)
        {
            var list = control as CRUDListView;
            if (list == null)
                return;
            tableRows[list] = value is IEnumerable ? ((IEnumerable)value).Cast<object>().ToList() : new List<object>();
            list.Populate(0, null, false);
            done = true;
        }

        /// <summary>
        /// A sub-table's records as the field's bound type: an array, a List of the element
        /// type, or the list itself when it fits.
        /// </summary>
        partial void getTableValue(Control control, ref object value)
        {
            var list = control as CRUDListView;
            if (list == null)
                return;
            var rows = tableRows[list];
            var field = list.Tag as InputField;
            var type = field == null ? null : field.BoundType;
            if (type == null || type.IsInstanceOfType(rows))
            {
                value = rows;
                return;
            }
            var elementType = type.IsArray ? type.GetElementType() : type.GetGenericArguments().FirstOrDefault() ?? typeof(object);
            var typed = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(elementType));
            rows.ForEach(m => typed.Add(m));
            if (!type.IsArray)
            {
                value = typed;
                return;
            }
            var array = Array.CreateInstance(elementType, typed.Count);
            typed.CopyTo(array, 0);
            value = array;
        }
    }
}
