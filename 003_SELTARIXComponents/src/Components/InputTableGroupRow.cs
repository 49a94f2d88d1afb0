/*
 * Represents a collapsible section of the input table: a header panel with caption, arrow,
 * optional image and link, with InputTableRow children stacked below it. AlignInputControls
 * decides which child rows are visible under the current filter and derives a shared label column
 * from the widest first-text label. It then lays out each visible row, stacks the rows under the
 * header, and returns either the full bounding box or just the header's height when collapsed.
 * UpdateEnabled and UpdateStates pass through to the child rows. Header clicks go first to
 * ToggleRequested handlers and toggle the section themselves only when no handler is attached.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SELTARIX.Components.Classes;
using SELTARIX.Components.Extensions;
using SELTARIX.Library;
using SELTARIX.Library.Classes;

namespace SELTARIX.Components.Components
{
    [ToolboxItem(false)]
    public class InputTableGroupRow : InputTableRow
    {
        public InputTableGroupRow() : base()
        {            
            InitializeComponent();

            TranslateComponents();

            // Set after InitializeComponent because the setter writes pictureBox1.Image; sections
            // start collapsed.
            Collapsed = true;

            // The link stays hidden until LinkText is given a non-empty value.
            lblLink.Visible = false;
        }
        #region Members
        public InputGroup Group { get; set; }
        /// <summary>
        /// Rebuilt from Controls on every read, which leaves out the header panel; callers get a
        /// new list each time.
        /// </summary>
        public List<InputTableRow> Rows
        {
            get
            {
                List<InputTableRow> res = new List<InputTableRow>();
                foreach (var c in Controls)
                {
                    if (c is InputTableRow)
                    {
                        res.Add(c as InputTableRow);
                    }
                }
                return res;
            }
        }
        public string Caption 
        { 
            get
            {
                return label1.Text;
            }
            set
            {
                label1.Text = value;
            }
        }
        public string Description { get; set; }
        #endregion
        // EditFormGenerator SDK support - layout does the alignment for a single section
        public override System.Drawing.Rectangle AlignInputControls(int width, int labelWidth, int offset, bool filtered, MultiNullableSelect nullableSelect, bool ignoreVisible) 
        {
            List<InputTableRow> rows = Rows;
            if (rows.Count == 0)
            {
                // An empty group returns an empty rectangle whatever its collapsed state.
                return Rectangle.Empty;
            }
            List<InputTableRow> controlRows = rows.Where(m => m is InputTableControlRow).ToList(); 
            controlRows.ForEach(m =>
                {
                    // A row is visible when at least one input is visible and, if filtering is on,
                    // that input also matched.
                    m.VisibleInt = m.Inputs.Any(mm => ((!filtered) && mm.Visible) || (mm.Visible && mm.Matched));
                });
            // Label widths are taken from every control row, including ones just hidden. For
            // example, labels of 80 and 120 give every row an input column at 120.
            int maxLabelWidth = 0;
            controlRows.ForEach(m =>
            {
                if ((m as InputTableControlRow).TextLabel != null)
                {
                    maxLabelWidth = Math.Max(maxLabelWidth, (m as InputTableControlRow).TextLabel.Width);
                }                
            });
            // The first row that has a selector provides it, and its width shifts the content of
            // every row in the group.
            var nullableSelectorRow = (rows.FirstOrDefault(m => (m is InputTableControlRow && (m as InputTableControlRow).NullableSelector != null)) as InputTableControlRow);
            MultiNullableSelect myNullableSelector = (nullableSelectorRow != null ? nullableSelectorRow.NullableSelector : null);
            // Only visible rows are laid out again. A hidden row keeps its last height and is left
            // out of the stacking below.
            List<InputTableRow> visibleRows = rows.Where(m => m.VisibleInt).ToList();
            visibleRows.ForEach(m =>
                {
                    // Each row is laid out against the group's client width, then resized to the
                    // returned height; the box is kept in EffectiveBounds for the union below.
                    var size = m.AlignInputControls(this.ClientSize.Width, maxLabelWidth, offset, filtered, myNullableSelector, ignoreVisible);
                    m.ClientSize = new Size(this.ClientSize.Width, size.Height);
                    m.EffectiveBounds = size;
                });
            // Stacking starts just under the header plus the top padding.
            int y = pnlHeader.Top + pnlHeader.Height + Padding.Top;
            int x = 0;
            visibleRows.ForEach(m => {
                m.Left = x;
                m.Top = y;
                y += m.Height;
            });
            // Falls back to the first row when none is visible; the earlier check guarantees there
            // is at least one.
            InputTableRow firstRow = visibleRows.FirstOrDefault() ?? rows.First();
            Rectangle boundingBox = new Rectangle(0, 0, firstRow.EffectiveBounds.Width + offset, firstRow.Height + offset);
            visibleRows.ForEach(m =>
            {
                boundingBox = Rectangle.Union(boundingBox, new Rectangle(m.Bounds.X, m.Bounds.Y, m.EffectiveBounds.Width + offset, m.Height + offset));
            });           
            // A collapsed group reports only header height plus padding, unless filtering is on
            // and the group itself matched, in which case it reports its full size.
            if (Collapsed)
            {
                if ((!filtered) || (!Group.Matched))
                {
                    return new Rectangle(0, 0, boundingBox.Width, pnlHeader.Height + Padding.Bottom + Padding.Top);
                }
            }
            return boundingBox;
        }
        /// <summary>
        /// Searches direct children only and returns the first control row whose Name matches, or
        /// null.
        /// </summary>
        public InputTableControlRow FindControlRow(string name)  // EditFormGenerator SDK support - named row search used by control generator
        {
            foreach (var c in Controls)
            {
                if (c is InputTableControlRow)
                {
                    if ((c as InputTableControlRow).Name == name)
                    {
                        return c as InputTableControlRow;
                    }
                }
            }
            return null;
        }
        // EditFormGenerator SDK support - applies proper enabled state of the whole section
        public override void UpdateEnabled(InputTable table)
        {
            foreach (var c in Controls)
            {
                if (c is InputTableControlRow)
                {
                    (c as InputTableControlRow).UpdateEnabled(table);
                }
            }
        }
        // EditFormGenerator SDK support - updates the mouse over state of the visible rows
        public override void UpdateStates(InputTable table)
        {
            // Only rows with Visible set are updated, so hidden rows keep their last hover state.
            foreach (InputTableRow r in Rows.Where(m => m.Visible))
            {
                r.UpdateStates(table);
            }
        }
        public bool Collapsed
        {
            get
            {
                return collapsed;
            }
            set
            {
                collapsed = value;
                // The down arrow marks the collapsed state and the up arrow marks the expanded
                // state.
                pictureBox1.Image = (value ? Properties.Resources.arrows_down : Properties.Resources.arrows_up);
            }
        }
        protected bool collapsed;
        /// <summary>
        /// Re-entrancy guard for OnToggleRequested.
        /// </summary>
        protected bool inToggleRequested;
        public void Toggle()
        {
            Collapsed = !Collapsed;
            if (CollapsedChanged != null)
            {
                CollapsedChanged(this, new EventArgs());
            }
        }
        public event EventHandler CollapsedChanged;        
        /// <summary>
        /// Returns true while a request is already running, so a nested header click does not
        /// toggle. Otherwise it returns true only when handlers are attached, which tells the
        /// caller to skip the default toggle.
        /// </summary>
        public bool OnToggleRequested()
        {
            if (inToggleRequested)
            {
                return true;
            }
            inToggleRequested = true;
            if (ToggleRequested != null)
            {
                ToggleRequested(this, new EventArgs());
            }
            inToggleRequested = false;
            return (ToggleRequested != null);
        }
        public event EventHandler ToggleRequested; // EditFormGenerator SDK support - Allows applications to override the custom of collapsing / exapnding clicked section
        /// <summary>
        /// Wired to the header panel, the arrow picture and the caption label.
        /// </summary>
        private void pnlHeader_Click(object sender, EventArgs e)
        {
            if (!OnToggleRequested())
            {
                Toggle();
            }
        }
        protected Image image;
        public Image Image // EditFormGenerator SDK support - Custom images can be used instead of the default arrows
        {
            get
            {
                return image;
            }
            set
            {
                // A null value is ignored, so this setter cannot clear an image once one is set.
                if (value == null)
                {
                    return;
                }
                image = value;
                if (pictureBox2 != null) {
                    pictureBox2.Image = value;
                }
            }
        }
        public string LinkText
        { 
            get 
            {
                return lblLink.Text;
            }
            set 
            {
                lblLink.Text = value;
                // An empty or null text hides the link.
                lblLink.Visible = !string.IsNullOrEmpty(value);
            }
        }
        public event EventHandler LinkClicked;
        private void lblLink_Click(object sender, EventArgs e)
        {
            if (LinkClicked != null)
            {
                // Forwards the link label as sender, not the group row.
                LinkClicked(sender, e);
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
            this.pnlHeader = new System.Windows.Forms.Panel();
            this.lblLink = new System.Windows.Forms.Label();
            this.pictureBox3 = new System.Windows.Forms.PictureBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.label1 = new System.Windows.Forms.Label();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.pnlHeader.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            this.SuspendLayout();
            // 
            // pnlHeader
            // 
            this.pnlHeader.BackColor = System.Drawing.Color.Gray;
            this.pnlHeader.Controls.Add(this.lblLink);
            this.pnlHeader.Controls.Add(this.pictureBox3);
            this.pnlHeader.Controls.Add(this.pictureBox1);
            this.pnlHeader.Controls.Add(this.label1);
            this.pnlHeader.Controls.Add(this.pictureBox2);
            this.pnlHeader.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pnlHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlHeader.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.pnlHeader.Location = new System.Drawing.Point(0, 0);
            this.pnlHeader.Name = "pnlHeader";
            this.pnlHeader.Size = new System.Drawing.Size(569, 25);
            this.pnlHeader.TabIndex = 0;
            this.pnlHeader.Click += new System.EventHandler(this.pnlHeader_Click);
            // 
            // lblLink
            // 
            this.lblLink.AutoSize = true;
            this.lblLink.Dock = System.Windows.Forms.DockStyle.Right;
            this.lblLink.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblLink.ForeColor = System.Drawing.Color.White;
            this.lblLink.Location = new System.Drawing.Point(491, 0);
            this.lblLink.MinimumSize = new System.Drawing.Size(0, 20);
            this.lblLink.Name = "lblLink";
            this.lblLink.Size = new System.Drawing.Size(37, 20);
            this.lblLink.TabIndex = 7;
            this.lblLink.Text = "lblLink";
            this.lblLink.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lblLink.Click += new System.EventHandler(this.lblLink_Click);
            // 
            // pictureBox3
            // 
            this.pictureBox3.Dock = System.Windows.Forms.DockStyle.Right;
            this.pictureBox3.Location = new System.Drawing.Point(528, 0);
            this.pictureBox3.Name = "pictureBox3";
            this.pictureBox3.Size = new System.Drawing.Size(18, 25);
            this.pictureBox3.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictureBox3.TabIndex = 3;
            this.pictureBox3.TabStop = false;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Dock = System.Windows.Forms.DockStyle.Right;
            this.pictureBox1.Location = new System.Drawing.Point(546, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(23, 25);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictureBox1.TabIndex = 1;
            this.pictureBox1.TabStop = false;
            this.pictureBox1.Click += new System.EventHandler(this.pnlHeader_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Dock = System.Windows.Forms.DockStyle.Left;
            this.label1.ForeColor = System.Drawing.Color.White;
            this.label1.Location = new System.Drawing.Point(18, 0);
            this.label1.MinimumSize = new System.Drawing.Size(0, 22);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(41, 22);
            this.label1.TabIndex = 0;
            this.label1.Text = "label1";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.label1.Click += new System.EventHandler(this.pnlHeader_Click);
            // 
            // pictureBox2
            // 
            this.pictureBox2.Dock = System.Windows.Forms.DockStyle.Left;
            this.pictureBox2.Location = new System.Drawing.Point(0, 0);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(18, 25);
            this.pictureBox2.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox2.TabIndex = 2;
            this.pictureBox2.TabStop = false;
            // 
            // InputTableGroupRow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.pnlHeader);
            this.Name = "InputTableGroupRow";
            this.Size = new System.Drawing.Size(569, 235);
            this.pnlHeader.ResumeLayout(false);
            this.pnlHeader.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            this.ResumeLayout(false);

        }
        public void TranslateComponents()
        {
        }
        private System.Windows.Forms.Panel pnlHeader;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.PictureBox pictureBox2;
        private System.Windows.Forms.PictureBox pictureBox3;
        private System.Windows.Forms.Label lblLink;

        #endregion
    }
}
