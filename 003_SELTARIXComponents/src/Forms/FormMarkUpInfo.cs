/*
 * Shows one fixed text about the markup views in a modal window.
 */
using System.Drawing;
using System.Windows.Forms;

namespace SELTARIX.Components.Forms {
    /// <summary>
    /// The help window of the markup editor.
    /// </summary>
    public class FormMarkUpInfo : Form {
        public FormMarkUpInfo() {
            var label = new Label();
            // The label fills the client area and wraps its text inside the 12-pixel padding.
            label.Dock = DockStyle.Fill;
            label.Padding = new Padding(12);
            label.Text = Locale.Texts._("SELTARIX.Components.Forms.FormMarkUpInfo.label.Text", "Der Text wird als Markup gelesen. Die Ansichten Vorschau, Html und Text zeigen, was daraus wird.");
            this.ClientSize = new Size(400, 120);
            this.Controls.Add(label);
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = Locale.Texts._("SELTARIX.Components.Forms.FormMarkUpInfo.Text", "Markup");
        }

        public void Execute() {
            // No owner is passed, so the active window becomes the parent; the form is not
            // disposed here.
            ShowDialog();
        }
    }
}
