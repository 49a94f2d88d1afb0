using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SELTARIX.Components.Components
{
    /// <summary>
    /// One drawn row of a CRUDTable. It paints the sub items of its ListViewItem by the widths of
    /// the table's columns, a check box in the "checkbox" column and hosts the row's toolbar in the
    /// "actions" column. With Header set it paints the column captions instead. A click selects
    /// through the table (PerformClick); UpdateStates, called on the table's timer, follows the
    /// mouse and colours the row.
    /// </summary>
    [ToolboxItem(false)]
    public class CRUDTableRow : UserControl
    {
        private List<ColumnHeader> columns = new List<ColumnHeader>();
        private int rowPadding;
        private int columnSpacing;
        private ToolStrip toolStrip;
        private bool selected;
        private bool isChecked;

        public CRUDTableRow()
        {
            DoubleBuffered = true;
            NormalColor = SystemColors.Window;
            SelectedColor = SystemColors.Highlight;
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public ListViewItem Item { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public CRUDTable Table { get; set; }

        /// <summary>
        /// The placeholder row of an empty list: it shows the item's text and cannot be selected.
        /// </summary>
        public bool Empty { get; set; }

        public bool Header { get; set; }
        public bool IsFocused { get; set; }
        public bool IsMouseOver { get; set; }
        public Color NormalColor { get; set; }
        public Color SelectedColor { get; set; }

        public bool Selected
        {
            get { return selected; }
            set
            {
                selected = value;
                updateColors();
            }
        }

        /// <summary>
        /// Kept in step with the item's Checked.
        /// </summary>
        public bool Checked
        {
            get { return isChecked; }
            set
            {
                isChecked = value;
                if (Item != null)
                    Item.Checked = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Empties the row for reuse.
        /// </summary>
        public void Clear()
        {
            Item = null;
            Tag = null;
            selected = false;
            isChecked = false;
            Empty = false;
            IsMouseOver = false;
            setToolStrip(null);
            ContextMenuStrip = null;
            updateColors();
        }

        /// <summary>
        /// Renders a record's row: its item, the table's columns and the row's toolbar and context
        /// menu.
        /// </summary>
        public void Update(ListViewItem item, List<ColumnHeader> columns, int rowPadding, int rowHeight, int columnSpacing, Font font, Color foreColor, ToolStrip toolStrip, ContextMenuStrip contextMenu)
        {
            Item = item;
            isChecked = item != null && item.Checked;
            setToolStrip(toolStrip);
            if (ContextMenuStrip != null && ContextMenuStrip != contextMenu)
                ContextMenuStrip.Dispose();
            ContextMenuStrip = contextMenu;
            Update(columns, rowPadding, rowHeight, columnSpacing, font, foreColor);
        }

        /// <summary>
        /// Renders the header row, or the columns of a record's row.
        /// </summary>
        public void Update(List<ColumnHeader> columns, int rowPadding, int rowHeight, int columnSpacing, Font font, Color foreColor)
        {
            this.columns = columns;
            this.rowPadding = rowPadding;
            this.columnSpacing = columnSpacing;
            Font = Header ? new Font(font, FontStyle.Bold) : font;
            ForeColor = foreColor;
            Height = rowHeight;
            layoutToolStrip();
            updateColors();
            Invalidate();
        }

        /// <summary>
        /// Follows the mouse; with click, selects the row under the mouse and deselects the others
        /// (Ctrl toggles the row under the mouse and keeps the others).
        /// </summary>
        public void UpdateStates(CRUDTable table, bool click = false)
        {
            if (Header || !IsHandleCreated)
                return;

            IsMouseOver = Visible && ClientRectangle.Contains(PointToClient(Cursor.Position));
            IsFocused = ContainsFocus;

            if (click && !Empty && Tag != null)
            {
                bool ctrl = Control.ModifierKeys.HasFlag(Keys.Control);
                bool select = IsMouseOver ? (!ctrl || !selected) : (ctrl && selected);

                if (select != selected)
                {
                    Selected = select;
                    table.UpdateButtons();
                }
            }

            updateColors();
        }

        private void setToolStrip(ToolStrip strip)
        {
            if (toolStrip != null)
            {
                Controls.Remove(toolStrip);
                toolStrip.Dispose();
            }

            toolStrip = strip;

            if (strip != null)
            {
                strip.Dock = DockStyle.None;
                strip.GripStyle = ToolStripGripStyle.Hidden;
                strip.CanOverflow = false;
                strip.BackColor = Color.Transparent;
                strip.Visible = strip.Items.Count > 0;
                Controls.Add(strip);
            }
        }

        /// <summary>
        /// Puts the toolbar at the right of the "actions" column.
        /// </summary>
        private void layoutToolStrip()
        {
            if (toolStrip == null)
                return;

            int x = 0;
            foreach (var c in columns)
            {
                if (c.Name == "actions")
                {
                    toolStrip.Left = Math.Max(x, x + c.Width - toolStrip.Width - columnSpacing);
                    break;
                }

                x += c.Width;
            }

            toolStrip.Top = Math.Max(0, (Height - toolStrip.Height) / 2);
        }

        private void updateColors()
        {
            Color c = selected ? SelectedColor : NormalColor;

            if (IsMouseOver && !selected && !Header && !Empty)
                c = Color.FromArgb(c.A, Math.Max(0, c.R - 12), Math.Max(0, c.G - 12), Math.Max(0, c.B - 12));

            if (BackColor != c)
                BackColor = c;
        }

        /// <summary>
        /// A right-click on a row that is not selected selects only that row, so the context menu
        /// acts on it.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            if (e.Button == MouseButtons.Right && !selected && !Header && !Empty && Tag != null && Table != null)
                Table.Select(new[] { Tag });
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);

            if (e.Button != MouseButtons.Left || Header || Empty || Tag == null)
                return;

            int x = 0;
            foreach (var c in columns)
            {
                if (c.Name == "checkbox" && e.X >= x && e.X < x + c.Width)
                {
                    Checked = !Checked;
                    return;
                }

                x += c.Width;
            }

            if (Table != null)
                Table.PerformClick(true);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            var flags = TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix;
            Color textColor = selected ? SystemColors.HighlightText : (Item != null && !Empty && !Header ? Item.ForeColor : ForeColor);

            if (Empty)
            {
                if (Item != null)
                    TextRenderer.DrawText(e.Graphics, Item.Text, Font, new Rectangle(columnSpacing, 0, Width - columnSpacing, Height), SystemColors.GrayText, flags);
                return;
            }

            int x = 0;
            int subItem = 0;
            foreach (var c in columns)
            {
                if (c.Name == "checkbox")
                {
                    if (!Header)
                        ControlPaint.DrawCheckBox(e.Graphics, x + (c.Width - 13) / 2, (Height - 13) / 2, 13, 13, isChecked ? ButtonState.Checked : ButtonState.Normal);
                }
                else if (c.Name != "actions")
                {
                    var cell = new Rectangle(x + columnSpacing, rowPadding, Math.Max(0, c.Width - columnSpacing * 2), Math.Max(0, Height - rowPadding * 2));

                    // The first column shows the item's image (the folder of an openable record).
                    if (subItem == 0 && !Header && Item != null && Item.ImageIndex >= 0 && Table != null && Table.SmallImageList != null && Item.ImageIndex < Table.SmallImageList.Images.Count)
                    {
                        var image = Table.SmallImageList.Images[Item.ImageIndex];
                        e.Graphics.DrawImage(image, cell.X, (Height - image.Height) / 2);
                        cell.X += image.Width + columnSpacing;
                        cell.Width = Math.Max(0, cell.Width - image.Width - columnSpacing);
                    }

                    string text = Header ? c.Text : (Item != null && subItem < Item.SubItems.Count ? Item.SubItems[subItem].Text : null);
                    var align = c.TextAlign == HorizontalAlignment.Right ? TextFormatFlags.Right : c.TextAlign == HorizontalAlignment.Center ? TextFormatFlags.HorizontalCenter : TextFormatFlags.Left;

                    TextRenderer.DrawText(e.Graphics, text, Font, cell, textColor, flags | align);
                    subItem++;
                }

                x += c.Width;
            }

            if (Header)
            {
                e.Graphics.DrawLine(SystemPens.ControlDark, 0, Height - 1, Width, Height - 1);
            }
        }
    }
}
