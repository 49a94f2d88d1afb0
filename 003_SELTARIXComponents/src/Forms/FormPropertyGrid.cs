using System.Drawing;
using System.Windows.Forms;

namespace SELTARIX.Components.Forms {
    /// <summary>
    /// Shows the properties of data objects in a property grid (Ctrl+F2 in dialogs and lists).
    /// </summary>
    public class FormPropertyGrid : Form {
        private PropertyGrid propertyGrid;

        public FormPropertyGrid() {
            this.propertyGrid = new PropertyGrid();
            this.propertyGrid.Dock = DockStyle.Fill;
            this.ClientSize = new Size(500, 600);
            this.Controls.Add(this.propertyGrid);
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = Locale.Texts._("SELTARIX.Components.Forms.FormPropertyGrid.Text", "Eigenschaften");
        }

        public void Execute(object[] data) {
            propertyGrid.SelectedObjects = data;
            ShowDialog();
        }
    }
}
