namespace SELTARIX.Components.Components {
  partial class MarkupDropDownControl {
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing) {
      if (disposing && (this.components != null)) {
        this.components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent() {
      this.button1 = new System.Windows.Forms.Button();
      this.markupTextBox1 = new MarkupTextBox();
      this.SuspendLayout();
      //
      // button1
      //
      this.button1.AutoSize = true;
      this.button1.Dock = System.Windows.Forms.DockStyle.Right;
      this.button1.Location = new System.Drawing.Point(273, 0);
      this.button1.Name = "button1";
      this.button1.Size = new System.Drawing.Size(75, 211);
      this.button1.TabIndex = 1;
      this.button1.Text = "Wählen";
      this.button1.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
      this.button1.UseVisualStyleBackColor = true;
      this.button1.Click += new System.EventHandler(this.button1_Click);
      //
      // markupTextBox1
      //
      this.markupTextBox1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.markupTextBox1.Location = new System.Drawing.Point(0, 0);
      this.markupTextBox1.Name = "markupTextBox1";
      this.markupTextBox1.Size = new System.Drawing.Size(273, 211);
      this.markupTextBox1.TabIndex = 2;
      //
      // MarkupDropDownControl
      //
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.markupTextBox1);
      this.Controls.Add(this.button1);
      this.Name = "MarkupDropDownControl";
      this.Size = new System.Drawing.Size(348, 211);
      this.Load += new System.EventHandler(this.DropDownControl_Load);
      this.Resize += new System.EventHandler(this.DropDownControl_Resize);
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    private System.Windows.Forms.Button button1;
    private MarkupTextBox markupTextBox1;
  }
}
