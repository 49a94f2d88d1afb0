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
    }
}
