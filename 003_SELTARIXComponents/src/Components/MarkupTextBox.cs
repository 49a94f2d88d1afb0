/*
 * Edits markup source and shows three views derived from it: generated HTML, a browser preview of
 * that HTML, and plain text. The control's Text mirrors the source editor. Choosing a view parses
 * Text with MarkupParser and writes the result into that view with HtmlWriter or the library
 * TextWriter. The chosen view is then brought to the front of the z-order, so it covers the other
 * docked views. Every source edit raises Modified and refreshes the word and character count in
 * the bottom strip.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using SELTARIX.Locale;
using SELTARIX.Library.Markup;
using SELTARIX.Library;
using SELTARIX.Components.Args;
using SELTARIX.Components.Delegates;
using SELTARIX.Components.Classes;
using SELTARIX.Components.Interfaces;
using SELTARIX.Components.Forms;

namespace SELTARIX.Components.Components {
	public class MarkupTextBox : UserControl, IModifyable
	{
		private IContainer components;
		private ToolStrip toolStrip1;
		private ToolStripButton btnSource;
		private ToolStripButton btnPreview;
		private ToolStripButton btnHtml;
		private TextBox edSource;
		private WebBrowser webBrowser;
		private System.Windows.Forms.TextBox edHtml;
		private System.Windows.Forms.TextBox edText;
		private ToolStripButton btnText;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripButton toolStripButton1;
		private ToolStrip toolStrip2;
		private ToolStripLabel lblWordCount;

		public MarkupTextBox()
		{
			InitializeComponent();
			TranslateComponents();

			// The four views are all docked Fill and overlap, so only the frontmost one shows. The
			// source view starts in front.
			edSource.Dock = DockStyle.Fill;
			edHtml.Dock = DockStyle.Fill;
			edText.Dock = DockStyle.Fill;
			webBrowser.Dock = DockStyle.Fill;

			setActiveControl("source");
			updateWordCount();
		}

		private void updateWordCount()
		{
			// A null or empty source shows a placeholder instead of counts.
			if (String.IsNullOrEmpty(edSource.Text)) {
				lblWordCount.Text = "-- / --";
				return;
			}
			int words = Strings.CountWords(edSource.Text);
			int chars = Strings.CountChars(edSource.Text);
			this.lblWordCount.Text = Texts.Format("{0} Wörter / {1} Zeichen", words, chars);
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			// edSource is null until InitializeComponent creates it, so the copy is skipped before
			// then. Setting Text from code brings the source view back to the front.
			if (edSource != null) {
				edSource.Text = this.Text;
				setActiveControl("source");
			}
			updateWordCount();
		}

		/// <summary>
		/// Only the source editor's read-only state is exposed. The HTML and text views are left as
		/// they are.
		/// </summary>
		public bool ReadOnly
		{
			get {
				return this.edSource.ReadOnly;
			}
			set {
				this.edSource.ReadOnly = value;
			}

		}

		private void updatePreview()
		{
			// updateHtml must run first, because the browser is fed edHtml's freshly generated
			// text.
			updateHtml();
			this.webBrowser.DocumentText = edHtml.Text;
		}

		private void updateHtml()
		{
			MarkupParser parser = new MarkupParser();
			// Parses the control's Text, which textBox1_TextChanged keeps equal to the source
			// editor's text.
			var doc = parser.Parse(this.Text);
			HtmlWriter hw = new HtmlWriter();
			this.edHtml.Text = hw.ExecuteBody(doc);
		}

		private void updateText()
		{
			MarkupParser parser = new MarkupParser();
			var doc = parser.Parse(this.Text);
			SELTARIX.Library.Markup.TextWriter hw = new SELTARIX.Library.Markup.TextWriter();
			this.edText.Text = hw.Execute(doc);
		}

		protected virtual void OnModified()
		{
			if (Modified != null) {
				Modified(this, new ModifiedArgs());
			}
		}

		protected void setActiveControl(string active)
		{
			// Child index 0 is the front of the z-order. A name not listed here moves no view and
			// leaves all four buttons unchecked.
			switch (active) {
				case "source":
					Controls.SetChildIndex(this.edSource, 0);
					break;
				case "html":
					updateHtml();
					Controls.SetChildIndex(this.edHtml, 0);
					break;
				case "preview":
					updatePreview();
					Controls.SetChildIndex(this.webBrowser, 0);
					break;
				case "text":
					updateText();
					Controls.SetChildIndex(this.edText, 0);
					break;
			}

			btnSource.Checked = (active == "source");
			btnHtml.Checked = (active == "html");
			btnText.Checked = (active == "text");
			btnPreview.Checked = (active == "preview");

		}

		public event ModifiedHandler Modified;

		private void textBox1_TextChanged(object sender, EventArgs e)
		{
			// A differing value runs OnTextChanged, which writes the same string back into
			// edSource and reselects the source view.
			this.Text = this.edSource.Text;
			OnModified();
			updateWordCount();
		}

		private void toolStripButton3_Click(object sender, EventArgs e)
		{
			setActiveControl("source");
		}

		private void toolStripButton2_Click(object sender, EventArgs e)
		{
			setActiveControl("preview");
		}

		private void toolStripButton1_Click(object sender, EventArgs e)
		{
			setActiveControl("html");
		}

		private void MarkupTextBox_Load(object sender, EventArgs e)
		{

		}

		private void btnText_Click(object sender, EventArgs e)
		{
			setActiveControl("text");
		}


		private void toolStripButton1_Click_1(object sender, EventArgs e)
		{
			FormMarkUpInfo fm = new FormMarkUpInfo();
			fm.Execute();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(MarkupTextBox));
			this.toolStrip1 = new ToolStrip();
			this.btnSource = new ToolStripButton();
			this.btnPreview = new ToolStripButton();
			this.btnHtml = new ToolStripButton();
			this.btnText = new ToolStripButton();
			this.toolStripSeparator1 = new ToolStripSeparator();
			this.toolStripButton1 = new ToolStripButton();
			this.webBrowser = new WebBrowser();
			this.edHtml = new System.Windows.Forms.TextBox();
			this.edText = new System.Windows.Forms.TextBox();
			this.toolStrip2 = new ToolStrip();
			this.lblWordCount = new ToolStripLabel();
			this.edSource = new TextBox();
			this.toolStrip1.SuspendLayout();
			this.toolStrip2.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolStrip1
			// 
			this.toolStrip1.Items.AddRange(new ToolStripItem[] {
			this.btnSource,
			this.btnPreview,
			this.btnHtml,
			this.btnText,
			this.toolStripSeparator1,
			this.toolStripButton1});
			this.toolStrip1.Location = new System.Drawing.Point(4, 4);
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.Size = new System.Drawing.Size(501, 25);
			this.toolStrip1.TabIndex = 1;
			this.toolStrip1.Text = "toolStrip1";
			// 
			// btnSource
			// 
			this.btnSource.DisplayStyle = ToolStripItemDisplayStyle.Text;
			this.btnSource.Image = ((System.Drawing.Image)(resources.GetObject("btnSource.Image")));
			this.btnSource.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnSource.Name = "btnSource";
			this.btnSource.Size = new System.Drawing.Size(45, 22);
			this.btnSource.Text = "Quelle";
			this.btnSource.Click += new EventHandler(this.toolStripButton3_Click);
			// 
			// btnPreview
			// 
			this.btnPreview.DisplayStyle = ToolStripItemDisplayStyle.Text;
			this.btnPreview.Image = ((System.Drawing.Image)(resources.GetObject("btnPreview.Image")));
			this.btnPreview.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnPreview.Name = "btnPreview";
			this.btnPreview.Size = new System.Drawing.Size(60, 22);
			this.btnPreview.Text = "Vorschau";
			this.btnPreview.Click += new EventHandler(this.toolStripButton2_Click);
			// 
			// btnHtml
			// 
			this.btnHtml.DisplayStyle = ToolStripItemDisplayStyle.Text;
			this.btnHtml.Image = ((System.Drawing.Image)(resources.GetObject("btnHtml.Image")));
			this.btnHtml.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnHtml.Name = "btnHtml";
			this.btnHtml.Size = new System.Drawing.Size(38, 22);
			this.btnHtml.Text = "Html";
			this.btnHtml.Click += new EventHandler(this.toolStripButton1_Click);
			// 
			// btnText
			// 
			this.btnText.DisplayStyle = ToolStripItemDisplayStyle.Text;
			this.btnText.Image = ((System.Drawing.Image)(resources.GetObject("btnText.Image")));
			this.btnText.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.btnText.Name = "btnText";
			this.btnText.Size = new System.Drawing.Size(33, 22);
			this.btnText.Text = "Text";
			this.btnText.Click += new EventHandler(this.btnText_Click);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
			// 
			// toolStripButton1
			// 
			this.toolStripButton1.DisplayStyle = ToolStripItemDisplayStyle.Text;
			this.toolStripButton1.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton1.Image")));
			this.toolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.toolStripButton1.Name = "toolStripButton1";
			this.toolStripButton1.Size = new System.Drawing.Size(23, 22);
			this.toolStripButton1.Text = "?";
			this.toolStripButton1.Click += new EventHandler(this.toolStripButton1_Click_1);
			// 
			// webBrowser
			// 
			this.webBrowser.Location = new System.Drawing.Point(22, 59);
			this.webBrowser.MinimumSize = new System.Drawing.Size(20, 20);
			this.webBrowser.Name = "webBrowser";
			this.webBrowser.Size = new System.Drawing.Size(244, 103);
			this.webBrowser.TabIndex = 3;
			// 
			// edHtml
			// 
			this.edHtml.BorderStyle = BorderStyle.None;
			this.edHtml.Location = new System.Drawing.Point(181, 78);
			this.edHtml.Multiline = true;
			this.edHtml.Name = "edHtml";
			this.edHtml.Size = new System.Drawing.Size(244, 103);
			this.edHtml.TabIndex = 4;
			// 
			// edText
			// 
			this.edText.BorderStyle = BorderStyle.None;
			this.edText.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.edText.Location = new System.Drawing.Point(132, 45);
			this.edText.Multiline = true;
			this.edText.Name = "edText";
			this.edText.Size = new System.Drawing.Size(244, 103);
			this.edText.TabIndex = 5;
			// 
			// toolStrip2
			// 
			this.toolStrip2.Dock = DockStyle.Bottom;
			this.toolStrip2.Items.AddRange(new ToolStripItem[] {
			this.lblWordCount});
			this.toolStrip2.Location = new System.Drawing.Point(4, 163);
			this.toolStrip2.Name = "toolStrip2";
			this.toolStrip2.Size = new System.Drawing.Size(501, 25);
			this.toolStrip2.TabIndex = 6;
			this.toolStrip2.Text = "toolStrip2";
			// 
			// lblWordCount
			// 
			this.lblWordCount.Name = "lblWordCount";
			this.lblWordCount.Size = new System.Drawing.Size(82, 22);
			this.lblWordCount.Text = "lblWordCount";
			// 
			// edSource
			// 
			this.edSource.BorderStyle = BorderStyle.None;
			this.edSource.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.edSource.Location = new System.Drawing.Point(0, 39);
			this.edSource.Multiline = true;
			this.edSource.Name = "edSource";
			this.edSource.NullableSelector = null;
			this.edSource.ScrollBars = ScrollBars.Both;
			this.edSource.Size = new System.Drawing.Size(164, 103);
			this.edSource.TabIndex = 2;
			this.edSource.TextChanged += new EventHandler(this.textBox1_TextChanged);
			// 
			// MarkupTextBox
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = System.Drawing.SystemColors.Window;
			this.BorderStyle = BorderStyle.FixedSingle;
			this.Controls.Add(this.edText);
			this.Controls.Add(this.edHtml);
			this.Controls.Add(this.webBrowser);
			this.Controls.Add(this.edSource);
			this.Controls.Add(this.toolStrip1);
			this.Controls.Add(this.toolStrip2);
			this.Name = "MarkupTextBox";
			this.Padding = new Padding(4);
			this.Size = new System.Drawing.Size(509, 192);
			this.Load += new EventHandler(this.MarkupTextBox_Load);
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.toolStrip2.ResumeLayout(false);
			this.toolStrip2.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// Replaces each designer label with the string found under its key, passing the designer
		/// label as the default.
		/// </summary>
		public void TranslateComponents()
		{
			this.btnSource.Text = Texts.@_("SELTARIX.Components.Components.MarkupTextBox.btnSource.Text", "Quelle");
			this.btnPreview.Text = Texts.@_("SELTARIX.Components.Components.MarkupTextBox.btnPreview.Text", "Vorschau");
			this.btnHtml.Text = Texts.@_("SELTARIX.Components.Components.MarkupTextBox.btnHtml.Text", "Html");
			this.btnText.Text = Texts.@_("SELTARIX.Components.Components.MarkupTextBox.btnText.Text", "Text");
			this.toolStripButton1.Text = Texts.@_("SELTARIX.Components.Components.MarkupTextBox.toolStripButton1.Text", "?");
		}
	}

}
