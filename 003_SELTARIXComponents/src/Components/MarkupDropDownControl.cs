/*
 * A user control that pairs a markup text box with a button docked on the right, and holds an
 * untyped Value that UpdateVar moves to and from a nullable long through a getter, setter and text
 * formatter supplied by the caller. Edits in the inner box are copied into the control's Text and
 * raise Modified, and setting Text copies it back into the box. An optional null selector tracks
 * emptiness: Clear and Read set its IsNull, Write reads it, and a modification with a non-null
 * Value clears it. The button only forwards clicks as ButtonClicked.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SELTARIX.Components.Args;
using static SELTARIX.Components.Classes.Types;
using SELTARIX.Components.Delegates;
using SELTARIX.Locale;

namespace SELTARIX.Components.Components {
  public partial class MarkupDropDownControl: UserControl, Interfaces.IModifyable, Interfaces.INullableInput {
    public Interfaces.INullableSelector nullableSelector;
    public Object value;

    public MarkupDropDownControl() {
      this.InitializeComponent();
      this.TranslateComponents();
      // The inner box and button exist only after InitializeComponent, so translation and this
      // subscription must come after it.
      this.markupTextBox1.Modified += this.markupTextBox1_Modified;

      this.arrangeControls();
    }

    [Browsable(false)]
    public Interfaces.INullableSelector NullableSelector {
      get {
        return this.nullableSelector;
      }
      // Each assignment subscribes to the new selector and calls the handler once, so the current
      // selector state is handled at once and not only on its next change.
      set {
        this.nullableSelector = value;
        if (this.nullableSelector != null) {
          this.nullableSelector.Modified += this.nullableSelector_Modified;
          this.nullableSelector_Modified(value, new ModifiedArgs());
        }
      }
    }

    public event ModifiedHandler Modified;

    public event EventHandler ButtonClicked;

    public event EventHandler TextChanged;

    public Image Image { get { return this.button1.Image; } set { this.button1.Image = value; }  }
    public string ButtonText { get { return this.button1.Text; } set { this.button1.Text = value; this.DropDownControl_Resize(this, new EventArgs());} }
    /// <summary>
    /// AutoSize is switched off, or the button would size itself back to fit its text and ignore
    /// the width.
    /// </summary>
    public int ButtonWidth { get { return this.button1.Width; } set { this.button1.Width = value; this.button1.AutoSize = false; this.DropDownControl_Resize(this, new EventArgs()); } }

    protected override void OnEnabledChanged(EventArgs e) {
      base.OnEnabledChanged(e);

      this.markupTextBox1.Enabled = this.Enabled;
      this.button1.Enabled = this.Enabled;
    }

    [Browsable(false)]
    public Object Value { get { return this.value; } set {  this.value = value; } }
    public bool Readonly { get { return this.markupTextBox1.ReadOnly; } set { this.markupTextBox1.ReadOnly = value; } }


    /// <summary>
    /// Always returns true. Read example: get returns 42, so Value becomes 42, Text becomes
    /// getText(42) and IsNull false; get returns null, so Text is the localized "&lt;leer&gt;" and
    /// IsNull true. Write example: an unchecked selector writes null whatever Value holds;
    /// otherwise Value 42 is written as 42 through Convert.ToInt64.
    /// </summary>
    public bool UpdateVar(UpdateDirection dir, Func<long?> get, Action<long?> set, Func<long, string> getText, UpdateVarArgs args) {
      switch (dir) {
        case UpdateDirection.Clear:
          this.Value = null;
          this.Text = Texts._("<leer>");

          if (this.nullableSelector != null) {
            this.nullableSelector.IsNull = true;
          }
          break;

        case UpdateDirection.Read:
          this.Value = get();

          if (this.Value == null) {
            this.Text = Texts._("<leer>");
          } else {
            // get is called again here and below instead of reusing Value, so it must return the
            // same result on each call.
            this.Text = getText(get().Value);
          }

          if (this.nullableSelector != null) {
            this.nullableSelector.IsNull = (get() != null) ? false : true;
          }
          break;

        case UpdateDirection.Write:
          if (this.nullableSelector != null && this.nullableSelector.IsNull) {
            set(null);
          } else {
            set(this.Value == null ? (long?)null : Convert.ToInt64(this.Value));
          }
          break;
      }

      return true;
    }

    public void PerformModified() {
      this.OnModified();
    }

    /// <summary>
    /// Setting Text runs OnTextChanged, which writes the same text back into the box.
    /// </summary>
    private void markupTextBox1_Modified(object sender, ModifiedArgs args) {
      this.Text = this.markupTextBox1.Text;
      this.OnModified();
    }

    private void nullableSelector_Modified(object sender, ModifiedArgs args) {
    }

    private void DropDownControl_Resize(object sender, EventArgs e) {
      this.arrangeControls();
    }

    private void arrangeControls() {
    }

    private void DropDownControl_Load(object sender, EventArgs e) {
      this.arrangeControls();
    }

    private void button1_Click(object sender, EventArgs e) {
      this.OnButtonClicked();
    }

    /// <summary>
    /// Subscribers run before the selector is updated. The selector is only ever cleared here,
    /// never set, so a null Value leaves it as it was.
    /// </summary>
    protected virtual void OnModified() {
      if (this.Modified != null) {
        this.Modified(this, new ModifiedArgs());
      }

      // val null
      if (this.nullableSelector != null && this.Value != null) {
        this.nullableSelector.IsNull = false;
      }
    }

    protected virtual void OnButtonClicked() {
      if (this.ButtonClicked != null) {
        this.ButtonClicked(this, new EventArgs());
      }
    }

    protected override void OnTextChanged(EventArgs e) {
      base.OnTextChanged(e);

      // markupTextBox1 stays null until InitializeComponent has run, so a Text change before that
      // is not forwarded.
      if (this.markupTextBox1 != null) {
        this.markupTextBox1.Text = this.Text;
      }
    }

    private void TextBox1_TextChanged(object sender, EventArgs e) {
      if (this.TextChanged != null) {
        this.TextChanged(this, e);
      }

      // The comparison stops a loop with OnTextChanged, which pushes Text back into the box.
      if (this.Text != this.markupTextBox1.Text) {
        this.Text = this.markupTextBox1.Text;
      }
    }

    public void TranslateComponents() {
      // The second argument passes the designer caption along with the lookup key.
      this.button1.Text = Texts._("SELTARIX.Components.Components.MarkupDropDownControl.button1.Text", "Wählen");
    }
  }
}
