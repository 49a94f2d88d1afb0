/*
 * Builds a fixed-size modal dialog with a prompt label, one text box and OK/cancel buttons.
 * Execute fills in the caption and the start value, shows the dialog over the owner given to the
 * constructor, and returns the edited text. Execute does not dispose the form, so one instance can
 * be asked again.
 */
using System.Drawing;
using System.Windows.Forms;

namespace SELTARIX.Components.Forms {
    /// <summary>
    /// Asks for one line of text.
    /// </summary>
    public class FormInputDialog : Form {
        private IWin32Window owner;
        private Label label;
        private System.Windows.Forms.TextBox textBox;
        private Button btnOK;
        private Button btnAbort;

        /// <summary>
        /// Without an owner, ShowDialog gets null for it.
        /// </summary>
        public FormInputDialog() : this(null) {
        }

        public FormInputDialog(IWin32Window owner) {
            this.owner = owner;
            this.label = new Label { Location = new Point(12, 12), Size = new Size(316, 18) };
            this.textBox = new System.Windows.Forms.TextBox { Location = new Point(12, 34), Size = new Size(316, 20) };
            // OK and cancel carry a DialogResult, so a click ends ShowDialog with that value
            // without any handler.
            this.btnOK = new Button { Location = new Point(152, 66), Size = new Size(85, 26), DialogResult = DialogResult.OK };
            this.btnOK.Text = Locale.Texts._("SELTARIX.Components.Forms.FormInputDialog.btnOK.Text", "&OK");
            this.btnAbort = new Button { Location = new Point(243, 66), Size = new Size(85, 26), DialogResult = DialogResult.Cancel };
            this.btnAbort.Text = Locale.Texts._("SELTARIX.Components.Forms.FormInputDialog.btnAbort.Text", "&Abbruch");
            // Enter presses OK and Escape presses cancel.
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnAbort;
            this.ClientSize = new Size(340, 104);
            this.Controls.AddRange(new Control[] { this.label, this.textBox, this.btnOK, this.btnAbort });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
        }

        /// <summary>
        /// Returns the text entered, or null when the dialog was cancelled.
        /// </summary>
        public string Execute(string caption, string value) {
            Text = caption;
            label.Text = caption;
            textBox.Text = value;
            // Any close other than OK, including the title bar's close box, gives null. An emptied
            // box gives an empty string, not null.
            return ShowDialog(owner) == DialogResult.OK ? textBox.Text : null;
        }
    }
}
