namespace SELTARIX.Components.Components {
  partial class WizardPage {
    private System.ComponentModel.IContainer components = null;

    protected override void Dispose(bool disposing) {
      if (disposing && (this.components != null)) {
        this.components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent() {
      this.SuspendLayout();
      //
      // WizardPage
      //
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Name = "WizardPage";
      this.Load += new System.EventHandler(this.WizardPage_Load);
      this.Paint += new System.Windows.Forms.PaintEventHandler(this.WizardPage_Paint);
      this.ResumeLayout(false);
    }
  }
}
