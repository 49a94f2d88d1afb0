/*
 * Shows error texts in a list above an OK button, one per line, in a modal window. ShowResult does
 * the whole round: it builds the form, copies the Text of each error from the UpdateVarArgs, waits
 * until the form is closed and disposes it.
 */
using System.Drawing;
using System.Windows.Forms;
using SELTARIX.Components.Args;

namespace SELTARIX.Components.Forms {
    /// <summary>
    /// Lists the errors of a failed write, so the user can mend the inputs.
    /// </summary>
    public class FormUpdateVarErrors : Form {
        private ListBox listBox;
        private Button btnOK;

        public FormUpdateVarErrors() {
            this.listBox = new ListBox();
            this.listBox.Dock = DockStyle.Fill;
            this.btnOK = new Button();
            this.btnOK.Dock = DockStyle.Bottom;
            this.btnOK.Text = Locale.Texts._("SELTARIX.Components.Forms.FormUpdateVarErrors.btnOK.Text", "&OK");
            this.btnOK.DialogResult = DialogResult.OK;
            this.AcceptButton = this.btnOK;
            this.ClientSize = new Size(400, 200);
            // The list is added first and the button second. Docking lays out the later control
            // first, so the button takes the bottom strip and the list fills the rest.
            this.Controls.Add(this.listBox);
            this.Controls.Add(this.btnOK);
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = Locale.Texts._("SELTARIX.Components.Forms.FormUpdateVarErrors.Text", "Eingaben prüfen");
        }

        /// <summary>
        /// This is the list's own item collection, so items added here appear in the list at once.
        /// </summary>
        public ListBox.ObjectCollection Errors {
            get { return listBox.Items; }
        }

        public static void ShowResult(UpdateVarArgs args) {
            using (var form = new FormUpdateVarErrors()) {
                // An empty error list still opens the window, with an empty list.
                foreach (var error in args.Errors)
                    form.Errors.Add(error.Text);
                form.ShowDialog();
            }
        }
    }
}
