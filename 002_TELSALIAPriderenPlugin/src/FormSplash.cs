/*
 * Builds a fixed 320x120 borderless, topmost splash window centred on screen, showing the logo
 * resource above a 24-pixel status label. Callers change the text through Status.
 */
using System.Drawing;
using System.Windows.Forms;

namespace TELSALIA.Prideren.Plugin
{
    /// <summary>
    /// Small borderless window with the logo and a status text, shown while the plug-in works.
    /// </summary>
    public class FormSplash : Form
    {
        private PictureBox picLogo;
        private Label lblStatus;

        /// <summary>
        /// Writes the label directly, so it must be set from the thread that created the form.
        /// </summary>
        public string Status
        {
            get => this.lblStatus.Text;
            set => this.lblStatus.Text = value;
        }

        public FormSplash()
        {
            this.picLogo = new PictureBox();
            this.lblStatus = new Label();
            this.picLogo.Image = Properties.Resources.TELSALIA;
            this.picLogo.SizeMode = PictureBoxSizeMode.CenterImage;
            this.picLogo.Dock = DockStyle.Fill;
            this.lblStatus.Dock = DockStyle.Bottom;
            this.lblStatus.Height = 24;
            this.lblStatus.TextAlign = ContentAlignment.MiddleCenter;
            // The Fill control is added first so that the later-added Bottom label docks first.
            // The logo then gets the remaining 320x96 area, with the image centred and not scaled.
            this.Controls.Add(this.picLogo);
            this.Controls.Add(this.lblStatus);
            this.BackColor = Color.White;
            this.ClientSize = new Size(320, 120);
            this.FormBorderStyle = FormBorderStyle.None;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.TopMost = true;
        }
    }
}
