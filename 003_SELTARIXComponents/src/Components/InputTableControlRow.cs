/*
 * Represents one row of an input table: labels, spacers, a MultiNullableSelect and arbitrary
 * controls are added as children, and each is tagged with the InputField it belongs to.
 * AlignInputControls lays the children out left to right, stacks hint labels underneath and
 * returns the bounding box. UpdateEnabled works out each tagged control's Enabled state from the
 * nullable selector, the field's non-optional dependencies and the field's own callback.
 * UpdateStates tracks the mouse to recolour the row and show a hand cursor, and a click on the row
 * forwards to the nullable selector or flips a lone checkbox. The later passes find a child's
 * field only through the Tag set by the Add methods.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SELTARIX.Components.Classes;
using SELTARIX.Components.Extensions;
using SELTARIX.Library.Classes;

namespace SELTARIX.Components.Components
{
    [ToolboxItem(false)]
    public class InputTableControlRow : InputTableRow
    {
        public InputTableControlRow() : base()
        {
            InitializeComponent();

            TranslateComponents();
        }
        #region EditFormGenerator SDK support
        public InputTableRow ParentRow { get; set; }

        /// <summary>
        /// Shared by the label Add methods: sets text, tag and parent, adds the label and reports
        /// it to GuiProvider. The colour comes from the field's own LabelColor if it has one.
        /// Failing that, it comes from the row's first input when that input has a LabelColor.
        /// Otherwise the label keeps whatever colour it already had.
        /// </summary>
        protected Label addLabel(InputField input, string s, Label label)
        {
            label.Text = s;
            label.AutoSize = true;
            label.Tag = input;
            label.Parent = this;
            if (input.LabelColor.HasValue)
            {
                label.ForeColor = input.LabelColor.Value;
            }
            else
            {
                if (Inputs.Count > 0)
                {
                    if (Inputs.First().LabelColor.HasValue)
                    {
                        label.ForeColor = Inputs.First().LabelColor.Value;
                    }
                }
            }
            Controls.Add(label);
            GuiProvider.ComponentCreated(this, label);
            return label;
        }
        public void AddFirstTextLabel(InputField input, string s, bool bold = true)
        {
            var l = new InputTableFirstTextLabel();
            if (bold)
            {
                // Builds a bold copy of the label's current font rather than changing it in place,
                // since Font objects are immutable.
                l.Font = new System.Drawing.Font(l.Font, System.Drawing.FontStyle.Bold);
            }
            addLabel(input, s, l);
        }
        public MultiNullableSelect AddNullableSelector()
        {
            MultiNullableSelect nullableSelect = new MultiNullableSelect();
            nullableSelect.Parent = this;
            Controls.Add(nullableSelect);
            return nullableSelect;
        }
        public void AddTextLabel(InputField input, string s)
        {
            addLabel(input, s, new InputTableTextLabel());
        }
        public InputTableHintLabel AddHintLabel(InputField input, string s)
        {
            var l = new InputTableHintLabel(); 
            // Gray is set before addLabel runs, so a LabelColor on the field or on the row's first
            // input still overrides it.
            l.ForeColor = System.Drawing.Color.Gray;
            addLabel(input, s, l);         
            return l;
        }
        public Label AddExtensionLabel(InputField input, string s)
        {
            return addLabel(input, s, new InputTableExtensionLabel());
        }
        /// <summary>
        /// A blank square used as a gap. It is tagged like any input control, so alignment shows or
        /// hides it with the field and advances x by its width.
        /// </summary>
        public void AddSpace(InputField input, int size)
        {
            Label l = new Label();
            l.Text = "";
            l.AutoSize = false;
            l.Width = size;
            l.Height = size;
            l.Tag = input;
            l.Parent = this;
            Controls.Add(l);            
        }        
        /// <summary>
        /// The Tag is what UpdateEnabled, alignment and the click handler use to map this control
        /// back to its field.
        /// </summary>
        public void AddControl(InputField input, Control control)
        {
            control.Parent = this;
            control.Tag = input;
            Controls.Add(control);
        }
        public override System.Drawing.Rectangle AlignInputControls(int width, int labelWidth, int offset, bool filtered, MultiNullableSelect nullableSelect, bool ignoreVisible)
        {
            // multinullableselect
            int multiNullableWidth = nullableSelect != null ? nullableSelect.Width : 0;
            // Content starts after the selector's width, because the selector itself is placed at
            // offset on the left.
            int x = offset + multiNullableWidth;
            int y = offset;
            List<Control> toAlign = new List<Control>();
            List<InputTableHintLabel> hintsToAlign = new List<InputTableHintLabel>();
            foreach (var c in Controls)
            {
                // Only tagged children get their visibility set here; ignoreVisible forces every
                // one of them to be shown.
                if ((c as Control).Tag is InputField)
                {
                    (c as Control).Visible = ignoreVisible || ((c as Control).Tag as InputField).Visible;
                }
                if (c is InputTableFirstTextLabel)
                {
                    (c as Control).Left = x;
                    // Advances by the shared labelWidth, not the label's own width, so inputs in
                    // every row start at the same column.
                    x += labelWidth;
                    toAlign.Add(c as Control);
                }
                else if (c is InputTableSeparator)
                {
                    (c as Control).Left = offset;
                    (c as Control).Width = width - offset*2;
                    // Separators ignore x and span the full width minus offset on both sides.
                    toAlign.Add(c as Control);
                }
                else if (c is InputTableHintLabel)
                {
                    // Hints are not placed in the main line; they are stacked below it after the
                    // row height is known.
                    hintsToAlign.Add(c as InputTableHintLabel);
                }
                else if (c is MultiNullableSelect)
                {
                    (c as Control).Left = offset;                 
                    toAlign.Add(c as Control);
                }
                else
                {
                    (c as Control).Left = x;
                    x += (c as Control).Width;
                    toAlign.Add(c as Control);
                }
            }
            // The tallest aligned child defines the line height used to centre the others.
            int maxHeight = 0;
            toAlign.ForEach(m =>
            {
                maxHeight = Math.Max(maxHeight, m.Height);
            });
            toAlign.ForEach(m =>
            {
                // The first label and the selector are centred only on lines up to 30 pixels tall;
                // on taller lines they stick to the top. For example, with maxHeight 20 and a
                // 13-pixel label, integer division gives Top = y + 10 - 6 = y + 4.
                if ((m is InputTableFirstTextLabel) || (m is MultiNullableSelect))
                {
                    if (maxHeight > 30)
                    {
                        m.Top = y;
                    }
                    else
                    {
                        m.Top = y + maxHeight / 2 - m.Height / 2;
                    }
                }
                else
                {
                    m.Top = y + maxHeight / 2 - m.Height / 2;
                }
            });
            // Moves y below the line plus an offset gap, which is where the hints begin.
            y += maxHeight + offset;
            // hints
            x = labelWidth + multiNullableWidth;
            hintsToAlign.ForEach(m =>
            {
                // Each hint fills the rest of the width minus a 10-pixel margin and is stacked
                // under the previous one.
                m.Width = width - x - 10;
                m.Left = x;
                m.Top = y;
                y += m.Height;
            });
            // The box starts at (0,0), so the union always includes the origin. Every child,
            // hidden or not, is counted and grown by offset to the right and below.
            Rectangle boundingBox = new Rectangle(0, 0, 0, 0);
            foreach (var c in Controls)
            {
                Rectangle r = new Rectangle((c as Control).Left, (c as Control).Top, (c as Control).Width + offset, (c as Control).Height + offset);
                boundingBox = Rectangle.Union(boundingBox, r);
            }
            return boundingBox;
        }
        /// <summary>
        /// Returns the first first-text label among the children, or null; the group row reads its
        /// width to size the shared label column.
        /// </summary>
        public InputTableFirstTextLabel TextLabel 
        { 
            get
            {
                foreach (var c in Controls)
                {
                    if (c is InputTableFirstTextLabel)
                    {
                        return c as InputTableFirstTextLabel;
                    }
                }
                return null;
            }
        }
        public MultiNullableSelect NullableSelector
        { 
            get
            {
                foreach (var c in Controls)
                {
                    if (c is MultiNullableSelect) 
                    {
                        return c as MultiNullableSelect;
                    }
                }
                return null;
            }
        }
        public override void UpdateEnabled(InputTable table)
        {
            // Read once up front, because the property scans Controls on every access.
            MultiNullableSelect nullableSelector = NullableSelector;
            foreach (var c in Controls)
            {
                if ((c as Control).Tag is InputField)
                {
                    bool enabled = true;
                    // When the selector reports true for this field's name, the control is
                    // disabled and the dependency and callback checks are skipped.
                    if ((nullableSelector != null) && nullableSelector[((c as Control).Tag as InputField).Name])
                    {
                        enabled = false;
                    }
                    else
                    {
                        InputField field = (c as Control).Tag as InputField;
                        // Only non-optional dependencies are checked, and a single empty
                        // dependency is enough to disable the control.
                        foreach (InputField dependency in field.DependsOn.Where(m => m.InputType != InputType.Optional))
                        {                        
                            if (table.IsEmpty(table[dependency]))
                            {
                                enabled = false;
                                break;
                            }
                        }
                        // The field's callback is asked only while the control is still enabled,
                        // so it can disable but never re-enable.
                        if ((field.UpdateEnabled != null) && enabled && (!field.UpdateEnabled(field, c as Control)))
                        {
                            enabled = false;
                        }
                    }
                    (c as Control).Enabled = enabled;
                }
            }            
        }
        public override void UpdateStates(InputTable table)
        {
            // Does nothing unless this row's form is the active form, so rows in a background form
            // keep their hover state.
            Form parentForm = this.GetParentForm();
            if (Form.ActiveForm != parentForm)
            {
                return;
            }
            // Bounds are in the parent's coordinates, so they are converted to screen coordinates
            // before being compared with Cursor.Position.
            bool m = (Parent as Control).RectangleToScreen(Bounds).Contains(Cursor.Position);
            // Acts only when the hover state changes, so the colour and cursor are not reset on
            // every call.
            if (this.IsMouseOver != m)
            {
                if (Inputs.Any(t => t.InputType != InputType.Separator))  // don't change mouse over or background color for separator rows
                {
                    this.IsMouseOver = m;

                    if (table.MouseHover)
                    {
                        // Hover uses a fixed light grey. When not hovered, a row with any
                        // non-standard input is Silver, and otherwise it takes the table's
                        // background.
                        this.BackColor = (this.IsMouseOver ? System.Drawing.Color.FromArgb(200, 200, 200) : (Inputs.Any(t => t.Mode != InputMode.Standard) ? System.Drawing.Color.Silver : table.BackColor));
                    }

                    if (NullableSelector != null || (Inputs.Count == 1 && (Inputs[0].InputType == InputType.CheckBox)))
                    {
                        // A hand cursor shows only on rows that the click handler acts on: rows
                        // with a selector, or rows with exactly one checkbox input.
                        Cursor = (IsMouseOver ? this.Cursor = Cursors.Hand : Cursors.Default);
                    }
                }
            }
        }
        #endregion
        /// <summary>
        /// Written by UpdateStates when the cursor enters or leaves the row.
        /// </summary>
        public bool IsMouseOver { get; set; } // EditFormGenerator SDK support - mouse is over this row?
        public bool IsFocused { get; set; } // EditFormGenerator SDK support - some control within this row has focus?

        // EditFormGenerator SDK support - multi nullable select checkbox support
        // EditFormGenerator SDK support - single checkbox support
        private void InputTableControlRow_Click(object sender, EventArgs e)
        {
            // The click location is read from MouseEventArgs, so this handler expects
            // mouse-generated clicks.
            Control nested = GetChildAtPoint(((e as MouseEventArgs).Location));
            // A click on a tagged child in a row with a selector clicks the selector; if that
            // child is a checkbox field, its state is flipped as well.
            if ((nested != null) && (NullableSelector != null) && (nested.Tag is InputField))
            {
                NullableSelector.PerformClick();
                if ((nested is CheckBox) && ((nested as CheckBox).Tag as InputField).InputType == InputType.CheckBox)
                {
                    (nested as CheckBox).Checked = !(nested as CheckBox).Checked;                    
                }
            }
            else if (NullableSelector != null)
            {
                // A click on empty space in a selector row only clicks the selector.
                NullableSelector.PerformClick();
            }
            else if (Inputs.Count == 1 && (Inputs[0].InputType == InputType.CheckBox))
            {
                // In a single-checkbox row without a selector, the first checkbox-field child is
                // flipped.
                foreach (var c in Controls) {
                    if ((c is CheckBox) && ((c as CheckBox).Tag as InputField).InputType == InputType.CheckBox)
                    {
                        (c as CheckBox).Checked = !(c as CheckBox).Checked;                        
                        break;
                    }
                }
            }
        }

        #region Generated
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // InputTableControlRow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.Name = "InputTableControlRow";
            this.Click += new System.EventHandler(this.InputTableControlRow_Click);
            this.ResumeLayout(false);
        }
        public void TranslateComponents()
        {
        }

        #endregion
    }
}
