/*
 * Shows a borderless modal window while caller-supplied work runs on a separate thread, then
 * returns to the caller. Execute starts the thread once the window is shown and blocks in
 * ShowDialog; the worker reports progress and status through a ToastWrapper, which marshals each
 * update onto the window's thread. When the work ends, normally or by exception, the worker posts
 * Close, after which done runs and any captured exception is rethrown.
 */
using System;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using SELTARIX.Library;

namespace SELTARIX.Components.Forms {
    /// <summary>
    /// A small modal status window with a progress bar, shown while a task runs on a worker
    /// thread; its abort button sets the task's abort signal.
    /// </summary>
    public class FormToast : Form {
        /// <summary>
        /// Handed to the task, to report progress and status from the worker thread.
        /// </summary>
        public class ToastWrapper {
            private FormToast form;

            public ToastWrapper(FormToast form) {
                this.form = form;
            }

            public void SetProgress(double percent) {
                // The cast truncates, then the value is clamped to the bar's 0..100 range: 42.9
                // gives 42, 130 gives 100, -5 gives 0.
                form.BeginInvoke((Action)(() => form.progressBar.Value = Math.Max(0, Math.Min(100, (int)percent))));
            }

            public void SetStatus(string status) {
                form.BeginInvoke((Action)(() => form.lblStatus.Text = status));
            }
        }

        private Signal abortSignal;
        private PictureBox pictureBox;
        private Label lblStatus;
        private ProgressBar progressBar;
        private Button btnAbort;

        public FormToast(string status, Image image, Signal abortSignal) {
            this.abortSignal = abortSignal;
            InitializeComponent();
            lblStatus.Text = status;
            pictureBox.Image = image;
            // The abort button is shown only when there is a signal to set.
            btnAbort.Visible = abortSignal != null;
        }

        public bool Marquee {
            get { return progressBar.Style == ProgressBarStyle.Marquee; }
            set { progressBar.Style = value ? ProgressBarStyle.Marquee : ProgressBarStyle.Continuous; }
        }

        /// <summary>
        /// Shows the window until work has run on a worker thread, then calls done (if given) on
        /// the calling thread. An exception of work is thrown here, after done.
        /// </summary>
        public void Execute(IWin32Window owner, Action<ToastWrapper> work, Action done) {
            Exception error = null;
            // Starting the thread on Shown ensures the window has a handle before the worker calls
            // BeginInvoke.
            Shown += (s, e) => new Thread(() => {
                try {
                    work(new ToastWrapper(this));
                } catch (Exception exp) {
                    error = exp;
                }
                BeginInvoke((Action)Close);
            }).Start();
            ShowDialog(owner);
            if (done != null) done();
            // Capture rethrows with the worker's original stack trace kept.
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
        }

        private void btnAbort_Click(object sender, EventArgs e) {
            abortSignal.Set();
            btnAbort.Enabled = false;
        }

        private void InitializeComponent() {
            this.pictureBox = new PictureBox();
            this.lblStatus = new Label();
            this.progressBar = new ProgressBar();
            this.btnAbort = new Button();
            this.SuspendLayout();
            this.pictureBox.Location = new Point(12, 12);
            this.pictureBox.Size = new Size(40, 40);
            this.pictureBox.SizeMode = PictureBoxSizeMode.CenterImage;
            this.lblStatus.Location = new Point(60, 12);
            this.lblStatus.Size = new Size(300, 20);
            this.progressBar.Location = new Point(60, 36);
            this.progressBar.Size = new Size(300, 16);
            this.btnAbort.Location = new Point(270, 60);
            this.btnAbort.Size = new Size(90, 26);
            this.btnAbort.Text = Locale.Texts._("SELTARIX.Components.Forms.FormToast.btnAbort.Text", "Abbrechen");
            this.btnAbort.Click += new EventHandler(this.btnAbort_Click);
            this.BackColor = Color.FromArgb(64, 64, 64);
            this.ForeColor = Color.White;
            this.ClientSize = new Size(372, 96);
            this.Controls.Add(this.pictureBox);
            this.Controls.Add(this.lblStatus);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.btnAbort);
            this.FormBorderStyle = FormBorderStyle.None;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.ResumeLayout(false);
        }
    }
}
