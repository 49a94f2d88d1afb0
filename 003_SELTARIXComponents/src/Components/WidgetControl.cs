using System;
using System.Windows.Forms;

namespace SELTARIX.Components.Components
{
    /// <summary>
    /// A widget of a WidgetsContainer: a panel with a header strip whose buttons ask the container
    /// to delete it or show its settings, or fold it to the header.
    /// </summary>
    public class WidgetControl : UserControl
    {
        public event EventHandler DeleteClicked;
        public event EventHandler SettingsClicked;
        public event EventHandler CollapsedChanged;

        private ToolStrip header = new ToolStrip();
        private bool collapsed;
        private int expandedHeight;

        public WidgetControl()
        {
            header.GripStyle = ToolStripGripStyle.Hidden;
            header.Dock = DockStyle.Top;
            header.Items.Add(new ToolStripButton(SELTARIX.Locale.Texts._("SELTARIX.Components.Components.WidgetControl.btnCollapse.Text", "Einklappen"), null, (s, e) => Collapsed = !Collapsed));
            header.Items.Add(new ToolStripButton(SELTARIX.Locale.Texts._("SELTARIX.Components.Components.WidgetControl.btnSettings.Text", "Einstellungen"), null, (s, e) => SettingsClicked?.Invoke(this, e)));
            header.Items.Add(new ToolStripButton(SELTARIX.Locale.Texts._("SELTARIX.Components.Components.WidgetControl.btnDelete.Text", "Entfernen"), null, (s, e) => DeleteClicked?.Invoke(this, e)));
            Controls.Add(header);
        }

        /// <summary>
        /// Folded, only the header shows; unfolding restores the height it had before.
        /// </summary>
        public bool Collapsed
        {
            get { return collapsed; }
            set
            {
                if (value == collapsed) return;
                if (value) expandedHeight = Height;
                collapsed = value;
                Height = collapsed ? header.Height : expandedHeight;
                CollapsedChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
