/*
 * A checkbox control that exposes a nullable flag in inverted form: checked means a value is
 * present, unchecked means IsNull is true. Every change of the box, whether by the user, the
 * IsNull setter or PerformClick, raises Modified through CheckedChanged.
 */
using System;
using System.Windows.Forms;
using SELTARIX.Components.Delegates;
using SELTARIX.Locale;

namespace SELTARIX.Components.Components {
  public partial class NullableSelect: UserControl, Interfaces.INullableSelector, Interfaces.IModifyable {
    public NullableSelect() {
      this.InitializeComponent();
      this.TranslateComponents();
    }


    public bool IsNull {
      get {
        return !this.checkBox1.Checked;
      }

      set { 
        // Assigning the current state leaves Checked unchanged, so no Modified is raised.
        this.checkBox1.Checked = !value;
      }
    }

    protected virtual void OnModified() {
      if (this.Modified != null) {
        this.Modified(this, new Args.ModifiedArgs());
      }
    }

    public event ModifiedHandler Modified;

    private void checkBox1_CheckedChanged(object sender, EventArgs e) {
      this.OnModified();
    }

    public void PerformClick() {
      this.checkBox1.Checked = !this.checkBox1.Checked;
    }

    public void TranslateComponents() {
    }
  }
}
