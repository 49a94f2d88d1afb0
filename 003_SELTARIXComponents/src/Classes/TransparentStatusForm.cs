using System.ComponentModel;
using System.Windows.Forms;

namespace SELTARIX.Components.Classes
{
	/// <summary>
	/// Black, 70% opaque topmost overlay placed over a control to show a status message.
	/// </summary>
	public class TransparentStatusForm : Form
	{
		public string Status
		{
			get { return StatusLabel.Text; }
			set { StatusLabel.Text = value; }
		}

		public TransparentStatusForm( Control parentControl, string status)
		{
			InitializeComponent();
			TopLevel = true;
			TopMost = true;
			AutoScroll = true;
			BackColor = System.Drawing.Color.Black;
			Left = 0;
			Top = 0;
			Width = parentControl.Width;
			Height = parentControl.Height;
			Status = status;
			Opacity = 0.7;
			FormBorderStyle = FormBorderStyle.None;
			// Covers the control in screen coordinates; the parent control needs a parent of its
			// own.
			StartPosition = FormStartPosition.Manual;
			var r = parentControl.Parent.RectangleToScreen(parentControl.Bounds);
			Bounds = r;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.StatusLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// StatusLabel
			// 
			this.StatusLabel.AutoSize = true;
			this.StatusLabel.ForeColor = System.Drawing.Color.White;
			this.StatusLabel.Location = new System.Drawing.Point(265, 101);
			this.StatusLabel.Name = "StatusLabel";
			this.StatusLabel.Size = new System.Drawing.Size(35, 13);
			this.StatusLabel.TabIndex = 0;
			this.StatusLabel.Text = "label1";
			// 
			// TransparentStatusForm
			// 
			this.BackColor = System.Drawing.Color.Black;
			this.ClientSize = new System.Drawing.Size(600, 303);
			this.Controls.Add(this.StatusLabel);
			this.Name = "TransparentStatusForm";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private Label StatusLabel;
		#endregion
	}
}
