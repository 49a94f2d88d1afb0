/*
 * A single segment of a breadcrumb bar. It has a text button that raises Clicked, and an arrow
 * button that asks the PopulateMenuStrip handler for child crumbs of Path and lists them in a
 * context menu. Choosing a menu entry stores that child in Next and raises NextClicked, so the
 * host can append it. The Current setter switches between the highlighted, non-clickable look and
 * the normal look, and text changes resize the control using the auto-sized label2 as a measure.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using SELTARIX.Components.Extensions;
using SELTARIX.Components.Delegates;

namespace SELTARIX.Components.Components
{
	[ToolboxItem(false)]
	public class Breadcrumb : UserControl
	{
		protected bool current = false;

		private IContainer components = null;
		private Button buttonDropDown;
		private Label label1;
		private Button buttonText;
		private Label label2;

		public event EventHandler Clicked;
		public event EventHandler NextClicked;
		public event BreadcrumbPopulateHandler PopulateMenuStrip;

		public Breadcrumb()
		{
			InitializeComponent();

			TranslateComponents();
		}

		/// <summary>
		/// Copies the other crumb's handler delegates, text and path, so the copy notifies the same
		/// subscribers; Pathes, Next and Current are not copied.
		/// </summary>
		public Breadcrumb(Breadcrumb other)
			: this()
		{
			PopulateMenuStrip = other.PopulateMenuStrip;
			Clicked = other.Clicked;
			NextClicked = other.NextClicked;

			Text = other.Text;
			Path = other.Path;
		}

		/// <summary>
		/// The menu is rebuilt on every click from whatever the handler returns for this crumb's
		/// Path, and each entry's Tag holds its Breadcrumb so MenuItem_Clicked can get it back.
		/// </summary>
		private void buttonDropDown_Click(object sender, EventArgs e)
		{
			ContextMenuStrip menu = new ContextMenuStrip();
			List<Breadcrumb> bcs = OnPopulateMenuStrip(Path);
			if (bcs != null)
			{
				foreach (Breadcrumb bc in bcs)
				{
					menu.AddMenuItem(bc.Text, new EventHandler(MenuItem_Clicked)).Tag = bc;
				}
			}

			// Menüleiste anzeigen
			if (menu.Items.Count > 0)
			{
				// Converting the arrow's bounds to screen coordinates opens the menu just below
				// the arrow's left edge.
				Rectangle rect = RectangleToScreen(buttonDropDown.Bounds);
				menu.Show(new Point(rect.X, rect.Bottom));
			}
		}




		protected void MenuItem_Clicked(object sender, EventArgs e)
		{
			// Next must be set before NextClicked is raised, because the navigation's handler adds
			// Next as a new control.
			Next = (sender as ToolStripItem).Tag as Breadcrumb;
			OnNextClicked();
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);

			buttonText.Text = this.Text;

			// The margin is the width not taken by the text. With a width of 64 and label2 at 28
			// the margin is 36, so a label that grows to 50 makes the crumb 86 wide.
			int marginCorrection = this.Width - label2.Width;

			label2.Text = this.Text;

			this.Width = label2.Width + marginCorrection;
		}




		protected void OnClicked()
		{
			if (Clicked != null)
			{
				Clicked(this, new EventArgs());
			}
		}

		protected void OnNextClicked()
		{
			if (NextClicked != null)
			{
				NextClicked(this, new EventArgs());
			}
		}

		protected List<Breadcrumb> OnPopulateMenuStrip(object path)
		{
			if (PopulateMenuStrip != null)
			{
				return PopulateMenuStrip(this, path);
			}
			return null;
		}




		public object Path { get; set; }
		public object[] Pathes { get; set; }
		public Breadcrumb Next { get; set; }
		public bool Current
		{
			get
			{
				return current;
			}
			set
			{
				current = value;
				// The arrow shows only on non-current crumbs that have a populate handler, so the
				// handler must be attached before Current is set.
				buttonDropDown.Visible = !value && PopulateMenuStrip != null;
				buttonDropDown.Cursor = value ? Cursors.Default : Cursors.Hand;
				buttonText.Cursor = value ? Cursors.Default : Cursors.Hand;
				buttonText.BackColor = !value ? SystemColors.Control : Color.Gray;
				buttonText.ForeColor = !value ? SystemColors.ControlText : Color.White;
			}
		}

		private void buttonText_Click(object sender, EventArgs e)
		{
			OnClicked();
		}

		private void Breadcrumb_VisibleChanged(object sender, EventArgs e)
		{
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.buttonDropDown = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.buttonText = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// buttonDropDown
			// 
			this.buttonDropDown.Cursor = System.Windows.Forms.Cursors.Hand;
			this.buttonDropDown.Dock = System.Windows.Forms.DockStyle.Right;
			this.buttonDropDown.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonDropDown.Image = global::SELTARIX.Components.Properties.Resources.arrow_right;
			this.buttonDropDown.Location = new System.Drawing.Point(44, 0);
			this.buttonDropDown.Name = "buttonDropDown";
			this.buttonDropDown.Size = new System.Drawing.Size(20, 27);
			this.buttonDropDown.TabIndex = 0;
			this.buttonDropDown.UseVisualStyleBackColor = true;
			this.buttonDropDown.Click += new System.EventHandler(this.buttonDropDown_Click);
			// 
			// label1
			// 
			this.label1.Dock = System.Windows.Forms.DockStyle.Right;
			this.label1.Location = new System.Drawing.Point(42, 0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(2, 27);
			this.label1.TabIndex = 1;
			// 
			// buttonText
			// 
			this.buttonText.Cursor = System.Windows.Forms.Cursors.Hand;
			this.buttonText.Dock = System.Windows.Forms.DockStyle.Fill;
			this.buttonText.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.buttonText.Location = new System.Drawing.Point(0, 0);
			this.buttonText.Name = "buttonText";
			this.buttonText.Size = new System.Drawing.Size(42, 27);
			this.buttonText.TabIndex = 2;
			this.buttonText.Text = "Text";
			this.buttonText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.buttonText.UseVisualStyleBackColor = true;
			this.buttonText.Click += new System.EventHandler(this.buttonText_Click);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(16, 7);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(28, 13);
			this.label2.TabIndex = 3;
			this.label2.Text = "Text";
			// 
			// Breadcrumb
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.buttonText);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.buttonDropDown);
			this.Controls.Add(this.label2);
			this.Name = "Breadcrumb";
			this.Size = new System.Drawing.Size(64, 27);
			this.VisibleChanged += new System.EventHandler(this.Breadcrumb_VisibleChanged);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// Runs after InitializeComponent, so it replaces the designer captions; a later Text
		/// assignment overwrites both labels again through OnTextChanged.
		/// </summary>
		public void TranslateComponents()
		{
			buttonText.Text = SELTARIX.Locale.Texts._("SELTARIX.Components.Components.Breadcrumb.buttonText.Text", "Text");
			label2.Text = SELTARIX.Locale.Texts._("SELTARIX.Components.Components.Breadcrumb.label2.Text", "Text");
		}
	}
}
