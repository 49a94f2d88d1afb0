using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SELTARIX.Components.Args;
using SELTARIX.Components.Classes;

namespace SELTARIX.Components.Components
{
    [ToolboxItem(false)]
    public class InputTableRow : UserControl
    {
        protected bool error = false;
        private IContainer components = null;
        protected bool visibleInt = true;

        /// <summary>
        /// This component is the most important component in this version of the SELTARIX library. It merely contains a dynamic set of Label and Controls and supports most features in the DynamicTable and InputTable
        /// </summary>
        public InputTableRow()
        {
            InitializeComponent();
            // Runs after InitializeComponent so the localized name replaces the
            // "InputTableRowPanel" set there. That same value is the fallback text.
            TranslateComponents();

            this.Inputs = new List<InputField>();
        }

        /// <summary>
        /// Iterates up in the control hierarchy to find the first parent that is of the type InputTable in relation to the inputted control. 
        /// </summary>
        /// <param name="control"></param>
        /// <returns></returns>
        public InputTable GetParentInputTable(Control control)
        {
            // The passed control must not be null. It is never tested itself; only its ancestors
            // are.
            while (control.Parent != null)
            {
                if (control.Parent is InputTable) return (control.Parent as InputTable);
                control = control.Parent;
            }

            // Reached only when no ancestor is an InputTable. Parent is null here, so this always
            // returns null.
            return control.Parent as InputTable;
        }

        /// <summary>
        /// The controls used for the all the inputs in a single row of the InputTable
        /// </summary>
        public List<InputField> Inputs { get; set; }

        /// <summary>
        /// This is used to set the index of the row within the groups of rows in the InputTable
        /// </summary>
        public int ColumnIndex { get; set; }

        /// <summary>
        /// A property to ensure that rows can be hidden based on preferences and conditionals
        /// </summary>
        public bool VisibleInt
        {
            get { return visibleInt; }
            // Keeps the requested visibility apart from Visible, which reads false whenever a
            // parent is hidden, even after being set to true.
            set { visibleInt = value; this.Visible = value; }
        }

        /// <summary>
        /// A state tells if there is an error in one of the fields that has been validated
        /// </summary>
        public bool Error
        {
            get { return error; }
            set { error = value; }
        }

        /// <summary>
        /// A Rectangle to hold the measured bounds for the row once run trough AlignInputControls. Useful when checking the bounds for MouseOver actions etc.
        /// </summary>
        public Rectangle EffectiveBounds { get; set; }

        /// <summary>
        /// Lays out the row for the given width and shared label column and returns the area its
        /// controls cover. The control and group rows override it.
        /// </summary>
        public virtual Rectangle AlignInputControls(int width, int labelWidth, int offset, bool filtered, MultiNullableSelect nullableSelect, bool ignoreVisible)
        {
            return Rectangle.Empty;
        }

        /// <summary>
        /// Updates the enabled state of the inputs and labels based on the current state in the IBaseObject. This mothod is virtual to optimise performance by only updating singular rows when changes occur.
        /// </summary>
        public virtual void UpdateEnabled(InputTable table)
        {
        }

        /// <summary>
        /// Updates the visible and errors states of rows and their inputfields and labels based on the state they are in within the InputTable.
        /// </summary>
        public virtual void UpdateStates(InputTable table)
        {
        }

        /// <summary>
        /// Evaluates if any controls within the row iterating is among the errors
        /// </summary>
        /// <param name="errors"></param>
        /// <returns></returns>
        public bool HasControl(List<UpdateVarError> errors)
        {
            foreach (var control in this.Controls)
            {
                // Only direct children of the row are tested, by reference, so nested controls are
                // never matched. An empty error list yields false.
                if (errors.Any(m => m.Control == control)) return true;
            }

            return false;
        }

        protected override void Dispose(bool disposing)
        {
            // InitializeComponent never creates components, so it stays null unless assigned
            // elsewhere.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Name = "InputTableRowPanel";
            this.Size = new Size(321, 74);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Translates the component
        /// </summary>
        public void TranslateComponents()
        {
            this.Name = SELTARIX.Locale.Texts.@_("SELTARIX.Components.Components.InputTableRow.Name", "InputTableRowPanel");
        }
    }
}
