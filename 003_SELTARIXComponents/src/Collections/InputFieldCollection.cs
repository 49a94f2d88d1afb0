using System;
using System.Collections.ObjectModel;
using SELTARIX.Components.Classes;
using SELTARIX.Components.Components;

namespace SELTARIX.Components.Collections
{
    /// <summary>
    /// The fields of an input table; each field added gets the collection as its Collection.
    /// </summary>
    public class InputFieldCollection : ObservableCollection<InputField>
    {
        public InputFieldCollection()
        {
        }

        public InputFieldCollection(params InputField[] fields)
        {
            foreach (var field in fields)
                Add(field);
        }

        public InputTable InputTable { get; set; }

        protected override void InsertItem(int index, InputField item)
        {
            item.Collection = this;
            base.InsertItem(index, item);
        }

        /// <summary>
        /// Adds a string field whose control is an existing text box. A hidden field leaves the
        /// text box where it is; it only takes part in reading and writing values.
        /// </summary>
        public InputField AddStringWithTextBox(TextBox textBox, string name, string text = null, string hint = null, string extension = null, string row = null, bool nullable = false, InputGroup group = null, string key = null, bool hidden = false)
        {
            var field = new InputField();
            field.InputType = InputType.AttachedControl;
            field.AttachedControl = textBox;
            field.Name = name;
            field.Key = key;
            field.Text = text;
            field.Hint = hint;
            field.Extension = extension;
            field.Row = row;
            field.Nullable = nullable;
            field.Group = group;
            field.Visible = !hidden;
            Add(field);
            return field;
        }

        /// <summary>
        /// Adds a button field that calls click; its column is given by columnIndex.
        /// </summary>
        public InputField AddButton(string name, string text, string buttonText, EventHandler click, int width = 100, int height = 20, string hint = null, string extension = null, string row = null, int columnIndex = 0, InputGroup group = null, string key = null, System.Windows.Forms.FlatStyle flatStyle = System.Windows.Forms.FlatStyle.Standard, string glyph = null)
        {
            var field = new InputField();
            field.InputType = InputType.Button;
            field.Name = name;
            field.Text = text;
            field.ButtonText = buttonText;
            field.ButtonClicked = (sender, control, input, e) => click?.Invoke(sender, e);
            field.Width = width;
            field.Height = height;
            field.Hint = hint;
            field.Extension = extension;
            field.Row = row;
            field.ColumnIndex = columnIndex;
            field.Group = group;
            field.Key = key;
            field.Glyph = glyph;
            field.ControlCreated = control => (control as System.Windows.Forms.Button).FlatStyle = flatStyle;
            Add(field);
            return field;
        }
    }
}
