using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using SELTARIX.Components.Components;

namespace SELTARIX.Components.Forms {
    /// <summary>
    /// An edit dialog laid over the list row it edits, with its inputs in an InputTable.
    /// </summary>
    public class FormDialogInplace : FormDialog, Interfaces.IDialogInPlace {
        private InputTable inputTable;

        public FormDialogInplace() {
            inputTable = new InputTable();
            inputTable.Dock = DockStyle.Fill;
            Controls.Add(inputTable);
            inputTable.BringToFront();
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
        }

        public Classes.Types.CRUDMode Mode {
            get { return mode; }
            set { mode = value; }
        }

        public InputTable InputTable {
            get { return inputTable; }
        }

        /// <summary>
        /// The control of the given name in the input table.
        /// </summary>
        public Control this[string index] {
            get { return inputTable.Controls.Find(index, true).FirstOrDefault(); }
            set {
                value.Name = index;
                inputTable.Controls.Add(value);
            }
        }

        /// <summary>
        /// Moves the dialog so that its client area starts at the given screen point.
        /// </summary>
        public void SetClientScreenPosition(Point point) {
            int border = (Width - ClientSize.Width) / 2;
            int caption = Height - ClientSize.Height - border;
            Location = new Point(point.X - border, point.Y - caption);
        }
    }
}
