/*
 * Runs a modal step-by-step dialog over a list of IWizardPage controls that share one object
 * array. Execute first lets every page read from the array, then shows page 0. Next and Prev move
 * the index; show hides the old page, and the first time a page is shown it adds it to the content
 * panel and calls OnPrepare, then refreshes the titles and buttons. Passing the last page makes
 * every page write into the array and sets DialogResult to OK, which closes the form so that
 * Execute returns the array.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SELTARIX.Components.Interfaces;

namespace SELTARIX.Components.Forms {
    /// <summary>
    /// A dialog that leads through its WizardPages one at a time: the pages read the data when the
    /// wizard starts and write it back when the last page is passed.
    /// </summary>
    public class WizardForm : Form {
        /// <summary>
        /// Pages in step order, filled by callers through Pages before Execute; each must be a
        /// Control, because show casts it.
        /// </summary>
        private List<IWizardPage> pages = new List<IWizardPage>();
        /// <summary>
        /// Pages already docked into content, prepared and hooked to Modified; this keeps that work
        /// to once per page.
        /// </summary>
        private List<IWizardPage> prepared = new List<IWizardPage>();
        /// <summary>
        /// Stays -1 until the first show, so CurrentPage is null before Execute.
        /// </summary>
        private int index = -1;
        /// <summary>
        /// Pages get this by ref, so a page may replace the array, and the replacement is what
        /// Execute returns.
        /// </summary>
        private object[] data;
        private Label lblTitle = new Label();
        private Label lblSubtitle = new Label();
        private Panel content = new Panel();
        private Button btnPrev = new Button();
        private Button btnNext = new Button();
        private Button btnCancel = new Button();

        public WizardForm() {
            Size = new Size(560, 420);
            StartPosition = FormStartPosition.CenterParent;
            var head = new Panel { Dock = DockStyle.Top, Height = 56, BackColor = Color.White };
            lblTitle.SetBounds(12, 8, 520, 20);
            lblTitle.Font = new Font(Font, FontStyle.Bold);
            lblSubtitle.SetBounds(24, 30, 500, 20);
            head.Controls.AddRange(new Control[] { lblTitle, lblSubtitle });
            var foot = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 40, FlowDirection = FlowDirection.RightToLeft };
            btnCancel.Text = Locale.Texts._("SELTARIX.Components.Forms.WizardForm.btnCancel.Text", "Abbrechen");
            btnCancel.DialogResult = DialogResult.Cancel;
            btnPrev.Text = Locale.Texts._("SELTARIX.Components.Forms.WizardForm.btnPrev.Text", "Zurück");
            btnNext.AutoSize = true;
            btnNext.Click += (s, e) => Next();
            btnPrev.Click += (s, e) => Prev();
            // RightToLeft flow puts the first control at the right: cancel, then next, then back.
            foot.Controls.AddRange(new Control[] { btnCancel, btnNext, btnPrev });
            content.Dock = DockStyle.Fill;
            // The filling panel is added first, so foot and head, laid out before it, keep their
            // edges and content gets the rest.
            Controls.AddRange(new Control[] { content, foot, head });
            CancelButton = btnCancel;
        }

        public List<IWizardPage> Pages { get { return pages; } }

        public IWizardPage CurrentPage { get { return index < 0 ? null : pages[index]; } }

        /// <summary>
        /// Shows the wizard modally from its first page; returns the data the pages wrote, or
        /// null when it was cancelled.
        /// </summary>
        public object[] Execute(object[] data, Win32Window parentWindow = null) {
            // Pages must hold at least one page, since show(0) reads pages[0].
            this.data = data;
            foreach (var page in pages) {
                // The read pass runs before any page is prepared or shown, and each call gets its
                // own new UpdateVarArgs.
                page.OnUpdateVar(Classes.Types.UpdateDirection.Read, ref this.data, new Args.UpdateVarArgs());
            }
            show(0);
            return ShowDialog(parentWindow) == DialogResult.OK ? this.data : null;
        }

        /// <summary>
        /// Goes to the next page; past the last one the pages write the data and the wizard
        /// closes with OK. False when the page holds it back.
        /// </summary>
        public bool Next() {
            var page = CurrentPage;
            // The checks stop at the first refusal, so OnNext runs only after CanGoNext and
            // OnIsValid have passed.
            if (page == null || !page.CanGoNext() || !page.OnIsValid(data) || !page.OnNext()) {
                return false;
            }
            // Example: with three pages, index 0 and index 1 move on; at index 2 the write pass
            // follows.
            if (index < pages.Count - 1) {
                show(index + 1);
                return true;
            }
            page.OnBeforeLeave();
            // Every page writes in list order, visited or not, and each page sees the array as the
            // earlier pages left it.
            foreach (var p in pages) {
                p.OnUpdateVar(Classes.Types.UpdateDirection.Write, ref data, new Args.UpdateVarArgs());
            }
            // Setting DialogResult on a modal form closes it, and OnFormClosing lets an OK close
            // through.
            DialogResult = DialogResult.OK;
            return true;
        }

        public bool Prev() {
            // At index 0 this returns before CurrentPage is touched. The back button's Enabled
            // looks only at the index, so CanGoPrev can still refuse here.
            if (index <= 0 || !CurrentPage.CanGoPrev()) {
                return false;
            }
            show(index - 1);
            return true;
        }

        private void show(int i) {
            // The page being left gets OnBeforeLeave and is hidden, not removed, so its controls
            // keep their state.
            if (CurrentPage != null) {
                CurrentPage.OnBeforeLeave();
                ((Control)CurrentPage).Visible = false;
            }
            index = i;
            var page = pages[i];
            var control = (Control)page;
            // Only on the first visit do OnPrepare and the Modified hook run, so repeated visits
            // add no extra handlers.
            if (!prepared.Contains(page)) {
                prepared.Add(page);
                control.Dock = DockStyle.Fill;
                content.Controls.Add(control);
                page.OnPrepare();
                if (page is IModifyable) {
                    (page as IModifyable).Modified += (s, e) => updateButtons();
                }
            }
            page.OnBeforeEnter();
            control.Visible = true;
            lblTitle.Text = page.Title;
            lblSubtitle.Text = page.Subtitle;
            // The page's own NextButtonText wins; otherwise the last page shows the finish text
            // and every other page shows the next text.
            btnNext.Text = page.NextButtonText ?? (i == pages.Count - 1 ? Locale.Texts._("SELTARIX.Components.Forms.WizardForm.btnFinish.Text", "Fertigstellen") : Locale.Texts._("SELTARIX.Components.Forms.WizardForm.btnNext.Text", "Weiter"));
            updateButtons();
        }

        private void updateButtons() {
            btnPrev.Enabled = index > 0;
            // Next is enabled only while the current page finds the data valid; a modifiable page
            // re-runs this on every change.
            btnNext.Enabled = CurrentPage.OnIsValid(data);
        }

        protected override void OnFormClosing(FormClosingEventArgs e) {
            // Cancelling asks the page; the finished wizard closes anyway.
            if (DialogResult != DialogResult.OK && CurrentPage != null && !CurrentPage.CanClose()) {
                // A false CanClose keeps the window open, and Execute keeps waiting.
                e.Cancel = true;
            }
            base.OnFormClosing(e);
        }
    }
}
